/*
 * A high-net-worth record shaped for external callers. It holds the core taxpayer and income
 * figures plus an optional unflag trail: who asked, when, who approved, when, and whether it was
 * approved.
 */
namespace RevenueCompanionSuite.Application.DTOs.HighNetWorth;

public class HighNetworthExternalResponse
{
    public int HighNetWorthId { get; set; }

    public string TaxPayerReferenceNumber { get; set; } = null!;

    public string TaxPayerUtin { get; set; } = null!;

    public string TaxPayerName { get; set; } = null!;

    public decimal MinimumIncome { get; set; }
    public bool IsValid { get; set; }
    public DateTime DateCreated { get; set; }
    public string CreateBy { get; set; }
    public decimal? ProposedMinimumIncome { get; set; }
    /// <summary>
    /// All six unflag members are nullable, so a record that was never unflagged leaves every one
    /// of them null.
    /// </summary>
    public bool? UnFlaggedRequest { get; set; }
    public string? UnFlaggedRequestBy { get; set; }
    public DateTime? UnFlaggedRequestDate { get; set; }
    public string? UnFlaggedRequestApprovedBy { get; set; }
    public DateTime? UnFlaggedRequestApprovedDate { get; set; }
    public bool? IsUnFlaggedApproved { get; set; }
}
