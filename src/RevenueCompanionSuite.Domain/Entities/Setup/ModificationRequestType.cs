using System.ComponentModel.DataAnnotations;

namespace RevenueCompanionSuite.Domain.Entities.Setup
{
    /// <summary>
    /// A kind of modification request, under the modification type its TypeCode names.
    /// </summary>
    public class ModificationRequestType
    {
        [Key]
        public int RequestTypeId { get; set; }
        public string Description { get; set; }
        public string RequestTypeCode { get; set; }
        public string TypeCode { get; set; }
    }
}
