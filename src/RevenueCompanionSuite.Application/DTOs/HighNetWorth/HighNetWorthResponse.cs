/*
 * Read model for one high-net-worth record. It combines the taxpayer's identity and income figures
 * with validity and approval dates and the checker and authorizer workflow counts. It also carries
 * the list of approval steps taken on the record.
 */
using RevenueCompanionSuite.Domain.Entities.HighNetWorth;

namespace RevenueCompanionSuite.Application.DTOs.HighNetWorth;

public class HighNetWorthResponse
{
    public int HighNetWorthId { get; set; }

    public string TaxPayerReferenceNumber { get; set; } = null!;

    public string TaxPayerUtin { get; set; } = null!;

    public string TaxPayerName { get; set; } = null!;

    public decimal MinimumIncome { get; set; }
    public bool IsValid { get; set; }
    public DateTime? ApprovedOn { get; set; }
    public DateTime? CreatedOn { get; set; }
    public string? CreatedBy { get; set; }
    public decimal? ProposedMinimumIncome { get; set; }
    /// <summary>
    /// The required count and the reached count sit side by side, first for checkers and then for
    /// authorizers. IsApproved is a bool?, so it can also be null, meaning neither approved nor
    /// rejected.
    /// </summary>
    public int NoOfCheckersRequired { get; set; }
    public int CountOfChecked { get; set; }
    public int NoOfAuthorizersRequired { get; set; }
    public int CountOfAuthorized { get; set; }
    public bool? IsApproved { get; set; }
    /// <summary>
    /// This list holds domain entities directly rather than DTOs. It has no initializer, so it
    /// stays null unless filled.
    /// </summary>
    public List<HighNetworthApprovalDetails> HighNetworthApprovalDetails { get; set; }
}
