/*
 * Pairs a denormalization request entity with its list of approval detail entities; both are
 * virtual and stay null until assigned.
 */
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Domain.Entities.PaymentDenormalization;

namespace RevenueCompanionSuite.Application.DTOs.Denormalization
{
    public class DenormalizationRequestDetailsResponseDto
    {
        public virtual DenormalizationRequest DenormalizationRequest { get; set; }

        public virtual List<DenormalizationApprovalDetail> DenormalizationDetailsResponse { get; set; }
    }
}
