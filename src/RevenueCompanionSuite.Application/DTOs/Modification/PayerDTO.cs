/*
 * Payer modification data split across three classes. PayerDTO bundles one modification with its
 * workflow state and counts. PayerRecord holds a payer's details, mostly as strings.
 * PayerEditRecord holds the editable subset, with typed ids and flags. PayerDTO links to the other
 * two through PayerSearchRecord, PayerEditRecord, ExistingData and ModifiedData.
 */
using System.ComponentModel.DataAnnotations;
namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    public class PayerDTO
    {
        /// <summary>
        /// PayerUtinNo is the only member of PayerDTO marked [Required]. PayerUtin further down is
        /// a separate member and is not validated.
        /// </summary>
        [Required]
        public string PayerUtinNo { get; set; }
        /// <summary>
        /// The ? on these class-typed members only matters where a nullable context is enabled. The
        /// #nullable disable further down the file does not reach this class.
        /// </summary>
        public PayerRecord? PayerSearchRecord { get; set; }
        public PayerEditRecord? PayerEditRecord { get; set; }
        public UploadDocument? Document { get; set; }
        public string PayerType { get; set; }
        public string Reason { get; set; }
        public string CreatedBy { get; set; }
        public string PayerId { get; set; }
        public string PayerUtin { get; set; }
        /// <summary>
        /// ExistingData and ModifiedData share the PayerRecord shape, so a before-and-after pair
        /// can be compared member by member.
        /// </summary>
        public PayerRecord ExistingData { get; set; }
        public PayerRecord ModifiedData { get; set; }
        public int ActionType { get; set; }
        public int StatusId { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// IsApproved, IsChecker, IsAuthorizer and IsSelectedAssessment are plain bools, so an
        /// unset value reads as false.
        /// </summary>
        public bool IsApproved { get; set; }
        public int NoOfCheckersRequired { get; set; }
        public int NoOfAuthorizersRequired { get; set; }
        public bool IsChecker { get; set; }
        public bool IsAuthorizer { get; set; }
        public string IdentificationNumber { get; set; }
        public string Email { get; set; }
        public string BusinessName { get; set; }
        public string IndustryName { get; set; }
        public int Year { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsSelectedAssessment { get; set; }
    }

    /// <summary>
    /// Holds a payer's details, with most members as strings, including DateCreated and IsParent.
    /// Mapping to PayerEditRecord, where IsParent is a bool and RevenueOfficeID an int, therefore
    /// needs parsing.
    /// </summary>
    public class PayerRecord
    {
#nullable disable 
        public string CourtesyTitle { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string OtherName { get; set; }
        public string PayerName { get; set; }
        public string Address { get; set; }
        public string Email { get; set; }
        public string TelephoneNumber { get; set; }
        public string MerchantCode { get; set; }
        public int LgaId { get; set; }
        public string LgaName { get; set; }
        public string PayerType { get; set; }
        public string StaffNumber { get; set; }
        public string CacNumber { get; set; }
        public string RegTypeCode { get; set; }
        public string RevenueOfficeID { get; set; }
        public string RevenueOfficeName { get; set; }
        public string DateCreated { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public string JtbTin { get; set; }
        public string PayerCategory { get; set; }
        public string ContactName { get; set; }
        public string ContactPersonEmail { get; set; }
        public string IsParent { get; set; }
        /// <summary>
        /// The #nullable disable above lasts to the end of the file and covers PayerEditRecord too.
        /// These three ids are int?, so a missing value stays null instead of 0.
        /// </summary>
        public int? BusinessTypeId { get; set; }
        public int? TownId { get; set; }
        public string TownName { get; set; }
        public int? BankBranchId { get; set; }
        public string RevenueOffice { get; set; }
    }

    /// <summary>
    /// Editable payer fields. Each id is paired with display text, such as LgaId with LgaName,
    /// TownId with TownName and BusinessTypeId with BusinessTypeName.
    /// </summary>
    public class PayerEditRecord
    {
        public string PayerName { get; set; }
        public string Abbreviation { get; set; }
        public string ContactName { get; set; }
        public string ContactPersonEmail { get; set; }
        public string CourtesyTitle { get; set; }
        public string  FirstName { get; set; }
        public string  Surname { get; set; }
        public string  OtherName { get; set; }
        public string  Address { get; set; }
        public string  TelephoneNumber { get; set; }
        public string  Email { get; set; }
        public string RevenueOfficeName { get; set; }
        public int  RevenueOfficeID { get; set; }
        public bool IsParent { get; set; }
        public int? BusinessTypeId { get; set; }
        public string BusinessTypeName { get; set; }
        /// <summary>
        /// LgaId and TownId are non-nullable here, unlike TownId in PayerRecord, so an absent value
        /// becomes 0.
        /// </summary>
        public int  LgaId { get; set; }
        public string LgaName { get; set; }
        public int  TownId { get; set; }
        public string  TownName { get; set; }
        public string JtbTin { get; set; }
    }
    
}
