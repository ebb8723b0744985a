namespace RevenueCompanionSuite.Application.DTOs.Normalization
{
    /// <summary>
    /// One step on a payment normalisation request, with its user's full name; Status is the
    /// ApprovalStatusEnum name of a StatusId other than 0.
    /// </summary>
    public class NormalizationApprovalDetailResponseDTO
    {
        public int ApprovalDetailId { get; set; }
        public string UserId { get; set; }
        public string FullName { get; set; }
        public string RoleName { get; set; }
        public string Comment { get; set; }
        public DateTime? ActedUponOn { get; set; }
        public int StatusId { get; set; }
        public string Status { get; set; }
    }
}
