/*
 * Stored API key record without private key material: the external API's identity, public key,
 * base URL, version, activity, expiry and compromise flags, and the last update.
 */
namespace RevenueCompanionSuite.Application.DTOs.Encryption
{
    public class ApiKeyResquestResponse
    {
        public Guid Id { get; set; }

        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// The null! initialisers only silence nullable warnings; these strings are still null at
        /// runtime until they are set.
        /// </summary>
        public string ExternalApiName { get; set; } = null!;

        public string ExternalApiId { get; set; } = null!;

        public string PublicKey { get; set; } = null!;

        public string BaseUrl { get; set; } = null!;

        public bool IsActive { get; set; }

        public DateTime? ExpiresAt { get; set; }

        public DateTime? LastUpdatedAt { get; set; }

        public string? LastUpdatedBy { get; set; }

        public string Version { get; set; } = null!;

        public bool IsCompromised { get; set; }
    }
}
