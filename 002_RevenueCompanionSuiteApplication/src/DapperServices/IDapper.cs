namespace RevenueCompanionSuite.Application.DapperServices
{
    /// <summary>
    /// Runs SQL and stored procedures through Dapper.
    /// </summary>
    public interface IDapper
    {
    }
}
