using System.ComponentModel.DataAnnotations.Schema;

namespace RevenueCompanionSuite.Domain.Entities.Security
{
    /// <summary>
    /// One application's RSA key of one version. EncryptionKeyType holds the Application layer's
    /// EncryptionKeyType value; only internal keys keep their private key.
    /// </summary>
    [Table("ApiKey", Schema = "Security")]
    public class ApiKey
    {
        public Guid Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public string ExternalApiId { get; set; }
        public string ExternalApiName { get; set; }
        public string Version { get; set; }
        public string BaseUrl { get; set; }
        public string PublicKey { get; set; }
        public string PrivateKey { get; set; }
        public int EncryptionKeyType { get; set; }
        public bool IsActive { get; set; }
        public DateTime? ExpiresAt { get; set; }
        public DateTime? LastUpdatedAt { get; set; }
        public string LastUpdatedBy { get; set; }
        public bool IsCompromised { get; set; }
    }
}
