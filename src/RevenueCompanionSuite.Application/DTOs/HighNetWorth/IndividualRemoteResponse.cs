/*
 * Minimal reply from a remote individual-taxpayer call: the reference number it echoes back, with
 * a status code and message.
 */
namespace RevenueCompanionSuite.Application.DTOs.HighNetWorth
{
    public class IndividualRemoteResponse
    {
        public string TaxPayerReferenceNumber { get; set; }
        public string StatusCode { get; set; }
        public string StatusMessage { get; set; }
    }
}
