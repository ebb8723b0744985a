/*
 * Maps Setting.Audit rows: a text description tied to a UserId and its creation time, keyed by Id.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace RevenueCompanionSuite.Domain.Entities.Setting
{
    [Table("Audit", Schema = "Setting")]
    public class Audit
    {
        public int Id { get; set; }
        public string UserId { get; set; }
        public string Description { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
