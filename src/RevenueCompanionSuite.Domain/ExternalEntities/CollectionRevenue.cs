/*
 * Maps a revenue keyed by its string RevenueCode, with its name.
 */
using System.ComponentModel.DataAnnotations;

namespace RevenueCompanionSuite.Domain.ExternalEntities
{
    public class CollectionRevenue
    {
        [Key]
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
    }
}
