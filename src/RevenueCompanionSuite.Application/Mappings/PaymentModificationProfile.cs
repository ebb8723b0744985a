/*
 * Maps external collection report, revenue and agency records, and the modification type and
 * request type records, to the DTOs that payment modification searches and look-ups return,
 * copying members by matching names.
 */
using AutoMapper;
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Domain.Entities.Setup;
using RevenueCompanionSuite.Domain.ExternalEntities;

namespace RevenueCompanionSuite.Application.Mappings
{
    public class PaymentModificationProfile : Profile
    {
        public PaymentModificationProfile()
        {
            CreateMap<CollectionReport, SearchFromReceiptDTO>();
            CreateMap<CollectionRevenue, GetRevenueDTO>();
            CreateMap<CollectionAgency, GetAgencyDTO>();
            CreateMap<ModificationType, ModificationTypeDTO>();
            CreateMap<ModificationRequestType, ModificationRequestTypeDTO>();
        }
    }
}
