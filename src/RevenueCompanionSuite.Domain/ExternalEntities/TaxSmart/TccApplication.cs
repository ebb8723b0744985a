/*
 * A certificate application by TccNo with a validity flag and its TaxCertificate.
 */
namespace RevenueCompanionSuite.Domain.ExternalEntities.TaxSmart
{
    public class TccApplication
    {
        public string TccNo { get; set; }
        public bool IsValid { get; set; }
        public virtual TaxCertificate TaxCertificate { get; set; }
    }
}
