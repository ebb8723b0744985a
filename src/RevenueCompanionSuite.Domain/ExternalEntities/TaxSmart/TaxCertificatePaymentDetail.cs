/*
 * Pairs a TccNo with an assessment id and navigates back to its TaxCertificate.
 */
namespace RevenueCompanionSuite.Domain.ExternalEntities.TaxSmart
{
    public class TaxCertificatePaymentDetail
    {
        public string TccNo { get; set; }
        public int AssessmentId { get; set; }
        public virtual TaxCertificate TaxCertificate { get; set; }
    }
}
