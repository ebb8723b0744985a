/*
 * Same shape as EncryptionKeyExternalResponse plus a PrivateKey member, so mapping from this type
 * to that one drops the private key.
 */
namespace RevenueCompanionSuite.Application.DTOs.Encryption
{
    public class EncryptionKeyResponse
    {
        public Guid Id { get; set; }

        public DateTime CreatedAt { get; set; }

        public string ExternalApiId { get; set; }

        public string ExternalApiName { get; set; }

        public string PublicKey { get; set; }

        public string PrivateKey { get; set; }

        /// <summary>
        /// IsActive and IsCompromised are separate flags, and nothing here prevents both from being
        /// true.
        /// </summary>
        public bool IsActive { get; set; }

        public DateTime? ExpiresAt { get; set; }

        public DateTime? LastUpdatedAt { get; set; }

        public string? LastUpdatedBy { get; set; }

        public string Version { get; set; }

        public bool IsCompromised { get; set; }
    }
}
