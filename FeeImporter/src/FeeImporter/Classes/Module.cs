/*
 * Finds which database engine a practice install uses and queries it. station.ini gives the
 * DBDirectory, whose windent.ini gives the DbType, and GetDbType stores the matching connector in
 * the shared static Idb. Every query method here goes through Idb, so GetDbType, run directly or
 * through GetPowerPracticeVersionInfo, must have succeeded first. GetDbVersion also sets the
 * shared FEECOLUMNCOUNT from the database's sys_version. LoadClinicsDatabases uses that to probe
 * each clinic database in turn, switching Idb's active database away and then back to
 * SelectedDatabase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using FeeImporter.DB;
using Pelnomex.Utils.FileClasses;
using Pelnomex.Utils.LogClasses;

namespace FeeImporter.Classes
{
    #region Module
    public class Module
    {
        static Log _mylog;
        /// <summary>
        /// Shared connector for every query in this class; it is null until GetDbType first
        /// succeeds and is replaced on each later successful call.
        /// </summary>
        public static IDatabase Idb;
        public static string SelectedDatabase { get; set; }

        /// <summary>
        /// Starts at 50 from the static constructor; GetDbVersion lowers it to 20 for databases
        /// older than version 4.1 and can raise it again.
        /// </summary>
        public static int FEECOLUMNCOUNT { get; set; }

        static Module()
        {
            FEECOLUMNCOUNT = 50;
        }

        /// <summary>
        /// Follows station.ini to windent.ini and maps its DbType value to an engine, building the
        /// matching connector into Idb. A missing station.ini or windent.ini throws; an
        /// unrecognised value returns DbType.DbNull and leaves Idb as it was.
        /// </summary>
        public static DbType GetDbType(string powerPracticeDir)
        {
            DbType dbType = DbType.DbNull;
            IniStructure Station = IniStructure.ReadIni(Path.Combine(powerPracticeDir, "station.ini"));

            if (Station != null)
            {
                var windentIni = Path.Combine(Station.GetValue("STATIONINFO", "DBDirectory"), "windent.ini");
                IniStructure Ini = IniStructure.ReadIni(windentIni);
                if (Ini != null)
                {
                    string dbTypeValue = Ini.GetValue("DATABASE MANAGER", "DbType");

                    switch (dbTypeValue)
                    {
                        case "1":
                            dbType = DbType.MySql;
                            break;
                        case "2":
                            dbType = DbType.SqlServer;
                            break;
                        case "3":
                            dbType = DbType.Oracle;
                            break;
                        // A null DbType value, not an empty string, is what selects Paradox.
                        case null:
                            dbType = DbType.Paradox;
                            break;
                    }
                    // A failing connector constructor is logged with the likely cause, then
                    // rethrown unchanged; Idb keeps its previous instance.
                    try
                    {
                        if (dbType == DbType.Paradox)
                        {
                            Idb = new paradox(powerPracticeDir);
                        }
                        if (dbType == DbType.MySql)
                        {
                            Idb = new mySql(powerPracticeDir);
                        }
                        if (dbType == DbType.SqlServer)
                        {
                            Idb = new SqlServer(powerPracticeDir);
                        }
                        if (dbType == DbType.Oracle)
                        {
                            Idb = new Oracle(powerPracticeDir);
                        }
                    }
                    catch (Exception ex)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append(string.Format("DbType error :{0} Could not set the DB Type\r\n", ex.Message));
                        sb.Append(string.Format("Cuase :{0} \r\n", "Most likely cause of this is that the database service is not running or the database/service cannot be found"));
                        Log.LogThis(sb.ToString(), eloglevel.error);
                        throw;
                    }

                }
                else
                {
                    throw new Exception("Error retrieving Database Connection settings. Cannot find " + windentIni);
                }

            }
            else
            {
                throw new Exception("Error retrieving Database Connection settings. Cannot find " + Path.Combine(powerPracticeDir, "station.ini"));
            }
            return dbType;
        }

        /// <summary>
        /// Maps FrontEnd.exe's file version to a product name: 4.2 gives Practice X, 4.0 or 4.1
        /// gives Power Practice Pro, 3.9 gives Power Practice. Only the minor part is compared
        /// against the major, so 5.1 also gives Power Practice Pro.
        /// </summary>
        private static string GetProgramversion(FileVersionInfo fi)
        {
            if (fi.FileMajorPart >= 4 && fi.FileMinorPart >= 2)
            {
                return "Practice X";
            }
            if (fi.FileMajorPart >= 4 && fi.FileMinorPart == 0)
            {
                return "Power Practice Pro";
            }
            if (fi.FileMajorPart >= 4 && fi.FileMinorPart == 1)
            {
                return "Power Practice Pro";
            }
            return "Power Practice";
        }
        /// <summary>
        /// Retrieve infomration used to populate install and database information grid
        /// </summary>
        /// <param name="ppdir">Root Power Practice directory</param>
        /// <returns></returns>
        public static VersionInfo VersionInf { get; set; }
        /// <summary>
        /// Each call replaces VersionInf with a fresh object. Without FrontEnd.exe it returns at
        /// once with an empty InstallDir and IsPowerPtx false. Any exception outside the two inner
        /// try blocks sets IsPowerPtx false and returns the partly filled object.
        /// </summary>
        public static VersionInfo GetPowerPracticeVersionInfo(string ppdir)
        {
            VersionInf = new VersionInfo();
            try
            {
                VersionInf.InstallDir = ppdir;
                VersionInf.FrontendPath = Path.Combine(ppdir, "FrontEnd.exe");

                if (!File.Exists(VersionInf.FrontendPath))
                {
                    //no power practice frontend found so this is not a valid power practice install
                    VersionInf.InstallDir = "";
                    VersionInf.IsPowerPtx = false;
                    return VersionInf;
                }

                FileVersionInfo fi = FileVersionInfo.GetVersionInfo(Path.Combine(ppdir, "FrontEnd.exe"));

                VersionInf.FrontendVersion = fi.FileVersion;
                VersionInf.ProgramVersion = GetProgramversion(fi);
                
                // This is VersionInfo's own copy; Module.FEECOLUMNCOUNT is set separately by the
                // GetDbVersion call below.
                VersionInf.FEECOLUMNCOUNT = 50;
                VersionInf.IsPowerPtx = true;

                IniStructure station = Pelnomex.Utils.FileClasses.IniStructure.ReadIni(Path.Combine(ppdir, "station.ini"));

                if (station != null)
                {
                    // ServerPath holds the full path of windent.ini, not a directory.
                    VersionInf.ServerPath = Path.Combine(station.GetValue("STATIONINFO", "DBDirectory"), "windent.ini");

                    IniStructure Ini = Pelnomex.Utils.FileClasses.IniStructure.ReadIni(VersionInf.ServerPath);

                    if (Ini != null)
                    {

                        var dbTypeValue = Ini.GetValue("DATABASE MANAGER", "DbType");

                        VersionInf.DatabaseName = Ini.GetValue("DATABASE MANAGER", "DbPrefix");

                        // With no DbPrefix the install folder's name is used, so a ppdir ending in
                        // \Clinic gives database name Clinic.
                        if (VersionInf.DatabaseName == null)
                        { VersionInf.DatabaseName = Path.GetFileName(ppdir); }

                        // Same codes as GetDbType, kept here as display text; an unknown code
                        // leaves DatabaseType unset.
                        switch (dbTypeValue)
                        {
                            case "1":
                                VersionInf.DatabaseType = "MySql";
                                break;
                            case "2":
                                VersionInf.DatabaseType = "SqlServer";
                                break;
                            case "3":
                                VersionInf.DatabaseType = "Oracle";
                                break;
                            case null:
                                VersionInf.DatabaseType = "Paradox";
                                break;
                        }
                        /// <summary>
                        /// Slight change of point of entry, initialize connector type is located in GetDbType, now called here
                        /// </summary>
                        

                        try
                        { 
                            // GetDbType builds Idb before GetDbVersion can query it; either
                            // failing reports the version as N/A.
                            GetDbType(ppdir);
                            VersionInf.DatabaseVersion = GetDbVersion();
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                            VersionInf.DatabaseVersion = "N/A";
                        }

                        try
                        {
                            // GetDbType is called again so the clinic lookup still gets a
                            // connector if the first attempt threw. An empty name becomes Unknown
                            // Clinic, as does any exception.
                            GetDbType(ppdir);
                            VersionInf.ClinicName = Idb.GetClinicName(VersionInf.DatabaseName);
                            if (VersionInf.ClinicName == "")
                            { VersionInf.ClinicName = "Unknown Clinic"; }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                            VersionInf.ClinicName = "Unknown Clinic";
                        }
                    }
                }

            }
            catch
            {

                VersionInf.IsPowerPtx = false;
            }

            return VersionInf;
        }

        /*--------------------------------------------------------------------------------
			  Name : ChangeDatabase
			  Desc : Select Active database			
		   Params : 
				  :	dbname - Name of practice database 
       --------------------------------------------------------------------------------*/
        //Select Db, db active
        public static void ChangeDatabase(string dbname)
        {
            // Switches the database Idb queries; LoadClinicsDatabases depends on this to visit
            // each clinic database.
            Module.Idb.ChangeDatabase(dbname);
        }

        /*--------------------------------------------------------------------------------
		      Name : GetProvinceAbr
		      Desc : Get Province abbreviation from the full Province name
		   Params : 
                  :	longname - Full Province name
         --------------------------------------------------------------------------------*/
        public static string GetProvinceAbr(string longname)
        {
            string sql;
            try
            {
                // Apostrophes are doubled so a name such as "Prince Edward's" stays inside the SQL
                // literal. On any exception the error is logged and the input name is returned
                // unchanged.
                sql = string.Format("SELECT Prov_Code FROM provcd WHERE Prov_Name = '{0}'", (longname ?? "").Replace("'", "''"));
                return Idb.GetValue(sql).ToString();
            }
            catch (Exception ex)
            {
                Log.LogThis("GetProvLongName error:  " + ex.Message, eloglevel.error);
                return longname;
            }
        }
        /*--------------------------------------------------------------------------------
				 Name : GetProvLongName
				 Desc : Get Full Province name, company will be made mandatory so there will 
					  : be an entry
			  Params : 
					 :	abr - Short Province abbreviation
            --------------------------------------------------------------------------------*/
        public static string GetProvinceLongName(string abr)
        {
            string sql;
            try
            {
                // Reverse of GetProvinceAbr: apostrophes are escaped the same way, and on any
                // exception the abbreviation itself is returned.
                sql = string.Format("SELECT Prov_Name FROM provcd WHERE Prov_Code = '{0}'", (abr ?? "").Replace("'", "''"));
                return Idb.GetValue(sql).ToString();
            }
            catch (Exception ex)
            {
                Log.LogThis("GetProvLongName error:  " + ex.Message, eloglevel.error);
                return abr;
            }
        }
        /*--------------------------------------------------------------------------------
              Name : LoadClinicsDatabases
              Desc : Fills combo box with available clinic databases 
           Params : 
                  :	cbo   - combo box ref
        --------------------------------------------------------------------------------*/
        public static void LoadClinicsDatabases(ref ComboBox cbo)
        {
            // Each item records the GetDbVersion result of its own database; the active database
            // (SelectedDatabase) and FEECOLUMNCOUNT are put back after each one.
            var _itemChosen = false;


            cbo.Items.Clear();
            // The result is read by index as key/value pairs, with the database name as key and
            // the clinic name as value.
            var clinDB = Module.Idb.MyDatabases("SHOW DATABASES");

            for (int i = 0; i < clinDB.Count; i++)
            {
                // GetDbVersion rewrites FEECOLUMNCOUNT for each probed database, so the value is
                // saved and restored. If the active database gives 50, a 3.x database would set
                // 20, and 50 is put back.
                var feeColumnCount = FEECOLUMNCOUNT;
                Module.ChangeDatabase(clinDB.GetKey(i).ToString());
                var clinClass = new ClinicDbClass
                                    {
                                        DbName = clinDB.GetKey(i).ToString(),
                                        ClinicName = clinDB.GetByIndex(i).ToString(),
                                        DbVersion = Module.GetDbVersion(),
                                        DbType = Module.Idb.ToString()
                                    };
                // The previous active database is restored before the next entry, so later queries
                // hit SelectedDatabase.
                Module.ChangeDatabase(SelectedDatabase);
                FEECOLUMNCOUNT = feeColumnCount;

                cbo.Items.Add(clinClass);
                // The item whose name equals SelectedDatabase becomes the selection.
                if (clinClass.DbName == SelectedDatabase)
                {
                    cbo.SelectedIndex = i;
                    _itemChosen = true;
                }
            }
            if (!_itemChosen)
            {
                // With no match the last item is selected; with an empty list this sets -1,
                // leaving nothing selected.
                cbo.SelectedIndex = cbo.Items.Count - 1;
            }
            // Lets the form process pending messages so the refilled combo box repaints.
            Application.DoEvents();
        }
        /// <summary>
        /// populate array with available fee shedule within selected database.
        /// </summary>
        /// <param name="db">Batabase Name</param>
        public static void GetFeeSchedules(string db)
        {
            // Reads from whichever database Idb currently has active and replaces
            // FeeSchClass.FeeSchList with the result.
            FeeSchClass.FeeSchList = Module.Idb.GetFeeSchedules();
        }
        /// <summary>
        /// Get selected fe schedule description
        /// </summary>
        /// <param name="code">Fee Schedule Code</param>
        /// <returns>Description of Fee Schedule</returns>
        public static string GetFeeSchDescription(string code)
        {
            try
            {
                // Any failure in the lookup yields the text N/A instead of an exception.
                return Module.Idb.GetFeeDesc(code);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return "N/A";
            }

        }


        /*--------------------------------------------------------------------------------
               Name : FeeSchExists
               Desc : Check if fee schedule exists.
            Params : 
                   :	schedule - Fee Schedule Code
         --------------------------------------------------------------------------------*/
        public static bool FeeSchExists(string schedule)
        {
            try
            {
                // The code is escaped as in the province lookups. A false result can mean either
                // no matching row or a logged query failure.
                var sql = "SELECT * FROM FEESCH WHERE FSCH_CODE = '" + (schedule ?? "").Replace("'", "''") + "'";
                return Module.Idb.RecExists(sql);
            }
            catch (Exception ex)
            {
                Log.LogThis("Error checking if fee schedule esists\r\n" + ex.Message, eloglevel.error);
                return false;
            }
        }

        public static void InitLog()
        {
            // Log.UseSensibleDefaults sets the log name, folder and debug level; the folder is
            // created afterwards if it does not exist.
            _mylog = new Log();
            string path = @"c:\Pelnomex Utils";
            eloglevel logLevel = eloglevel.debug;
            Log.UseSensibleDefaults("FeeImportLog", path, logLevel);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
        /// <summary>
        /// Get practice province
        /// </summary>
        /// <returns>Province</returns>
        public static string GetOfficeProvince()
        {
            // Starts empty, so if the settings query fails the long-name lookup runs with an empty
            // code.
            string province = "";
            try
            {
                // The province code is read from field05 of settings row 2 and then turned into a
                // full name by GetProvinceLongName.
                var sql = "SELECT ppst_a51_field05 FROM ppset WHERE ppst_id = 2";
                province = Module.Idb.GetValue(sql).ToString();
            }
            catch (Exception ex)
            {
                Log.LogThis("Error retrieving Province from office settings\r\n" + ex.Message, eloglevel.error);
            }
            return Module.GetProvinceLongName(province);
        }

        /// <summary>
        /// Get Database version
        /// </summary>
        /// <returns>Database version</returns>
        public static string GetDbVersion()
        {
            // This query sits outside the try, so a query failure reaches the caller; only a bad
            // version string is handled here.
            string DbVersion = Module.Idb.GetValue("SELECT sys_version FROM sysparm").ToString();
            try
            {

                // Version parses each part as a number, so "4.02" becomes Major 4, Minor 2, gives
                // 50 columns and returns "4.2".
                var version = new Version(DbVersion);
                if (version.Major >= 4 && version.Minor >= 2)
                {
                    FEECOLUMNCOUNT = 50;
                }
                else if (version.Major >= 4 && version.Minor == 1)
                {
                    FEECOLUMNCOUNT = 50;
                }
                else if (version.Major >= 4 && version.Minor == 0)
                {
                    // Only the minor part is checked against 0, so 5.0 also lands here and gives
                    // 20 columns.
                    FEECOLUMNCOUNT = 20;
                }
                else
                {
                    FEECOLUMNCOUNT = 20;
                }


                return version.ToString();

            }
            catch (Exception ex)
            {

                Log.LogThis("Error retrieving database version", eloglevel.error);
                Log.LogThis("Defaulting column count to 50", eloglevel.error);
                // When the text cannot be parsed as a version, the column count falls back to 50
                // and the raw text is returned unchanged.
                FEECOLUMNCOUNT = 50;
                return DbVersion;
            }
        }

    }
    #endregion
}
