/*
 * Holds only an int Id; no other column is mapped here.
 */
namespace RevenueCompanionSuite.Domain.ExternalEntities.PayValue
{
    public class AssessmentMergerBillDetails
    {
        public int Id { get; set; }
    }
}
