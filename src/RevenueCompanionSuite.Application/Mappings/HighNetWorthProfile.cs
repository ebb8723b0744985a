/*
 * Adds one AutoMapper map that copies a high-net-worth create request into a new
 * HighNetworthRequest entity by matching member names.
 */
using AutoMapper;
using RevenueCompanionSuite.Application.DTOs.HighNetWorth;
using RevenueCompanionSuite.Domain.Entities.HighNetWorth;

namespace RevenueCompanionSuite.Application.Mappings
{
    public class HighNetWorthProfile : Profile
    {
        public HighNetWorthProfile()
        {
            CreateMap<CreateHighNetWorthRequest, HighNetworthRequest>();
        }
    }
}
