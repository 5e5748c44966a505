/*
 * Builds SQL Server connections from windent.ini's settings, with CurrentDb as the initial
 * catalog, so each new connection follows ChangeDatabase. Tables of other databases are reached by
 * bracketed three-part names.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;

namespace FeeImporter.DB
{
    /// <summary>
    /// Microsoft SQL Server, DbType 2. Port, when set, follows the server name.
    /// </summary>
    public class SqlServer : AdoDatabase
    {
        public SqlServer(string powerPracticeDir) : base(powerPracticeDir)
        {
        }

        protected override DbConnection CreateConnection()
        {
            string server = Setting("Server") ?? "localhost";
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = Setting("Port") == null ? server : server + "," + Setting("Port"),
                UserID = Setting("User") ?? "",
                Password = Setting("Password") ?? "",
                InitialCatalog = CurrentDb
            };
            return new SqlConnection(builder.ConnectionString);
        }

        protected override string Qualify(string dbname, string table)
        {
            return "[" + dbname + "].dbo." + table;
        }

        protected override IEnumerable<string> DatabaseNames(string sql)
        {
            // Ignores the passed sql and lists every database on the server, the system ones
            // included. MyDatabases keeps only those whose ppset query succeeds.
            return base.DatabaseNames("SELECT name FROM sys.databases");
        }

        public override string ToString()
        {
            return "SqlServer";
        }
    }
}
