/*
 * Pairs a module's numeric id with its string code.
 */
namespace RevenueCompanionSuite.Application.DTOs
{
    public class ModuleDTO
    {
        public int ModuleId { get; set; }
        public string Code { get; set; }
    }
}
