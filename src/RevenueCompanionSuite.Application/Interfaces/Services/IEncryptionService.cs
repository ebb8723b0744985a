/*
 * Contract for the RSA keys shared with client applications. It lists internal and external keys,
 * generates a key pair, and creates or fetches an application's key by key type. It marks a key
 * compromised, encrypts a user id for a service, and verifies a signed payload before decrypting
 * it into T.
 */
using RevenueCompanionSuite.Application.DTOs.Encryption;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Wrappers;

namespace RevenueCompanionSuite.Application.Interfaces.Services
{
    public interface IEncryptionService
    {
        Task<Response<List<ApiKeyResquestResponse>>> GetInternalApiKeyList();
        Task<Response<List<ApiKeyResquestResponse>>> GetExternalApiKeyList();
        Response<CreateApiKeyResponse> GenerateRsaKeys();
        /// <summary>
        /// encryptionKeyType says whether the key is this service's own (Internal) or the
        /// application's (External).
        /// </summary>
        Task<Response<EncryptionKeyExternalResponse>> GetApiKeyById(string apiKey, EncryptionKeyType encryptionKeyType);
        Task<Response<T>> VerifyAndDecrypt<T>(string encryptedData, string signature, string senderKeyVersion, string serviceId);
        Task<Response<string>> GetEncryptedUserId(string id, string serviceId);
        Task<Response<CreateApiKeyResponse>> CreateApplicationEncryptionKey(EncryptionKeyRequest request, EncryptionKeyType encryptionKeyType);
        Task<Response<string>> CompromiseApiKey(string apiKey);
    }
}
