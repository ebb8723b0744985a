/*
 * A taxpayer row keyed by TIN through [Key], holding only its category name.
 */
using System.ComponentModel.DataAnnotations;

namespace RevenueCompanionSuite.Domain.ExternalEntities
{
    public class Taxpayer
    {
        [Key]
        public string TIN { get; set; }
        public string TaxpayerCategoryName { get; set; }
    }
}
