using System.ComponentModel.DataAnnotations;

namespace RevenueCompanionSuite.Domain.Entities
{
    /// <summary>
    /// A revenue code a user may act on.
    /// </summary>
    public class UserRevenue
    {
        [Key]
        public int UserRevenueId { get; set; }
        public string UserId { get; set; }
        public string RevenueCode { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
