/*
 * A TaxSmart tax certificate with its TccNo, a deleted flag and virtual collections of the payment
 * details and applications that point back to it.
 */
namespace RevenueCompanionSuite.Domain.ExternalEntities.TaxSmart
{
    public class TaxCertificate
    {
        public string TccNo { get; set; }
        public bool IsDeleted { get; set; }
        public virtual ICollection<TaxCertificatePaymentDetail> TaxCertificatePaymentDetails { get; set; }
        public virtual ICollection<TccApplication> TccApplications { get; set; }
    }
}
