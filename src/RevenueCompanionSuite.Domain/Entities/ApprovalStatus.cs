using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RevenueCompanionSuite.Domain.Entities
{
    /// <summary>
    /// The name shown for a request's StatusId.
    /// </summary>
    [Table("ApprovalStatus", Schema = "Setting")]
    public class ApprovalStatus
    {
        [Key]
        public int StatusId { get; set; }
        public string Name { get; set; }
    }
}
