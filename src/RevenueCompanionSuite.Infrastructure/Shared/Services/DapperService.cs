/*
 * Runs Dapper statements on a connection built for each call: Get and GetAll read through
 * DefaultConnection, Execute runs on a named connection, and ExecuteBulkInsert writes rows whose
 * columns come from a type's property names.
 */
using System.Data;
using System.Data.Common;
using Dapper;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Npgsql;
using RevenueCompanionSuite.Application.DapperServices;
using RevenueCompanionSuite.Infrastructure.Persistence;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    /// <summary>
    /// Each call opens its own connection, to PostgreSQL or SQL Server as "DatabaseProvider" says.
    /// </summary>
    public class DapperService : IDapper
    {
        private readonly IConfiguration _configuration;

        public DapperService(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        private DbConnection Connection(string connectionName)
        {
            var connectionString = _configuration.GetConnectionString(connectionName);
            // The connection is returned unopened; Dapper opens a closed connection for the call
            // and closes it again.
            return _configuration.UsesPostgreSql() ? new NpgsqlConnection(connectionString) : new SqlConnection(connectionString);
        }

        public T Get<T>(string sp, object param, CommandType commandType)
        {
            using var connection = Connection("DefaultConnection");
            // The first row mapped to T, or default(T) when no row comes back.
            return connection.QueryFirstOrDefault<T>(sp, param, commandType: commandType);
        }

        public List<T> GetAll<T>(string sp, object param, CommandType commandType)
        {
            using var connection = Connection("DefaultConnection");
            return connection.Query<T>(sp, param, commandType: commandType).ToList();
        }

        public int Execute(string sp, object param, CommandType commandType, string connectionName)
        {
            using var connection = Connection(connectionName);
            // Returns the affected row count as the provider reports it.
            return connection.Execute(sp, param, commandType: commandType);
        }

        public async Task ExecuteBulkInsert<T>(IEnumerable<T> items, string tableName, string keyColumn, bool keyIsIdentity)
        {
            // Every public property name becomes a column, minus the key when the database
            // generates it: for properties Id, Name and Amount with key Id, the columns are Name
            // and Amount.
            var columns = typeof(T).GetProperties().Select(p => p.Name).Where(c => !keyIsIdentity || c != keyColumn).ToList();
            using var connection = Connection("DefaultConnection");
            // Dapper runs the statement once per item, binding each @ parameter from that item's
            // property.
            await connection.ExecuteAsync($"INSERT INTO {tableName} ({string.Join(", ", columns)}) VALUES ({string.Join(", ", columns.Select(c => "@" + c))})", items);
        }
    }
}
