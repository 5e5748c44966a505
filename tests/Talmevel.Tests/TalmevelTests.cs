/*
 * End-to-end tests run the program from its own folder with a numbered mode as the first argument
 * (3, 4, 5, 6, 7 or 0), or with no arguments and settings in ObmeVio.ini. They check the closed
 * box count, the ini and log files it leaves, and the service's folders for a user made fresh in
 * each test, so no two tests share service state. Two generated proxy namespaces also call the
 * service directly, to confirm state that a run changed.
 */
using System.IO;
using Xunit;
using Cert = Talmevel.com.talmevel.its.cert;
using Prod = Talmevel.com.talmevel.its;

namespace Talmevel.Tests
{
    public class TalmevelTests
    {
        // T1, and the rule that only codes above 0 are shown and written.
        [Fact]
        public void Authenticate_RightPasswordIsQuiet_WrongOneIsShownAndWritten()
        {
            string user = TalmevelRun.NewUser("pw1");
            var ok = new TalmevelRun().Start("4", user, "pw1");
            Assert.Equal(0, ok.Boxes);
            // A correct password leaves no ini and no log, since Read returns "" only for a
            // missing file.
            Assert.Equal("", ok.Read("ObmeVio.ini"));
            Assert.Equal("", ok.Read("ObmeVioLog.txt"));

            var bad = new TalmevelRun().Start("4", user, "nope");
            // Exactly one box, so the error is shown once.
            Assert.Equal(1, bad.Boxes);
            Assert.Contains("ErrorCode=1", bad.Read("ObmeVio.ini"));
            Assert.Contains("RespMessage=Invalid user ID or password.", bad.Read("ObmeVio.ini"));
            Assert.Contains("Error Code : 1", bad.Read("ObmeVioLog.txt"));
        }

        // T2
        [Fact]
        public void ChangePassword_NewOneAuthenticatesAndOldOneDoesNot()
        {
            string user = TalmevelRun.NewUser("old");
            // Mode 5 takes the user and old password, two empty positions, then the new password.
            Assert.Equal(0, new TalmevelRun().Start("5", user, "old", "", "", "new").Boxes);
            var ws = new Prod.ITSWS { Url = TalmevelRun.ServiceUrl };
            Assert.Equal(0, ws.Authenticate(user, "new").ErrorCode);
            // The old password now gets code 1, the same code as a wrong password in the first
            // test.
            Assert.Equal(1, ws.Authenticate(user, "old").ErrorCode);
        }

        // T3: the request file sent, the decoded answer kept; a wrong password shown and written readably.
        [Fact]
        public void SendRequest_SendsTheFileAndKeepsTheAnswer_WrongPasswordIsReadable()
        {
            string user = TalmevelRun.NewUser("pw");
            var run = new TalmevelRun();
            File.WriteAllText(run.PathOf("req270.txt"), "ISA*00*eligibility");
            run.Start("6", user, "pw", "270", run.PathOf("req270.txt"));
            Assert.Equal(0, run.Boxes);
            // "ISA*00*eligibility" is 7 + 11 = 18 bytes; the answer text comes back from the
            // service and is kept in ObmeVioRes.txt.
            Assert.Equal("270 request of 18 bytes received from " + user, run.Read("ObmeVioRes.txt"));

            // The same Dir is reused, so the ini checked below is the one this second call leaves.
            run.Start("6", user, "nope", "270", run.PathOf("req270.txt"));
            Assert.Equal(1, run.Boxes);
            Assert.Contains("ErrorCode=1", run.Read("ObmeVio.ini"));
            Assert.Contains("RespMessage=Invalid user ID or password.", run.Read("ObmeVio.ini"));
        }

        // T4, with the zip name rule (a dot replaced, no dot appended).
        [Theory]
        [InlineData("b837.txt", "b837.zip")]
        [InlineData("claim", "claim.zip")]
        public void PutFile_ZipsBesideTheClaimAndUploadsTheSameBytes(string claim, string zip)
        {
            string user = TalmevelRun.NewUser("pw");
            var run = new TalmevelRun();
            File.WriteAllText(run.PathOf(claim), "ISA*00*claim");
            run.Start("7", user, "pw", "837", run.PathOf(claim));
            Assert.Equal(0, run.Boxes);
            // A byte comparison proves that the upload is the zip left beside the claim.
            Assert.Equal(File.ReadAllBytes(run.PathOf(zip)), File.ReadAllBytes(TalmevelRun.Received(user, "837")));
        }

        [Fact]
        public void PutFile_EmptyClaimFileDoesNothing()
        {
            string user = TalmevelRun.NewUser("pw");
            // The empty claim path is still passed as an argument; nothing is uploaded and no ini
            // is written.
            var run = new TalmevelRun().Start("7", user, "pw", "837", "");
            Assert.Equal(0, run.Boxes);
            Assert.False(File.Exists(TalmevelRun.Received(user, "837")));
            Assert.Equal("", run.Read("ObmeVio.ini"));
        }

        // T5: entries appended in order, a trailing 0x1A dropped, the file taken off the service.
        [Fact]
        public void GetFile_UnzipsEveryEntryIntoTheReceiveFile_ThenNothingWaits()
        {
            string user = TalmevelRun.NewUser("pw");
            TalmevelRun.WriteZip(TalmevelRun.Waiting(user, "835"), "a.txt", "first\u001a", "b.txt", "second");
            var run = new TalmevelRun().Start("3", user, "pw", "835");
            Assert.Equal(0, run.Boxes);
            Assert.Equal("firstsecond", run.Read("recvfile.txt"));
            Assert.True(File.Exists(run.PathOf("recvfile.zip")));
            // A successful get removes the waiting zip, so the second get below finds nothing and
            // gets code 2 with one box.
            Assert.False(File.Exists(TalmevelRun.Waiting(user, "835")));

            var again = new TalmevelRun().Start("3", user, "pw", "835");
            Assert.Equal(1, again.Boxes);
            Assert.Contains("ErrorCode=2", again.Read("ObmeVio.ini"));
        }

        // T6: GetFile's error is written but not shown.
        [Fact]
        public void SendThenGet_UploadsAndWritesGetFileErrorWithoutABox()
        {
            string user = TalmevelRun.NewUser("pw");
            var run = new TalmevelRun();
            File.WriteAllText(run.PathOf("b837.txt"), "ISA*00*claim");
            run.Start("0", user, "pw", "837", run.PathOf("b837.txt"));
            Assert.Equal(0, run.Boxes);
            Assert.True(File.Exists(TalmevelRun.Received(user, "837")));
            // Nothing waits for this user, so the get half records code 2 in the ini, yet Boxes
            // stayed 0 above.
            Assert.Contains("ErrorCode=2", run.Read("ObmeVio.ini"));
        }

        // T7
        [Fact]
        public void NoArguments_SettingsComeFromTheIni()
        {
            string user = TalmevelRun.NewUser("pw");
            TalmevelRun.WriteZip(TalmevelRun.Waiting(user, "835"), "r.txt", "remittance");
            var run = new TalmevelRun();
            // ReceiveFile renames the output to remit.txt instead of recvfile.txt. The log holds
            // GetFile and UnZipFile lines here, while a quiet mode-4 run leaves no log.
            File.WriteAllText(run.PathOf("ObmeVio.ini"), "[INFO]\nStartMode=3\nUserID=" + user +
                "\nPassword=pw\nMessageType=835\nClaimFile=\nNewPassword=\nDebugMode=1\nReceiveFile=remit.txt\n");
            run.Start();
            Assert.Equal(0, run.Boxes);
            Assert.Equal("remittance", run.Read("remit.txt"));
            Assert.Contains(":GetFile", run.Read("ObmeVioLog.txt"));
            Assert.Contains("UnZipFile : r.txt", run.Read("ObmeVioLog.txt"));
        }

        // T8
        [Fact]
        public void CertProxy_ReachesTheServiceThroughItsUrl()
        {
            string user = TalmevelRun.NewUser("pw");
            // The cert proxy points at the same local URL; a user with nothing waiting gets code 2
            // from GetFile.
            var ws = new Cert.ITSWS { Url = TalmevelRun.ServiceUrl };
            Assert.Equal(0, ws.Authenticate(user, "pw").ErrorCode);
            Cert.ITSReturn r = ws.GetFile(user, "pw", "835");
            Assert.Equal(2, r.ErrorCode);
        }
    }
}
