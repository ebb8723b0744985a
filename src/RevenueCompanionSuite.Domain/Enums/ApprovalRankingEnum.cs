namespace RevenueCompanionSuite.Domain.Enums
{
    /// <summary>
    /// The approval rankings, named as the roles that hold them; the number is the ranking id.
    /// </summary>
    public enum ApprovalRankingEnum
    {
        Initiator = 1,
        Validator = 2,
        RevenueAccountant = 3,
        ICMAAuditor = 4
    }
}
