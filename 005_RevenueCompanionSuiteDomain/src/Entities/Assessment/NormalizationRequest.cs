using System.ComponentModel.DataAnnotations;

namespace RevenueCompanionSuite.Domain.Entities.Assessment
{
    /// <summary>
    /// A payment normalisation request (only what payment denormalisation uses of it).
    /// </summary>
    public class NormalizationRequest
    {
        [Key]
        public int NormalizationRequestId { get; set; }
        public string PaymentReferenceNumber { get; set; }
    }
}
