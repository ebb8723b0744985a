/*
 * Maps Setting.Bank rows: each bank's name and code, keyed by an int Id.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace RevenueCompanionSuite.Domain.Entities.Setting
{
    [Table("Bank", Schema = "Setting")]
    public class Bank
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
    }
}
