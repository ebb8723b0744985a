/*
 * Maps a service keyed by its string ItemCode, with the item's name.
 */
using System.ComponentModel.DataAnnotations;

namespace RevenueCompanionSuite.Domain.ExternalEntities.PayValue
{
    public class PayValueService
    {
        [Key]
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
    }
}
