/*
 * Exercises the fee importer's Module and its wizard window against the installs and databases
 * that Install builds. Tests first point Module at an install through GetDbType or
 * GetPowerPracticeVersionInfo. They then call its lookups for versions, clinic databases, fee
 * schedules and provinces, and check them against the values seeded in fit_a and fit_b. Module's
 * state is static, so the tests set up the state they read, and the one test that changes fit_b's
 * version restores it. One test runs the built program under a virtual X display to see what it
 * shows for a folder without FrontEnd.exe.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FeeImporter.Classes;
using Pelnomex.Utils.LogClasses;
using Xunit;

namespace FeeImporter.Tests
{
    /// <summary>
    /// Module keeps its connection in statics, so these run one after another in one class.
    /// </summary>
    public class ModuleTests
    {
        private static string Good()
        {
            return Install.Make("4.2.1.0", Install.MySql("fit_a"));
        }

        // F1: the window the program opens, through the combo box and its change.
        [Fact]
        public void Start_ShowsTheInstallAndListsSchedulesOfTheChosenDatabase()
        {
            // WizardForm takes the install folder. Showing it and pumping messages lets its load
            // code fill the controls before they are read.
            using (var form = new WizardForm(Good()))
            {
                form.Show();
                Application.DoEvents();
                // The first label holds the install details and the last label holds the selected
                // database's details, as the asserts below read them.
                Label install = form.Controls.OfType<Label>().First();
                ComboBox databases = form.Controls.OfType<ComboBox>().Single();
                ListBox schedules = form.Controls.OfType<ListBox>().Single();
                Assert.Contains("Database Type -MySql", install.Text);
                Assert.Contains("Database Name -fit_a", install.Text);
                Assert.Equal("fit_a - Maple Dental", databases.SelectedItem.ToString());
                Assert.Contains("ODA - Ontario Dental Association", schedules.Items.Cast<string>());

                // Setting SelectedIndex raises the combo's change event at once, and that reloads
                // the list box with fit_b's single schedule.
                databases.SelectedIndex = databases.Items.Cast<ClinicDbClass>().ToList().FindIndex(c => c.DbName == "fit_b");
                Assert.Equal(new[] { "ACDQ - Quebec guide" }, schedules.Items.Cast<string>());
                Assert.Contains("Database Version -4.0", form.Controls.OfType<Label>().Last().Text);
            }
        }

        // F1: a folder without FrontEnd.exe, as its user starts the program.
        [Fact]
        public void Start_OnAFolderThatIsNotAnInstallShowsTheMessage()
        {
            string dir = Install.Make(null, Install.MySql("fit_a"));
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FeeImporter.exe");
            // The script starts the program in the background and waits 6 seconds. It then counts
            // visible windows titled exactly Fee Importer, presses Return and waits for the
            // program to exit, so standard output carries only the count, which is expected to be
            // 1.
            string script = "mono \"" + exe + "\" \"$1\" & p=$!; sleep 6; " +
                "xdotool search --onlyvisible --name \"^Fee Importer$\" | wc -l; xdotool key Return; wait $p";
            // The folder is passed as $1 to sh -c, with fee as $0, so its path is never parsed as
            // script text.
            var psi = new ProcessStartInfo("xvfb-run", "-a sh -c '" + script + "' fee \"" + dir + "\"")
            {
                UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = dir
            };
            // MONO_IOMAP=all makes Mono resolve paths written Windows-style, with backslashes or a
            // different letter case.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(60000));
                Assert.Equal("1", output.Trim());
            }
            // Called directly in this process, Module also reports the folder as not an install
            // and leaves InstallDir empty.
            Assert.False(Module.GetPowerPracticeVersionInfo(dir).IsPowerPtx);
            Assert.Equal("", Module.VersionInf.InstallDir);
        }

        // F2
        [Fact]
        public void VersionInfo_ReadsTheInstallAndItsDatabase()
        {
            VersionInfo info = Module.GetPowerPracticeVersionInfo(Good());
            Assert.True(info.IsPowerPtx);
            Assert.Equal("Practice X", info.ProgramVersion);
            Assert.Equal("4.2.1.0", info.FrontendVersion);
            Assert.Equal("MySql", info.DatabaseType);
            Assert.Equal("fit_a", info.DatabaseName);
            Assert.Equal("4.1.3", info.DatabaseVersion);
            Assert.Equal("Maple Dental", info.ClinicName);
            // The fee column count follows the database version, and fit_a's 4.1.3 gives 50.
            Assert.Equal(50, Module.FEECOLUMNCOUNT);
        }

        [Theory]
        [InlineData("4.2.0.0", "Practice X")]
        [InlineData("4.0.0.0", "Power Practice Pro")]
        [InlineData("4.1.0.0", "Power Practice Pro")]
        [InlineData("3.9.0.0", "Power Practice")]
        public void VersionInfo_ProgramNameFollowsFrontEndVersion(string version, string program)
        {
            Assert.Equal(program, Module.GetPowerPracticeVersionInfo(Install.Make(version, Install.MySql("fit_a"))).ProgramVersion);
        }

        [Fact]
        public void VersionInfo_UnreachableDatabaseFallsBackAndLogsWhy()
        {
            string log = Path.Combine(Path.GetTempPath(), "feelog-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(log);
            // Points the log at a fresh folder at debug level, so the reason for the failure can
            // be read back from FeeImportLog.log.
            Log.UseSensibleDefaults("FeeImportLog", log, eloglevel.debug);
            // The install itself stays valid, and only the wrong password makes the database
            // connection fail, so the version and clinic fall back to N/A and Unknown Clinic.
            VersionInfo info = Module.GetPowerPracticeVersionInfo(Install.Make("4.2.1.0", Install.MySql("fit_a", "wrong")));
            Assert.True(info.IsPowerPtx);
            Assert.Equal("N/A", info.DatabaseVersion);
            Assert.Equal("Unknown Clinic", info.ClinicName);
            string text = File.ReadAllText(Path.Combine(log, "FeeImportLog.log"));
            Assert.Contains("DbType error :Access denied", text);
            // A literal {0} in the file would mean a format placeholder was written without its
            // value.
            Assert.DoesNotContain("{0}", text);
        }

        // No DbPrefix: the folder's name is the database; an empty clinic name is "Unknown Clinic".
        [Fact]
        public void VersionInfo_WithoutDbPrefixUsesTheFolderName()
        {
            VersionInfo info = Module.GetPowerPracticeVersionInfo(Install.Make("4.2.1.0", Install.MySql(null), "fit_b"));
            Assert.Equal("fit_b", info.DatabaseName);
            Assert.Equal("4.0", info.DatabaseVersion);
            Assert.Equal("Unknown Clinic", info.ClinicName);
        }

        [Theory]
        [InlineData("4.1.3", 50, "4.1.3")]
        [InlineData("4.0", 20, "4.0")]
        [InlineData("four", 50, "four")]
        public void DbVersion_SetsTheFeeColumnCount(string version, int columns, string shown)
        {
            // GetDbType connects Module to the server; the update has to happen before
            // ChangeDatabase switches to fit_b, so that the new version is the one read.
            Module.GetDbType(Good());
            Install.Sql("UPDATE fit_b.sysparm SET sys_version = '" + version + "'");
            Module.ChangeDatabase("fit_b");
            try
            {
                // Traced cases: 4.0 gives 20 columns, while 4.1.3 and the unparseable four both
                // give 50. The version string always comes back exactly as stored.
                Assert.Equal(shown, Module.GetDbVersion());
                Assert.Equal(columns, Module.FEECOLUMNCOUNT);
            }
            finally
            {
                // Restored in finally, because the other tests expect fit_b at 4.0.
                Install.Sql("UPDATE fit_b.sysparm SET sys_version = '4.0'");
            }
        }

        // F3: clinic databases only; the selected one chosen, else the last.
        [Fact]
        public void ClinicDatabases_SelectsTheSelectedDatabaseElseTheLast()
        {
            Module.GetDbType(Good());
            var combo = new ComboBox();
            // SelectedDatabase names the item to select. LoadClinicsDatabases fills the combo,
            // passed by ref, with ClinicDbClass items, leaving out fit_plain, which has no tables,
            // and the server's own mysql database.
            Module.SelectedDatabase = "fit_a";
            Module.LoadClinicsDatabases(ref combo);
            var clinics = combo.Items.Cast<ClinicDbClass>().ToList();
            Assert.Equal("fit_a", ((ClinicDbClass)combo.SelectedItem).DbName);
            Assert.Contains(clinics, c => c.DbName == "fit_b" && c.ClinicName == "" && c.DbType == "MySql" && c.DbVersion == "4.0");
            Assert.Contains(clinics, c => c.DbName == "fit_a" && c.DbVersion == "4.1.3");
            Assert.DoesNotContain(clinics, c => c.DbName == "fit_plain" || c.DbName == "mysql");
            // Each item's version is read from its own database; the active one and its column count stay.
            Assert.Equal(50, Module.FEECOLUMNCOUNT);
            Assert.Equal("4.1.3", Module.GetDbVersion());

            // A name that matches no database leaves the last item selected.
            Module.SelectedDatabase = "gone";
            Module.LoadClinicsDatabases(ref combo);
            Assert.Equal(combo.Items.Count - 1, combo.SelectedIndex);
        }

        // F4
        [Fact]
        public void FeeSchedules_ListDescribeAndExist()
        {
            Module.GetDbType(Good());
            // Loads fit_a's codes into the static FeeSchClass.FeeSchList. The quote in O'X must
            // survive both lookups, and an unknown code gives N/A or false.
            Module.GetFeeSchedules("fit_a");
            Assert.Equal(new[] { "O'X", "ODA" }, FeeSchClass.FeeSchList);
            Assert.Equal("Office extra", Module.GetFeeSchDescription("O'X"));
            Assert.Equal("N/A", Module.GetFeeSchDescription("NONE"));
            Assert.True(Module.FeeSchExists("O'X"));
            Assert.False(Module.FeeSchExists("NONE"));
        }

        // F5
        [Fact]
        public void Provinces_LookUpBothWaysAndGiveTheInputBackWhenNotFound()
        {
            Module.GetDbType(Good());
            // Uses ppset's ON for the office. Lookups that find nothing return their input
            // unchanged, as ZZ and Atlantis show.
            Assert.Equal("Ontario", Module.GetOfficeProvince());
            Assert.Equal("QC", Module.GetProvinceAbr("Quebec"));
            Assert.Equal("Quebec", Module.GetProvinceLongName("QC"));
            Assert.Equal("ZZ", Module.GetProvinceLongName("ZZ"));
            Assert.Equal("Atlantis", Module.GetProvinceAbr("Atlantis"));
        }

        // F6
        [Fact]
        public void Log_WritesLinesAtOrAboveTheLevel()
        {
            // InitLog's default log accepts debug lines. The file is deleted first, so the line
            // read back can only come from this call.
            Module.InitLog();
            string file = Path.Combine("c:", "Pelnomex Utils", "FeeImportLog.log");
            if (File.Exists(file))
                File.Delete(file);
            Log.LogThis("debug line", eloglevel.debug);
            Assert.Contains("debug line", File.ReadAllText(file));

            string dir = Path.Combine(Path.GetTempPath(), "feelog-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Re-pointing Log at an error-level file: a debug line is dropped before the file is
            // even created, and an error line is written with an error: prefix.
            Log.UseSensibleDefaults("Errors", dir, eloglevel.error);
            Log.LogThis("not written", eloglevel.debug);
            Assert.False(File.Exists(Path.Combine(dir, "Errors.log")));
            Log.LogThis("written", eloglevel.error);
            Assert.Contains("error: written", File.ReadAllText(Path.Combine(dir, "Errors.log")));
        }
    }
}
