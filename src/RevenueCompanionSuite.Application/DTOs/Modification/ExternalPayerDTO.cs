/*
 * An individual payer in the external shape: name parts, contact details, revenue office and
 * location.
 */
namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    public class ExternalPayerDTO
    {
        public string Utin { get; set; }
        public string CourtesyTitle { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string  OtherName { get; set; }
        public string  Address { get; set; }
        public string  Email { get; set; }
        public string  RevenueOfficeID { get; set; }
        /// <summary>
        /// Only BusinessTypeId can be null. LgaId and TownId fall back to 0 when absent, and
        /// RevenueOfficeID stays a string here.
        /// </summary>
        public int? BusinessTypeId { get; set; }
        public int  LgaId { get; set; }
        public int  TownId { get; set; }
        public string PhoneNumber { get; set; }
        public string JTBTin { get; set; }
    }
}
