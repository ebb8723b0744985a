namespace RevenueCompanionSuite.Domain.Entities.Modification
{
    /// <summary>
    /// One look-up of a payment on eTax: who asked (RequestMessage), for which reference, and how
    /// it went (RequestStatus 1 nothing came back, 2 data came back).
    /// </summary>
    public class RequestEtaxLog
    {
        public int Id { get; set; }
        public string ApplicationType { get; set; }
        public string PaymentReference { get; set; }
        public string RequestMessage { get; set; }
        public int RequestStatus { get; set; }
        public string Description { get; set; }
        public string ResponseMessage { get; set; }
    }
}
