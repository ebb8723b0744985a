/*
 * Reply to the external approval call: a success flag, a status code and message, and the response
 * object kept as a string.
 */
namespace RevenueCompanionSuite.Application.DTOs.HighNetWorth;

public class HighNetWorthExternalApprovalResponse
{
    public string ReferenceNumber { get; set; }
    public bool Status { get; set; }
    public string ResponseObject { get; set; }
    public string StatusCode { get; set; }
    public string StatusMessage { get; set; }
}
