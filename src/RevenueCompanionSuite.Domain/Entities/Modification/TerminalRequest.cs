namespace RevenueCompanionSuite.Domain.Entities.Modification
{
    /// <summary>
    /// A terminal's verification request, which a payment points at by its VerificationId.
    /// </summary>
    public class TerminalRequest
    {
        public Guid Id { get; set; }
        public string TerminalID { get; set; }
        public string RequestID { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
