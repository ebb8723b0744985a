namespace RevenueCompanionSuite.Application.Constants
{
    /// <summary>
    /// Names of the stored procedures the repositories call, and the status texts the
    /// normalisation list compares with the Status column that Sp_Normalization returns.
    /// </summary>
    public static class AssignedConstants
    {
        public const string Sp_Dashboard = "Sp_Dashboard";
        public const string Sp_CreditNote = "Sp_CreditNote";
        public const string Sp_Normalization = "Sp_Normalization";
        public const string Sp_AutoReconcileNormalizedPayment = "Sp_AutoReconcileNormalizedPayment";
        public const string Sp_PaymentModification = "Sp_PaymentModification";
        public const string Sp_TCCModification = "Sp_TCCModification";
        public const string Sp_PayerModification = "Sp_PayerModification";
        public const string Sp_PaymentSplitting = "Sp_PaymentSplitting";

        public const string CreditNote = "CreditNote";

        public const string PendingValidation = "Pending Validation";
        public const string PendingAuthorization = "Pending Authorization";
        public const string Authorized = "Authorized";
        public const string Approved = "Approved";
        public const string Rejected = "Rejected";
    }
}
