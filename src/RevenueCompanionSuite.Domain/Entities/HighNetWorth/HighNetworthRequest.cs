/*
 * Entity for a high-net-worth proposal: taxpayer identifiers and name, current and proposed
 * minimum income, a validity flag, approval outcome and date, and the checker and authorizer
 * counts needed and reached.
 */
using System.ComponentModel.DataAnnotations;

namespace RevenueCompanionSuite.Domain.Entities.HighNetWorth
{
    /// <summary>
    /// A proposal to flag a taxpayer as a high-net-worth individual, with its approval progress.
    /// </summary>
    public class HighNetworthRequest
    {
        [Key]
        public int HighNetWorthId { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public string TaxPayerUtin { get; set; }
        public string TaxPayerName { get; set; }
        public decimal MinimumIncome { get; set; }
        public decimal ProposedMinimumIncome { get; set; }
        public bool IsValid { get; set; }
        /// <summary>
        /// Nullable, so it has an unset state besides true and false, and ApprovedOn stays null
        /// until set.
        /// </summary>
        public bool? IsApproved { get; set; }
        public DateTime? ApprovedOn { get; set; }
        public DateTime? CreatedOn { get; set; }
        public string CreatedBy { get; set; }
        public string MerchantCode { get; set; }
        public int NoOfCheckersRequired { get; set; }
        public int CountOfChecked { get; set; }
        public int NoOfAuthorizersRequired { get; set; }
        public int CountOfAuthorized { get; set; }
    }
}
