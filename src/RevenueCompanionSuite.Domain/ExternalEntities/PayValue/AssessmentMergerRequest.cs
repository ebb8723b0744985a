/*
 * Carries a single int Id and no other mapped property.
 */
namespace RevenueCompanionSuite.Domain.ExternalEntities.PayValue
{
    public class AssessmentMergerRequest
    {
        public int Id { get; set; }
    }
}
