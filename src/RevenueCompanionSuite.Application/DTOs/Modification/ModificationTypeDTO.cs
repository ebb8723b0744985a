/*
 * Lookup row for a modification type: a numeric id, a description and a code.
 */
namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    public class ModificationTypeDTO
    {
#nullable disable
        public int TypeId { get; set; }
        public string Description { get; set; }
        public string TypeCode { get; set; }
    }
}
