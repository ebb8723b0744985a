/*
 * Result of creating an API key, returning the new key's identity, the external API details, both
 * the private and the public key, and the key type.
 */
using RevenueCompanionSuite.Application.Enums;

namespace RevenueCompanionSuite.Application.DTOs.Encryption
{
    public class CreateApiKeyResponse
    {
        public Guid Id { get; set; }

        public DateTime CreatedAt { get; set; }

        public string ExternalApiId { get; set; }

        public string ExternalApiName { get; set; }

        public string Version { get; set; }

        public string BaseUrl { get; set; }

        public string PrivateKey { get; set; }

        public string PublicKey { get; set; }

        public EncryptionKeyType EncryptionKeyType { get; set; }
    }
}
