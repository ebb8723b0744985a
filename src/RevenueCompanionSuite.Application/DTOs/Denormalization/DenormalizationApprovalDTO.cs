/*
 * A validator's decision on a denormalization request: a remark, an approval flag and the request
 * id as a string.
 */
namespace RevenueCompanionSuite.Application.DTOs.Denormalization
{
    public class DenormalizationApprovalDTO
    {
        public string Remark { get; set; }

        public bool IsApproved { get; set; }

        public string DenormalizationId { get; set; }
    }
}
