/*
 * AutoMapper maps for module approval: AppModule and ModuleApprovalConfig become read DTOs, and an
 * update command becomes an update DTO.
 */
using AutoMapper;
using RevenueCompanionSuite.Application.DTOs;
using RevenueCompanionSuite.Application.DTOs.ModuleApproval;
using RevenueCompanionSuite.Application.Features.ModuleApproval.Command;
using RevenueCompanionSuite.Domain.Entities.Setting;

namespace RevenueCompanionSuite.Application.Mappings
{
    public class ModuleApprovalProfile : Profile
    {
        public ModuleApprovalProfile()
        {
            CreateMap<AppModule, ModuleDTO>();
            CreateMap<ModuleApprovalConfig, ModuleApprovalDTO>();
            // Updates pass through UpdateModuleApprovalDTO before reaching the config, so a value
            // reaches ModuleApprovalConfig only if both maps share its member name.
            CreateMap<UpdateModuleApprovalCommand, UpdateModuleApprovalDTO>();
            CreateMap<UpdateModuleApprovalDTO, ModuleApprovalConfig>();
        }
    }
}
