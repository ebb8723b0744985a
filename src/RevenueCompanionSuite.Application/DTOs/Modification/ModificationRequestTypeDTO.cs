/*
 * Lookup row for a modification request type. It carries its own code plus a TypeCode that shares
 * its name with ModificationTypeDTO.TypeCode.
 */
namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    public class ModificationRequestTypeDTO
    {
#nullable disable
        public int RequestTypeId { get; set; }
        public string Description { get; set; }
        public string RequestTypeCode { get; set; }
        public string TypeCode { get; set; }
    }
}
