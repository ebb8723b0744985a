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
        /// <summary>
        /// Inserts every item as a row of the table, a column per property; the key column is
        /// left to the database when keyIsIdentity.
        /// </summary>
        Task ExecuteBulkInsert<T>(IEnumerable<T> items, string tableName, string keyColumn, bool keyIsIdentity);
    }
}
