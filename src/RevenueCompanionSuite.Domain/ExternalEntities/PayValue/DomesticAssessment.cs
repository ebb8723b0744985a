/*
 * An assessment's number and year, keyed by the DomesticAssessmentId that Receipt also carries.
 */
namespace RevenueCompanionSuite.Domain.ExternalEntities.PayValue
{
    public class DomesticAssessment
    {
        public int DomesticAssessmentId { get; set; }
        public string AssessmentNo { get; set; }
        public int AssessmentYear { get; set; }
    }
}
