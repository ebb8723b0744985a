/*
 * Bundles a normalization request entity with its SearchFromReconciliationDTO and
 * SearchFromAssessmentDTO objects and its list of approval details into one response.
 */
using RevenueCompanionSuite.Domain.Entities.Assessment;

namespace RevenueCompanionSuite.Application.DTOs.CreditNote
{
    public class NormalizationDetail
    {
        public NormalizationRequest NormalizationRequest { get; set; }
        public SearchFromReconciliationDTO SearchFromReconciliationDTO { get; set; }
        public SearchFromAssessmentDTO SearchFromAssessmentDTO { get; set; }
        public List<NormalizationRequestApprovalDetailDTO> ApprovalDetails { get; set; }
    }
}
