/*
 * Pairs a TCC number with a business name for an external post.
 */
namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    public class ExternalTCCPost
    {
        public string TccNo { get; set; } = null!;
        public string BusinessName { get; set; } = null!;
    }
}
