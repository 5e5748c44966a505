/*
 * Gives each test a private copy of the test output folder in a new temp folder, runs the program
 * there under a virtual X display, and counts the dialog boxes a shell watcher closes. Static
 * helpers work on the service's data folder, found by climbing from the test binaries to the
 * folder holding the solution file: user files holding passwords, zips waiting to be fetched, and
 * paths where uploads land. A test creates a run, may write input files into Dir, calls Start,
 * then checks Boxes and the files. Start can be called again on the same run, and Boxes then holds
 * only the last call's count.
 */
using System;
using System.Diagnostics;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Talmevel.Tests
{
    /// <summary>
    /// Runs Talmevel.exe as its user does (MONO_IOMAP=all xvfb-run -a mono Talmevel.exe ...) from a
    /// copy of its output folder, against the ITS stand-in that the test command serves. Each error
    /// box is counted and closed with Return.
    /// </summary>
    public class TalmevelRun
    {
        public static readonly string Root = FindRoot();
        /// <summary>
        /// The PORT environment variable picks the port, with 8088 as the default, so it must match
        /// the port the service is served on.
        /// </summary>
        public static readonly string ServiceUrl = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORT") ?? "8088") + "/ITS/ITSWS.asmx";
        public static readonly string Data = Path.Combine(Root, "stubs", "ITS", "App_Data");

        public string Dir { get; private set; }
        public int Boxes { get; private set; }

        public TalmevelRun()
        {
            // The "N" format gives 32 hex digits without hyphens, so each run gets its own folder
            // and parallel tests never share ini or log files.
            Dir = Path.Combine(Path.GetTempPath(), "talmevel-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // Only top-level files are copied, and files whose names start with Talmevel.Tests are
            // skipped; subfolders are not copied.
            foreach (string file in Directory.GetFiles(bin))
                if (!Path.GetFileName(file).StartsWith("Talmevel.Tests"))
                    File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
        }

        public string PathOf(string name) { return Path.Combine(Dir, name); }

        /// <summary>
        /// A missing file reads as "", so a test can prove a file was never written by comparing
        /// with "".
        /// </summary>
        public string Read(string name) { return File.Exists(PathOf(name)) ? File.ReadAllText(PathOf(name)) : ""; }

        public static string NewUser(string password)
        {
            // The user name is "U" plus the first ten hex digits of a new Guid, 11 characters in
            // all.
            string user = "U" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Directory.CreateDirectory(Path.Combine(Data, "users"));
            // The user file's whole content is the password.
            File.WriteAllText(Path.Combine(Data, "users", user), password);
            return user;
        }

        public static string Waiting(string user, string type) { return Path.Combine(Data, "get", user, type + ".zip"); }

        public static string Received(string user, string type) { return Path.Combine(Data, "put", user, type + ".zip"); }

        /// <summary>
        /// The arguments come in pairs, a name at each even index and its content at the next odd
        /// one; an odd count fails at i + 1.
        /// </summary>
        public static void WriteZip(string file, params string[] nameAndContent)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var zip = new ZipOutputStream(File.Create(file)))
                for (int i = 0; i < nameAndContent.Length; i += 2)
                {
                    byte[] data = System.Text.Encoding.ASCII.GetBytes(nameAndContent[i + 1]);
                    zip.PutNextEntry(new ZipEntry(nameAndContent[i]) { Size = data.Length });
                    zip.Write(data, 0, data.Length);
                }
        }

        /// <summary>Runs the program with these arguments (none: it reads ObmeVio.ini).</summary>
        public TalmevelRun Start(params string[] args)
        {
            // The script polls every 0.5 s while the program lives, and presses Return only when
            // two or more windows are titled exactly ObmeVio, so a single such window is left
            // open. It waits 1 s after each press, then prints the total as its last line.
            string script = "mono Talmevel.exe \"$@\" & p=$!; n=0; " +
                "while kill -0 $p 2>/dev/null; do sleep 0.5; " +
                "if [ $(xdotool search --name \"^ObmeVio$\" 2>/dev/null | wc -l) -ge 2 ]; then n=$((n+1)); xdotool key Return; sleep 1; fi; done; " +
                "echo boxes=$n";
            // The trailing word becomes $0 for sh -c, so the quoted arguments added below become
            // $1 onward and "$@" hands them to mono. An empty argument is still passed, as "".
            var psi = new ProcessStartInfo("xvfb-run", "-a sh -c '" + script + "' talmevel");
            foreach (string a in args)
                psi.Arguments += " \"" + a + "\"";
            psi.WorkingDirectory = Dir;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            // With MONO_IOMAP=all, Mono ignores case and backslashes in file paths.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(psi))
            {
                // The output is read to the end first, so a full pipe cannot stall the child;
                // WaitForExit then allows up to 120000 ms.
                string output = p.StandardOutput.ReadToEnd();
                if (!p.WaitForExit(120000))
                    throw new TimeoutException("Talmevel.exe did not finish");
                // The last "boxes=" is used, so earlier output cannot be taken for the count; +6
                // skips the marker, e.g. "boxes=2\n" gives 2.
                int at = output.LastIndexOf("boxes=");
                Boxes = int.Parse(output.Substring(at + 6).Trim());
            }
            return this;
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // TrimEnd drops a trailing separator, so GetDirectoryName goes up a level, e.g.
            // ".../bin/Debug/" becomes ".../bin".
            while (!File.Exists(Path.Combine(dir, "PracticeOffice.slnx")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }
    }
}
