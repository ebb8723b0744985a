namespace RevenueCompanionSuite.Application.Enums
{
    /// <summary>
    /// What an approval decides on: an agency request or a revenue request.
    /// </summary>
    public enum ApprovalType
    {
        Agency,
        Revenue
    }
}
