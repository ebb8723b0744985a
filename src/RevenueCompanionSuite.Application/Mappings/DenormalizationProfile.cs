/*
 * AutoMapper profile that turns a DenormalizationAuditView row into the SearchPaymentResponseDto
 * that the payment-reference search returns, matching properties by name.
 */
using AutoMapper;
using RevenueCompanionSuite.Application.DTOs.Denormalization;
using RevenueCompanionSuite.Domain.Entities.PaymentDenormalization;

namespace RevenueCompanionSuite.Application.Mappings
{
    public class DenormalizationProfile : Profile
    {
        public DenormalizationProfile()
        {
            CreateMap<DenormalizationAuditView, SearchPaymentResponseDto>();
        }
    }
}
