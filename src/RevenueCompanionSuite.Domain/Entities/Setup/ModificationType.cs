using System.ComponentModel.DataAnnotations;

namespace RevenueCompanionSuite.Domain.Entities.Setup
{
    /// <summary>
    /// A top-level kind of modification, keyed by TypeCode.
    /// </summary>
    public class ModificationType
    {
        [Key]
        public int TypeId { get; set; }
        public string Description { get; set; }
        public string TypeCode { get; set; }
    }
}
