/*
 * Wraps a list of external high-net-worth records in a single Data member, which is null until
 * assigned.
 */
namespace RevenueCompanionSuite.Application.DTOs.HighNetWorth;

public class HighNetwWorthList
{
    public List<HighNetworthExternalResponse> Data { get; set; }
}
