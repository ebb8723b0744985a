/*
 * Output of an encryption step: the encrypted data, its signature and the key version, all held as
 * strings.
 */
namespace RevenueCompanionSuite.Application.DTOs.Encryption
{
    public class EncryptionResponse
    {
        public string EncryptedData { get; set; }

        public string Signature { get; set; }

        public string KeyVersion { get; set; }
    }
}
