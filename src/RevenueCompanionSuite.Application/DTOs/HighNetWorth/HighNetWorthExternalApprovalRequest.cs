/*
 * Outbound request for external approval of a high-net-worth change. The file-wide #nullable
 * disable lets its strings be null without warnings.
 */
namespace RevenueCompanionSuite.Application.DTOs.HighNetWorth;
#nullable disable

public class HighNetWorthExternalApprovalRequest
{
    public string TaxPayerReferenceNumber { get; set; }

    public string ByWho { get; set; }

    public decimal MinimumIncome { get; set; }
    public int RequestType { get; set; }
    public decimal ProposedMinimumIncome { get; set; }
    public decimal GrossIncome { get; set; }
}
