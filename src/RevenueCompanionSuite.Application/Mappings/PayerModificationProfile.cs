/*
 * Maps the external VwPayerInfo payer record to SearchPayerDTO by matching member names, for payer
 * modification searches.
 */
using AutoMapper;
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Domain.ExternalEntities;

namespace RevenueCompanionSuite.Application.Mappings
{
    public class PayerModificationProfile : Profile
    {
        public PayerModificationProfile()
        {
            CreateMap<VwPayerInfo, SearchPayerDTO>();
        }
    }
}
