/*
 * Dashboard counts of users by role and of credit note requests, both overall and split into
 * approved, declined and pending; every count defaults to 0.
 */
namespace RevenueCompanionSuite.Application.DTOs.CreditNote
{
    public class DashboardStatistic
    {
        public int NoOfUsers { get; set; }

        public int NoOfInititors { get; set; }

        public int NoOfValidators { get; set; }

        public int NoOfAuthorizer { get; set; }

        public int NoOfCreditNoteRequest { get; set; }

        public int TotalApprovedCreditNoteRequest { get; set; }

        public int TotalDeclinedCreditNoteRequest { get; set; }

        public int TotalPendingCreditNoteRequest { get; set; }
    }
}
