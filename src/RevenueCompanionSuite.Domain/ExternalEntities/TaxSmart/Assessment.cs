/*
 * An assessment keyed by AssessmentId, with flags for validity and deletion.
 */
namespace RevenueCompanionSuite.Domain.ExternalEntities.TaxSmart
{
    public class Assessment
    {
        public int AssessmentId { get; set; }
        public bool IsValid { get; set; }
        public bool IsDeleted { get; set; }
    }
}
