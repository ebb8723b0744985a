/*
 * Keeps RSA key pairs per external API id in the ApiKey table. Internal rows hold both halves;
 * External rows hold only the public key. ActiveKeys is the shared filter behind every lookup, and
 * it returns the newest usable key first. Incoming data is checked against the sender's External
 * key of the stated version and then decrypted with the newest Internal private key. Outgoing ids
 * are encrypted with the newest External public key. CompromiseApiKey takes every key of an id out
 * of service at once.
 */
using System.Security.Cryptography;
using System.Text;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.Encryption;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Services;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities.Security;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    /// <summary>
    /// RSA keys per application, made with .NET's own cryptography: PEM keys, OAEP-SHA256
    /// encryption and PKCS#1 SHA-256 signatures over the encrypted bytes.
    /// </summary>
    public class EncryptionService : IEncryptionService
    {
        private readonly ApplicationDbContext _context;
        private readonly IMapper _mapper;
        /// <summary>
        /// Supplies the user id that is stamped on keys marked compromised.
        /// </summary>
        private readonly IAuthenticatedUserService _authenticatedUserService;

        public EncryptionService(ApplicationDbContext context, IMapper mapper, IAuthenticatedUserService authenticatedUserService)
        {
            _context = context;
            _mapper = mapper;
            _authenticatedUserService = authenticatedUserService;
        }

        /// <summary>
        /// Keys still served: active, not compromised and not expired.
        /// </summary>
        private IQueryable<ApiKey> ActiveKeys(string apiKey, EncryptionKeyType encryptionKeyType)
        {
            // Now is read once and compared with ExpiresAt inside the query. This assumes
            // ExpiresAt uses the same local clock as CreatedAt. A null ExpiresAt never expires,
            // and a key whose ExpiresAt equals now already counts as expired.
            var now = DateTime.Now;
            // Sorted newest first, so FirstOrDefault in the callers picks the most recently
            // created key that passes the filter: if an older and a newer key are both active, the
            // newer one wins.
            return _context.ApiKey
                .Where(k => k.ExternalApiId == apiKey && k.EncryptionKeyType == (int)encryptionKeyType
                    && k.IsActive && !k.IsCompromised && (k.ExpiresAt == null || k.ExpiresAt > now))
                .OrderByDescending(k => k.CreatedAt);
        }

        public Task<Response<List<ApiKeyResquestResponse>>> GetInternalApiKeyList() => GetApiKeyList(EncryptionKeyType.Internal);

        public Task<Response<List<ApiKeyResquestResponse>>> GetExternalApiKeyList() => GetApiKeyList(EncryptionKeyType.External);

        private async Task<Response<List<ApiKeyResquestResponse>>> GetApiKeyList(EncryptionKeyType encryptionKeyType)
        {
            // Lists every key of the type, including inactive, compromised and expired ones,
            // ordered by ExternalApiId and oldest first within each id.
            var keys = await _context.ApiKey.Where(k => k.EncryptionKeyType == (int)encryptionKeyType)
                .OrderBy(k => k.ExternalApiId).ThenBy(k => k.CreatedAt).ToListAsync();
            return ApplicationConstants.SuccessMessage(_mapper.Map<List<ApiKeyResquestResponse>>(keys), "List retrieved");
        }

        public Response<CreateApiKeyResponse> GenerateRsaKeys()
        {
            // A 2048-bit pair is made in memory and exported as PEM, with SubjectPublicKeyInfo for
            // the public half and PKCS#8 for the private half. Nothing is stored, and the RSA
            // object is disposed after export.
            using var rsa = RSA.Create(2048);
            return ApplicationConstants.SuccessMessage(new CreateApiKeyResponse
            {
                PublicKey = rsa.ExportSubjectPublicKeyInfoPem(),
                PrivateKey = rsa.ExportPkcs8PrivateKeyPem()
            });
        }

        public async Task<Response<EncryptionKeyExternalResponse>> GetApiKeyById(string apiKey, EncryptionKeyType encryptionKeyType)
        {
            // When no key passes ActiveKeys, the NotFound response carries null data.
            var key = await ActiveKeys(apiKey, encryptionKeyType).FirstOrDefaultAsync();
            if (key == null)
                return ApplicationConstants.NotFoundMessage<EncryptionKeyExternalResponse>(null, "No active key found");
            return ApplicationConstants.SuccessMessage(_mapper.Map<EncryptionKeyExternalResponse>(key));
        }

        public async Task<Response<T>> VerifyAndDecrypt<T>(string encryptedData, string signature, string senderKeyVersion, string serviceId)
        {
            // Both keys are looked up under the same serviceId. The sender's key must match the
            // version it claims and still be active. The service's own Internal key is simply the
            // newest one, whatever version the sender used.
            var senderKey = await ActiveKeys(serviceId, EncryptionKeyType.External).FirstOrDefaultAsync(k => k.Version == senderKeyVersion);
            var serviceKey = await ActiveKeys(serviceId, EncryptionKeyType.Internal).FirstOrDefaultAsync();
            if (senderKey == null || serviceKey == null)
                return ApplicationConstants.NotFoundMessage<T>(default, "No active key found");

            // Malformed base64 in encryptedData or signature throws FormatException to the caller
            // instead of giving a failure response.
            var data = Convert.FromBase64String(encryptedData);
            using var sender = RSA.Create();
            sender.ImportFromPem(senderKey.PublicKey);
            // The signature covers the ciphertext bytes, not the decrypted JSON, so it is checked
            // before any private-key work; a mismatch returns a BadRequestStatusCode failure.
            if (!sender.VerifyData(data, Convert.FromBase64String(signature), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                return ApplicationConstants.FailureMessage<T>(ApplicationConstants.BadRequestStatusCode, "Invalid signature");

            using var service = RSA.Create();
            service.ImportFromPem(serviceKey.PrivateKey);
            // With 2048-bit keys, OAEP-SHA256 holds at most 256 - 2*32 - 2 = 190 bytes, so the
            // JSON must fit in one block. A decryption failure throws CryptographicException.
            var json = Encoding.UTF8.GetString(service.Decrypt(data, RSAEncryptionPadding.OaepSHA256));
            return ApplicationConstants.SuccessMessage(JsonConvert.DeserializeObject<T>(json));
        }

        public async Task<Response<string>> GetEncryptedUserId(string id, string serviceId)
        {
            // The response message names key.Version, which tells the receiver which of its key
            // pairs matches.
            var key = await ActiveKeys(serviceId, EncryptionKeyType.External).FirstOrDefaultAsync();
            if (key == null)
                return ApplicationConstants.NotFoundMessage("No active key found");

            using var rsa = RSA.Create();
            rsa.ImportFromPem(key.PublicKey);
            // The id's UTF-8 bytes must fit the same 190-byte limit. The 256-byte ciphertext
            // becomes 344 base64 characters.
            var encrypted = rsa.Encrypt(Encoding.UTF8.GetBytes(id), RSAEncryptionPadding.OaepSHA256);
            return ApplicationConstants.SuccessMessage<string>(Convert.ToBase64String(encrypted), $"Encrypted with key version {key.Version}");
        }

        public async Task<Response<CreateApiKeyResponse>> CreateApplicationEncryptionKey(EncryptionKeyRequest request, EncryptionKeyType encryptionKeyType)
        {
            // Each call makes a fresh pair. The request's Version is stored as given, with no
            // check that it is unused for this ExternalApiId.
            var keys = GenerateRsaKeys().Data;
            var apiKey = new ApiKey
            {
                Id = Guid.NewGuid(),
                CreatedAt = DateTime.Now,
                ExternalApiId = request.ExternalApiId,
                ExternalApiName = request.ExternalApiName,
                Version = request.Version,
                BaseUrl = request.BaseUrl,
                PublicKey = keys.PublicKey,
                PrivateKey = encryptionKeyType == EncryptionKeyType.Internal ? keys.PrivateKey : null,
                EncryptionKeyType = (int)encryptionKeyType,
                IsActive = true
            };
            _context.ApiKey.Add(apiKey);
            await _context.SaveChangesAsync();

            var response = _mapper.Map<CreateApiKeyResponse>(apiKey);
            // The private key is set on the response after mapping, so the caller receives it for
            // both key types. For External keys the row keeps only the public key, so this reply
            // is the only copy.
            response.PrivateKey = keys.PrivateKey;
            return ApplicationConstants.SuccessMessage(response, "Key created");
        }

        public async Task<Response<string>> CompromiseApiKey(string apiKey)
        {
            // Covers both key types of the id and saves them together. An id whose keys are all
            // already compromised gives NotFound.
            var keys = await _context.ApiKey.Where(k => k.ExternalApiId == apiKey && !k.IsCompromised).ToListAsync();
            if (keys.Count == 0)
                return ApplicationConstants.NotFoundMessage("No key found");

            foreach (var key in keys)
            {
                key.IsCompromised = true;
                key.IsActive = false;
                key.LastUpdatedAt = DateTime.Now;
                // This is the token's uid claim, which is null when no user is signed in.
                key.LastUpdatedBy = _authenticatedUserService.UserId;
            }
            await _context.SaveChangesAsync();
            return ApplicationConstants.SuccessMessage("Key compromised");
        }
    }
}
