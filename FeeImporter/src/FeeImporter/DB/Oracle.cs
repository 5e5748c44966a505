/*
 * Connects to Oracle with windent.ini's Server as the data source and its User and Password. The
 * connection string names no database, so each opened session has its schema set to CurrentDb.
 * Clinic candidates come from all_users, and parameters take a colon marker.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OracleClient;

namespace FeeImporter.DB
{
    /// <summary>
    /// Oracle, DbType 3. Server is the data source; a clinic database is a schema.
    /// </summary>
    public class Oracle : AdoDatabase
    {
        public Oracle(string powerPracticeDir) : base(powerPracticeDir)
        {
        }

        protected override DbConnection CreateConnection()
        {
            var builder = new OracleConnectionStringBuilder
            {
                DataSource = Setting("Server") ?? "",
                UserID = Setting("User") ?? "",
                Password = Setting("Password") ?? ""
            };
            return new OracleConnection(builder.ConnectionString);
        }

        /// <summary>
        /// Every query in the base class opens its connection here, so a ChangeDatabase call takes
        /// effect from the next query on.
        /// </summary>
        protected override DbConnection Open()
        {
            DbConnection connection = base.Open();
            using (DbCommand command = connection.CreateCommand())
            {
                // CurrentDb goes into the statement text as it is, with no quoting.
                command.CommandText = "ALTER SESSION SET CURRENT_SCHEMA = " + CurrentDb;
                command.ExecuteNonQuery();
            }
            return connection;
        }

        protected override string Param(string name)
        {
            return ":" + name;
        }

        /// <summary>
        /// The base class's dot-qualified names are kept, so schema.ppset reaches another schema's
        /// table.
        /// </summary>
        protected override IEnumerable<string> DatabaseNames(string sql)
        {
            // The caller's sql is ignored and every visible user is listed. MyDatabases then drops
            // the users whose ppset query fails.
            return base.DatabaseNames("SELECT username FROM all_users");
        }

        public override string ToString()
        {
            return "Oracle";
        }
    }
}
