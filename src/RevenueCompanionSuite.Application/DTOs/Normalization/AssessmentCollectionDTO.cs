using RevenueCompanionSuite.Application.DTOs.CreditNote;

namespace RevenueCompanionSuite.Application.DTOs.Normalization
{
    /// <summary>
    /// An assessment and the payment found for it: the reconciliation's Collection or, failing
    /// that, ICMA's CollectionReport.
    /// </summary>
    public class AssessmentCollectionDTO
    {
        public SearchFromAssessmentDTO Assessment { get; set; }
        public object Collection { get; set; }
    }
}
