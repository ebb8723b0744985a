/*
 * Row shape for reading payers; RegistrationContext marks it keyless, so EF Core can query it but
 * cannot track it, update it or look it up by key.
 */
namespace RevenueCompanionSuite.Domain.ExternalEntities
{
    /// <summary>
    /// A payer as the registration database's vwPayerInfo view shows it (mapped to SearchPayerDTO).
    /// </summary>
    public class VwPayerInfo
    {
        public string UTIN { get; set; }
        public string PayerName { get; set; }
        public string Address { get; set; }
        public string Email { get; set; }
        public string TelephoneNumber { get; set; }
        public string MerchantCode { get; set; }
        /// <summary>
        /// LgaId and RevenueOfficeID are non-nullable ints, so a null in either column fails the
        /// read, unlike StaffNumber and DateCreated.
        /// </summary>
        public int LgaId { get; set; }
        public string LgaName { get; set; }
        public string PayerType { get; set; }
        public int? StaffNumber { get; set; }
        public string CACNumber { get; set; }
        public string RegTypeCode { get; set; }
        public int RevenueOfficeID { get; set; }
        public string RevenueOfficeName { get; set; }
        public DateTime? DateCreated { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public string JTBTin { get; set; }
    }
}
