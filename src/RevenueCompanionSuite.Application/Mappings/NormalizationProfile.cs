/*
 * Maps a NormalizationRequest entity to its single-request response DTO and each ApprovalDetail to
 * its approval-detail DTO, copying members by matching names.
 */
using AutoMapper;
using RevenueCompanionSuite.Application.DTOs.Normalization;
using RevenueCompanionSuite.Domain.Entities.Assessment;

namespace RevenueCompanionSuite.Application.Mappings
{
    public class NormalizationProfile : Profile
    {
        public NormalizationProfile()
        {
            CreateMap<NormalizationRequest, SingleNormalizationResponseDTO>();
            CreateMap<ApprovalDetail, NormalizationApprovalDetailResponseDTO>();
        }
    }
}
