/*
 * Input that names the external API, its id, the key version and the base URL for a key request.
 */
namespace RevenueCompanionSuite.Application.DTOs.Encryption
{
    public class EncryptionKeyRequest
    {
        public string ExternalApiId { get; set; }

        public string ExternalApiName { get; set; }

        public string Version { get; set; }

        public string BaseUrl { get; set; }
    }
}
