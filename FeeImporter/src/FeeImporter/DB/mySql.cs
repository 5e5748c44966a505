/*
 * Opens MySQL connections through MySqlConnector from windent.ini's settings, with CurrentDb as
 * the database. The base class's @ parameters, dot-qualified names and the caller's database query
 * are used unchanged.
 */
using System.Data.Common;
using MySqlConnector;

namespace FeeImporter.DB
{
    /// <summary>
    /// MySQL (and MariaDB), DbType 1.
    /// </summary>
    public class mySql : AdoDatabase
    {
        public mySql(string powerPracticeDir) : base(powerPracticeDir)
        {
        }

        protected override DbConnection CreateConnection()
        {
            var builder = new MySqlConnectionStringBuilder
            {
                Server = Setting("Server") ?? "localhost",
                UserID = Setting("User") ?? "",
                Password = Setting("Password") ?? "",
                Database = CurrentDb
            };
            if (Setting("Port") != null)
            {
                // uint.Parse throws on a non-numeric or negative Port, so every connection fails,
                // starting with the constructor's test one.
                builder.Port = uint.Parse(Setting("Port"));
            }
            return new MySqlConnection(builder.ConnectionString);
        }

        public override string ToString()
        {
            return "MySql";
        }
    }
}
