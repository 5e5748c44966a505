/*
 * Builds the fixtures that the fee importer tests read. The static constructor recreates the
 * clinic databases from the importer's own schema file, which it finds through Root by walking up
 * to the solution folder. Make writes an install folder whose station.ini points at its db
 * subfolder and whose windent.ini holds the database-manager text that MySql produces. Because the
 * databases are built in the static constructor, they are recreated once per test run, before the
 * first of these methods runs.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using Microsoft.CSharp;
using MySqlConnector;

namespace FeeImporter.Tests
{
    /// <summary>
    /// Made-up installs (FrontEnd.exe with a file version, station.ini, windent.ini) over the
    /// MariaDB that the test command starts, and made-up clinic databases fit_a and fit_b.
    /// </summary>
    public static class Install
    {
        public const string Connection = "Server=127.0.0.1;User ID=feeimporter;Password=feeimporter";

        static Install()
        {
            string schema = File.ReadAllText(Path.Combine(Root(), "FeeImporter", "src", "FeeImporter", "Schema", "mysql.sql"));
            // fit_a stores the code O'X, written with a doubled quote, so every lookup of that
            // code has to carry a quote. fit_b has an empty clinic name, and fit_plain is left
            // with no tables at all.
            Sql("DROP DATABASE IF EXISTS fit_a; CREATE DATABASE fit_a; USE fit_a;" + schema +
                "INSERT INTO sysparm VALUES ('4.1.3'); INSERT INTO provcd VALUES ('ON','Ontario'),('QC','Quebec');" +
                "INSERT INTO FEESCH VALUES ('ODA','Ontario Dental Association'),('O''X','Office extra');" +
                "INSERT INTO ppset VALUES (2,'Maple Dental','ON');" +
                "DROP DATABASE IF EXISTS fit_b; CREATE DATABASE fit_b; USE fit_b;" + schema +
                "INSERT INTO sysparm VALUES ('4.0'); INSERT INTO FEESCH VALUES ('ACDQ','Quebec guide');" +
                "INSERT INTO ppset VALUES (2,'','QC');" +
                "DROP DATABASE IF EXISTS fit_plain; CREATE DATABASE fit_plain;");
        }

        public static void Sql(string sql)
        {
            // AllowUserVariables makes the connector pass @ names in the text on to the server
            // instead of treating them as parameters. The whole batch, schema included, runs as
            // one command.
            using (var connection = new MySqlConnection(Connection + ";AllowUserVariables=true"))
            {
                connection.Open();
                using (var command = new MySqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        /// <summary>An install folder; frontEndVersion null leaves FrontEnd.exe out.</summary>
        public static string Make(string frontEndVersion, string windent, string folderName = null)
        {
            // Each call gets its own GUID-named temp folder, so installs never share files.
            // folderName sets the last segment, which becomes the database name when windent.ini
            // has no DbPrefix.
            string dir = Path.Combine(Path.GetTempPath(), "ppw-" + Guid.NewGuid().ToString("N"), folderName ?? "PPW");
            Directory.CreateDirectory(Path.Combine(dir, "db"));
            File.WriteAllText(Path.Combine(dir, "station.ini"), "[STATIONINFO]\nDBDirectory=" + Path.Combine(dir, "db") + "\n");
            File.WriteAllText(Path.Combine(dir, "db", "windent.ini"), "[DATABASE MANAGER]\n" + windent);
            if (frontEndVersion != null)
            {
                // The executable is compiled on the fly with only an AssemblyFileVersion
                // attribute, so its file version is exactly frontEndVersion, e.g. 4.2.1.0.
                var options = new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(dir, "FrontEnd.exe") };
                CompilerResults result = new CSharpCodeProvider().CompileAssemblyFromSource(options,
                    "[assembly: System.Reflection.AssemblyFileVersion(\"" + frontEndVersion + "\")] class P { static void Main() {} }");
                if (result.Errors.HasErrors)
                    throw new Exception(result.Errors[0].ToString());
            }
            return dir;
        }

        /// <summary>
        /// Produces the text that follows the [DATABASE MANAGER] header. A null dbPrefix drops the
        /// DbPrefix line, and any other password makes the login fail.
        /// </summary>
        public static string MySql(string dbPrefix, string password = "feeimporter")
        {
            return "DbType=1\n" + (dbPrefix == null ? "" : "DbPrefix=" + dbPrefix + "\n") +
                "Server=127.0.0.1\nPort=3306\nUser=feeimporter\nPassword=" + password + "\n";
        }

        public static string Root()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs one folder per pass until a folder holding PracticeOffice.slnx is found.
            while (!File.Exists(Path.Combine(dir, "PracticeOffice.slnx")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }
    }
}
