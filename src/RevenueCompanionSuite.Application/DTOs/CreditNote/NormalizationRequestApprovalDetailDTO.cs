namespace RevenueCompanionSuite.Application.DTOs.CreditNote
{
    /// <summary>
    /// One approval step on a payment normalisation request.
    /// </summary>
    public class NormalizationRequestApprovalDetailDTO
    {
        public int ApprovalDetailId { get; set; }
        public int NormalizationRequestId { get; set; }
        public string ApproverUserId { get; set; }
        public string Comment { get; set; }
        public DateTime ActedUponOn { get; set; }
    }
}
