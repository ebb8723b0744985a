/*
 * Key record shape that carries the public key with its activity, expiry, version and compromise
 * state, but has no PrivateKey member.
 */
namespace RevenueCompanionSuite.Application.DTOs.Encryption
{
    public class EncryptionKeyExternalResponse
    {
        public Guid Id { get; set; }

        public DateTime CreatedAt { get; set; }

        public string ExternalApiId { get; set; }

        public string ExternalApiName { get; set; }

        public string PublicKey { get; set; }

        public bool IsActive { get; set; }

        public DateTime? ExpiresAt { get; set; }

        public DateTime? LastUpdatedAt { get; set; }

        /// <summary>
        /// The only member declared as a nullable string.
        /// </summary>
        public string? LastUpdatedBy { get; set; }

        public string Version { get; set; }

        public bool IsCompromised { get; set; }
    }
}
