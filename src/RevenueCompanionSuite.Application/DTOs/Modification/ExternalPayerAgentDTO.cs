/*
 * Payer data for a company or agent payer in the external shape. It holds company, contact,
 * registration, revenue office and location fields.
 */
namespace RevenueCompanionSuite.Application.DTOs.Modification
{
#nullable disable 
    public class ExternalPayerAgentDTO
    {
        public string PayerUtin { get; set; }
        public string CompanyName { get; set; }
        public string Abbreviation { get; set; }
        public string ContactName { get; set; }
        public string CompanyAddress { get; set; }
        public string ContactPhoneNo { get; set; }
        public string Designation { get; set; }
        public string Salution { get; set; }
        public string CacRegNumber { get; set; }
        public string ContactEmail { get; set; }
        public string RevenueOfficeID { get; set; }
        public string RevenueOfficeName { get; set; }
        /// <summary>
        /// BusinessTypeId is the only optional id here. The ownership, state, LGA and town ids are
        /// plain ints, so each one reads as 0 when the sender omits it.
        /// </summary>
        public int? BusinessTypeId { get; set; }
        public int BusinessOwnshipID { get; set; }
        public int OperationalStateId { get; set; }
        public int OperationalLgaId { get; set; }
        public string Nin { get; set; }
        public string JTBTIN { get; set; }
        /// <summary>
        /// IsParent is set to false explicitly, which is also the default for bool.
        /// </summary>
        public bool IsParent { get; set; } = false;
        public int TownId { get; set; }
    }
}
