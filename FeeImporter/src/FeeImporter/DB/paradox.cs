using System.Collections.Generic;
using System.Data.Common;
using System.Data.Odbc;

namespace FeeImporter.DB
{
    /// <summary>
    /// Paradox tables in the DBDirectory folder, through the Paradox ODBC driver (no DbType).
    /// The folder is the one database.
    /// </summary>
    public class paradox : AdoDatabase
    {
        public paradox(string powerPracticeDir) : base(powerPracticeDir)
        {
        }

        protected override DbConnection CreateConnection()
        {
            return new OdbcConnection("Driver={Microsoft Paradox Driver (*.db )};DriverID=538;DefaultDir=" + DbDirectory + ";");
        }

        protected override string Param(string name)
        {
            return "?";
        }

        protected override string Qualify(string dbname, string table)
        {
            return table;
        }

        protected override IEnumerable<string> DatabaseNames(string sql)
        {
            return new[] { CurrentDb };
        }

        public override string ToString()
        {
            return "Paradox";
        }
    }
}
