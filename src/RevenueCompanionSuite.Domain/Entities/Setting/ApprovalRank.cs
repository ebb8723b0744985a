/*
 * Maps Setting.ApprovalRanking rows: a named rank whose ApprovalRankingId values
 * ApprovalRankingEnum lists, tied to a module by ModuleId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RevenueCompanionSuite.Domain.Entities.Setting
{
    [Table("ApprovalRanking", Schema = "Setting")]
    public class ApprovalRank
    {
        [Key]
        public int ApprovalRankingId { get; set; }
        public string Name { get; set; }
        public int ModuleId { get; set; }
    }
}
