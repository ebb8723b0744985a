using System.Data;

namespace RevenueCompanionSuite.Application.DapperServices
{
    /// <summary>
    /// Runs SQL and stored procedures through Dapper, on the DefaultConnection database unless a
    /// connection string name is given.
    /// </summary>
    public interface IDapper
    {
        T Get<T>(string sp, object param, CommandType commandType);
        List<T> GetAll<T>(string sp, object param, CommandType commandType);
        int Execute(string sp, object param, CommandType commandType, string connectionName);
    }
}
