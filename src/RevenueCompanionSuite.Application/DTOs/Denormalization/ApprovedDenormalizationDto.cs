/*
 * Approved denormalization view that mixes flat payment and request fields with the request
 * entity, its audit view, and its approval details in both DTO and entity form.
 */
using RevenueCompanionSuite.Domain.Entities.PaymentDenormalization;

namespace RevenueCompanionSuite.Application.DTOs.Denormalization
{
    public class ApprovedDenormalizationDto
    {
        public string DenormalizationRequestId { get; set; }

        public string PayerId { get; set; }

        public string PayerName { get; set; }

        public string RevenueName { get; set; }

        public string PaymentRefNumber { get; set; }

        public string Status { get; set; }

        public string RequestedBy { get; set; }

        /// <summary>
        /// RequestedDate, ActedUponOn and CreatedOn are non-nullable, so unset values read as
        /// DateTime.MinValue, while DatePaid can be null.
        /// </summary>
        public DateTime RequestedDate { get; set; }

        public DateTime ActedUponOn { get; set; }

        public string Comment { get; set; }

        public string Validator { get; set; }

        /// <summary>
        /// Virtual collection of DTO approval details; DenormalizationApprovalDetails below holds
        /// the entity form, and the two are filled separately.
        /// </summary>
        public virtual ICollection<DenormalizationApprovalDetailsDto> DenormalizationApprovalDetailsDtos { get; set; }

        public DenormalizationRequest DenormalizationRequest { get; set; }

        public DenormalizationAuditView DenormalizationAudit { get; set; }

        public List<DenormalizationApprovalDetail> DenormalizationApprovalDetails { get; set; }

        public string AssessmentReferenceNumber { get; set; }

        public string AgencyCode { get; set; }

        public string PaymentMethod { get; set; }

        public DateTime? DatePaid { get; set; }

        public DateTime CreatedOn { get; set; }

        public string CurrencyCode { get; set; }

        public decimal AmountPaid { get; set; }
    }
}
