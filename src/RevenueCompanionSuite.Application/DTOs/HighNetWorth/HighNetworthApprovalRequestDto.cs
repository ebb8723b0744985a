/*
 * A decision to approve or reject one high-net-worth record, identified by HightNetworthId, with
 * an optional remark.
 */
using System.ComponentModel.DataAnnotations;

namespace RevenueCompanionSuite.Application.DTOs.HighNetWorth;

public class HighNetworthApprovalRequestDto
{
    public string? Remark { get; set; }

    [Required]
    public bool IsApproved { get; set; }

    [Required]
    public int HightNetworthId { get; set; }
}
