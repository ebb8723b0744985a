/*
 * Update input that gives a high-net-worth request id and its proposed minimum income.
 */
namespace RevenueCompanionSuite.Application.DTOs.HighNetWorth
{
    public class UpdateHighNetWorthRequest
    {
        public int HighNetworthRequestId { get; set; }

        public decimal ProposedMinimumIncome { get; set; }
    }
}
