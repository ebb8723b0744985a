/*
 * One taxpayer entry in a remote list, holding identifiers, name parts, address and contact
 * details. No attributes rename the lower camel case properties, so they serialize under exactly
 * these names.
 */
namespace RevenueCompanionSuite.Application.DTOs.HighNetWorth
{
    public class TaxPayerList
    {
        public string payerUtin { get; set; }
        public string taxPayerReferenceNumber { get; set; }
        public string courtesyTitle { get; set; }
        public string lastName { get; set; }
        public string firstName { get; set; }
        public string othernames { get; set; }
        public string payerName { get; set; }
        public string address { get; set; }
        public string phone { get; set; }
        public string email { get; set; }
    }
}
