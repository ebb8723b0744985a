using System.ComponentModel.DataAnnotations;

namespace RevenueCompanionSuite.Domain.ExternalEntities.TaxSmart
{
    /// <summary>
    /// A code and its description (e.g. a currency's name).
    /// </summary>
    public class Eupglobalmaster
    {
        [Key]
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
