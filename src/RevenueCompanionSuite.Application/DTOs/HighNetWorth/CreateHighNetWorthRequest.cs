/*
 * Input for creating a high-net-worth record. Four members carry [Required], while the proposed
 * minimum income and the request type carry no validation attributes.
 */
using System.ComponentModel.DataAnnotations;

namespace RevenueCompanionSuite.Application.DTOs.HighNetWorth;

public class CreateHighNetWorthRequest
{
    /// <summary>
    /// The "= null!" initializers only silence nullable warnings. Each string is still null after
    /// construction until model binding fills it.
    /// </summary>
    [Required]
    public string TaxPayerReferenceNumber { get; set; } = null!;

    [Required]
    public decimal MinimumIncome { get; set; }

    [Required]
    public string TaxPayerUtin { get; set; } = null!;

    [Required]
    public string TaxPayerName { get; set; } = null!;
    public decimal ProposedMinimumIncome { get; set; }
    public int RequestType { get; set; }
}
