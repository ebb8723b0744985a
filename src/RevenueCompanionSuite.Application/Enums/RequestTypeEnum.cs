namespace RevenueCompanionSuite.Application.Enums
{
    /// <summary>
    /// What a found payment allows: a new denormalisation, or an edit of the request it already has.
    /// </summary>
    public enum RequestTypeEnum
    {
        Denormalize,
        Edit
    }
}
