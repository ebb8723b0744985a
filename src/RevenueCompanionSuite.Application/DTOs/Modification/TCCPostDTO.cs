/*
 * Carries only the business type to post for a TCC.
 */
namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    public class TCCPostDTO
    {
        public string BusinessType { get; set; }
    }
}
