/*
 * Maps Setting.Module rows: a code under the ModuleId key, which ApprovalRank and
 * ModuleApprovalConfig also carry.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RevenueCompanionSuite.Domain.Entities.Setting
{
    [Table("Module", Schema = "Setting")]
    public class AppModule
    {
        [Key]
        public int ModuleId { get; set; }
        public string Code { get; set; }
    }
}
