namespace RevenueCompanionSuite.Domain.Constants
{
    /// <summary>
    /// The ActionType a list procedure receives: 1 the list a user sees, 2 one of its requests
    /// again for a user who has not acted on it, 3 a request's approval history.
    /// </summary>
    public enum StoreProcedureAction
    {
        GET = 1,
        ACTIONED_GET = 2,
        GET_HISTORY = 3
    }
}
