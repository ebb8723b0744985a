namespace RevenueCompanionSuite.Application.DTOs.Denormalization
{
    /// <summary>
    /// One step of a denormalisation request's approval trail, as the lists show it.
    /// </summary>
    public class DenormalizationApprovalDetailsDto
    {
        public int DenormalizationApprovalDetailId { get; set; }
        public string Comment { get; set; }
        public string RoleName { get; set; }
        public string FullName { get; set; }
        public string Status { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
