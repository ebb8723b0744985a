/*
 * Maps Setting.ModuleApprovalConfig rows: for a module and merchant, how many checkers and
 * authorizers a request needs, whether approval follows a sequence, and whether the config is
 * active.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RevenueCompanionSuite.Domain.Entities.Setting
{
    [Table("ModuleApprovalConfig", Schema = "Setting")]
    public class ModuleApprovalConfig
    {
        [Key]
        public int ModuleApprovalId { get; set; }
        public int ModuleId { get; set; }
        public string ModuleCode { get; set; }
        public string MerchantCode { get; set; }
        public int NoOfCheckersRequired { get; set; }
        public int NoOfAuthorizersRequired { get; set; }
        public bool IsActive { get; set; }
        public bool IsApprovalSequence { get; set; }
        /// <summary>
        /// Unlike IsActive and IsApprovalSequence, MappedUsers is a nullable bool, so a row can
        /// leave it unset.
        /// </summary>
        public bool? MappedUsers { get; set; }
        public DateTime? CreatedOn { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? LastUpdated { get; set; }
        public string UpdatedBy { get; set; }
    }
}
