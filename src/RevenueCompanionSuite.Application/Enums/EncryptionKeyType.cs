namespace RevenueCompanionSuite.Application.Enums
{
    /// <summary>
    /// Internal: this service's own key for an application (the application encrypts to its public
    /// key, the service decrypts with its private key). External: the application's key (the service
    /// verifies the application's signatures and encrypts to it with its public key).
    /// </summary>
    public enum EncryptionKeyType
    {
        Internal,
        External
    }
}
