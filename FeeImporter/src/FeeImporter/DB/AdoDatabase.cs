using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using Pelnomex.Utils.FileClasses;

namespace FeeImporter.DB
{
    /// <summary>
    /// What every connector shares: the connection settings of the install (windent.ini's
    /// [DATABASE MANAGER] Server, Port, User, Password, DbPrefix, found through station.ini's
    /// DBDirectory) and the queries, over ADO.NET. A connector only opens its engine's
    /// connection to the current database. The constructor connects once, so an unreachable
    /// database throws there.
    /// </summary>
    public abstract class AdoDatabase : IDatabase
    {
        protected string DbDirectory;
        protected IniStructure Settings;
        protected string CurrentDb;

        protected AdoDatabase(string powerPracticeDir)
        {
            IniStructure station = IniStructure.ReadIni(Path.Combine(powerPracticeDir, "station.ini"));
            if (station == null)
            {
                throw new Exception("Cannot find " + Path.Combine(powerPracticeDir, "station.ini"));
            }
            DbDirectory = station.GetValue("STATIONINFO", "DBDirectory");
            Settings = IniStructure.ReadIni(Path.Combine(DbDirectory, "windent.ini"));
            if (Settings == null)
            {
                throw new Exception("Cannot find " + Path.Combine(DbDirectory, "windent.ini"));
            }
            CurrentDb = Setting("DbPrefix") ?? Path.GetFileName(powerPracticeDir);
            using (Open())
            {
            }
        }

        protected string Setting(string key)
        {
            return Settings.GetValue("DATABASE MANAGER", key);
        }

        /// <summary>A new, closed connection to CurrentDb.</summary>
        protected abstract DbConnection CreateConnection();

        protected virtual DbConnection Open()
        {
            DbConnection connection = CreateConnection();
            connection.Open();
            return connection;
        }

        /// <summary>The parameter marker the engine's SQL uses for a named value.</summary>
        protected virtual string Param(string name)
        {
            return "@" + name;
        }

        /// <summary>A table of another database of the same server.</summary>
        protected virtual string Qualify(string dbname, string table)
        {
            return dbname + "." + table;
        }

        /// <summary>The names of the server's databases; sql is MySQL's SHOW DATABASES.</summary>
        protected virtual IEnumerable<string> DatabaseNames(string sql)
        {
            var names = new List<string>();
            using (DbConnection connection = Open())
            using (DbCommand command = Command(connection, sql))
            using (DbDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    names.Add(reader.GetString(0));
                }
            }
            return names;
        }

        private static DbCommand Command(DbConnection connection, string sql, params string[] nameAndValue)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < nameAndValue.Length; i += 2)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = nameAndValue[i];
                parameter.Value = nameAndValue[i + 1];
                command.Parameters.Add(parameter);
            }
            return command;
        }

        private object Scalar(string sql, params string[] nameAndValue)
        {
            using (DbConnection connection = Open())
            using (DbCommand command = Command(connection, sql, nameAndValue))
            {
                return command.ExecuteScalar();
            }
        }

        public virtual void ChangeDatabase(string dbname)
        {
            CurrentDb = dbname;
        }

        public object GetValue(string sql)
        {
            return Scalar(sql);
        }

        public bool RecExists(string sql)
        {
            using (DbConnection connection = Open())
            using (DbCommand command = Command(connection, sql))
            using (DbDataReader reader = command.ExecuteReader())
            {
                return reader.Read();
            }
        }

        /// <summary>
        /// The databases that hold a clinic (a ppset office row), each with its clinic name.
        /// </summary>
        public SortedList MyDatabases(string sql)
        {
            var clinics = new SortedList();
            foreach (string name in DatabaseNames(sql))
            {
                try
                {
                    clinics.Add(name, GetClinicName(name));
                }
                catch (DbException)
                {
                    // no ppset table: not a clinic database
                }
            }
            return clinics;
        }

        public List<string> GetFeeSchedules()
        {
            var codes = new List<string>();
            using (DbConnection connection = Open())
            using (DbCommand command = Command(connection, "SELECT FSCH_CODE FROM FEESCH ORDER BY FSCH_CODE"))
            using (DbDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    codes.Add(reader.GetValue(0).ToString());
                }
            }
            return codes;
        }

        public string GetFeeDesc(string code)
        {
            return Scalar("SELECT FSCH_DESC FROM FEESCH WHERE FSCH_CODE = " + Param("code"), "code", code).ToString();
        }

        /// <summary>The clinic name in the database's office settings row; "" when it has none.</summary>
        public string GetClinicName(string dbname)
        {
            object name = Scalar("SELECT ppst_a51_field01 FROM " + Qualify(dbname, "ppset") + " WHERE ppst_id = 2");
            return name == null ? "" : name.ToString();
        }
    }
}
