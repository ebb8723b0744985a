/*
 * AutoMapper profile that maps the stored ApiKey entity onto the three key DTOs the encryption
 * service returns: list entries, single-key results and created-key responses.
 */
using AutoMapper;
using RevenueCompanionSuite.Application.DTOs.Encryption;
using RevenueCompanionSuite.Domain.Entities.Security;

namespace RevenueCompanionSuite.Application.Mappings
{
    public class EncryptionProfile : Profile
    {
        public EncryptionProfile()
        {
            CreateMap<ApiKey, ApiKeyResquestResponse>();
            CreateMap<ApiKey, EncryptionKeyExternalResponse>();
            CreateMap<ApiKey, CreateApiKeyResponse>();
        }
    }
}
