namespace RevenueCompanionSuite.Application.Enums
{
    /// <summary>
    /// A normalisation request's StatusId; Sp_Normalization gives each the status text of
    /// AssignedConstants.
    /// </summary>
    public enum CreditNoteStatusConstant
    {
        PendingValidation = 1,
        PendingAuthorisation = 2,
        Authorized = 3,
        Approved = 4,
        Rejected = 5
    }
}
