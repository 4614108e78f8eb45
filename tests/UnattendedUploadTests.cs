/*
 * Runs a copy of MISSync.exe unattended, as a scheduled task would, and checks what the
 * StandInServer received. Setup saves the org, guiless and proxy credentials, the e-mail settings
 * and the School CSV mapping into the current data folder, then writes a pupils file. RunProgram
 * copies the build output, points its config at the fixture and waits for the process to exit.
 * Afterwards the test process logs in itself and reads the results back through the class filter
 * list, the saved report hash, the log or the server's data files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using MISSyncCore;
using MISSyncCore.Configuration;
using MISSyncCore.Pupil;
using Xunit;

namespace MISSync.Tests
{
    public class UnattendedUploadTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public UnattendedUploadTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Runs MISSync.exe as a user's scheduled task does, from a copy of the program whose
        /// config points at the test's stand-in server.
        /// </summary>
        private string RunProgram(string arguments)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // Each run gets its own copy of the binaries, so rewriting MISSync.exe.config never
            // touches the test's own output folder.
            string copy = Path.Combine(Path.GetTempPath(), "missync-tests", "bin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(copy);
            foreach (string file in Directory.GetFiles(bin))
                File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
            string config = Path.Combine(copy, "MISSync.exe.config");
            // Reads the project's App.config from four levels up and swaps its local address for
            // server.Url. The search string must match the file exactly, or the copy keeps the old
            // address.
            File.WriteAllText(config, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "001_MISSync", "App.config"))
                .Replace("http://127.0.0.1:8089/MISWS/", server.Url));
            ProcessStartInfo psi = new ProcessStartInfo(Path.Combine(copy, "MISSync.exe"), arguments);
            psi.UseShellExecute = false;
            using (Process p = Process.Start(psi))
            {
                // A run still going after two minutes fails the test.
                Assert.True(p.WaitForExit(120000));
            }
            return copy;
        }

        private string Setup(string folder)
        {
            Security.SaveOrgId(StandInServer.OrgId);
            Security.SaveGUILessUserNameAndPassword(StandInServer.UserName, StandInServer.Password);
            Security.SaveProxyCredentials(false, false, "", "", "", "");
            // autoEmail is off and manualEmail is on.
            Security.SaveWSCredentials("office@school.example", false, true);
            Mappings.SaveNewMapping(TestData.SchoolMapping());
            // A folder named "config" in the file's path is no /config switch.
            string files = Directory.CreateDirectory(Path.Combine(folder, "config")).FullName;
            // Two pupils, in 3A/Y3 and 4B/Y4, so the filter list after the first upload is All,
            // 3A, 4B, Y3, Y4.
            return TestData.WriteFile(files, "pupils.csv", Header + "1,Ann,Smith,Y3,3A,N,Girl,2016-04-01\r\n2,Bob,Jones,Y4,4B,N,Boy,2015-09-30\r\n");
        }

        private const string Header = "Adno,Forename,Surname,Year,Reg,FSM,Sex,DOB\r\n";

        [Fact]
        public void NonSimsUploadSendsTheFileOnlyWhenItChanged()
        {
            string folder = TestData.NewDataFolder();
            string data = Setup(folder);
            Security.AllowGuilessOperation = true;
            string args = "\"/config=" + folder + "\" /nonesimsupload \"/mapping=School CSV\" \"/datafile=" + data + "\"";

            RunProgram(args);
            server.LogIn();
            // Logging in from the test process lets it read back the class filter list that the
            // unattended run uploaded.
            Assert.Equal(new[] { "All", "3A", "4B", "Y3", "Y4" }, MISSyncCore.Attendance.Utils.GetClassFilterList());
            Assert.NotEqual("", Sims.LoadReportHash());
            // Automatic uploads ask for no e-mail unless "Receive email on automatic uploads" is set.
            Assert.Equal("", File.ReadAllLines(Path.Combine(server.DataFolder, "orgs", StandInServer.OrgId, "notifications.txt")).Last());

            // Empty the server's list; the same file again is not uploaded again.
            Assert.True(new ExportToWeb(false, new SortableBindingList<Import.ppRecord>(), true, DataSource.MisSyncImportCSV).ExportTo());
            // An empty list was just exported, so a filter list holding only All after this run
            // shows the unchanged file was skipped.
            RunProgram(args);
            Assert.Equal(new[] { "All" }, MISSyncCore.Attendance.Utils.GetClassFilterList());

            // The third pupil changes the file, so the next run uploads all three pupils and adds
            // 5C and Y5.
            File.AppendAllText(data, "3,Cat,Brown,Y5,5C,N,Girl,2014-05-05\r\n");
            RunProgram(args);
            Assert.Equal(new[] { "All", "3A", "4B", "5C", "Y3", "Y4", "Y5" }, MISSyncCore.Attendance.Utils.GetClassFilterList());

            // An upload the server answers with Failed is tried again on the next run.
            string hash = Sims.LoadReportHash();
            // The only row has an empty surname, which SchoolMapping marks as required. The hash
            // must stay as it was, so the failed upload is not recorded as sent.
            File.WriteAllText(data, Header + "4,Dan,,Y6,6D,N,Boy,2013-06-06\r\n");
            RunProgram(args);
            Assert.Equal(hash, Sims.LoadReportHash());
        }

        [Fact]
        public void AnAccountWithRollImportRightsAloneUploadsTheFile()
        {
            string accounts = Path.Combine(server.DataFolder, "accounts.xml");
            // Adds a second account, for org 1002, to the server's accounts file before the run.
            File.WriteAllText(accounts, File.ReadAllText(accounts).Replace("</accounts>",
                "<account username=\"roll\" password=\"only\" orgid=\"1002\" moduleallowance=\"2\" misallowance=\"1\" guilessusername=\"roll\" guilesspassword=\"only\" /></accounts>"));
            string folder = TestData.NewDataFolder();
            string data = Setup(folder);
            // Setup saved the fixture's org and account. These lines replace them with the new
            // account's values.
            Security.SaveOrgId("1002");
            Security.SaveGUILessUserNameAndPassword("roll", "only");
            Security.AllowGuilessOperation = true;

            RunProgram("\"/config=" + folder + "\" /nonesimsupload \"/mapping=School CSV\" \"/datafile=" + data + "\"");
            // The upload is found in the server's folder for org 1002.
            Assert.Contains("Smith", File.ReadAllText(Path.Combine(server.DataFolder, "orgs", "1002", "PUPIL.xml")));
        }

        [Fact]
        public void SimsRunRefreshesTheReportThenStopsAtThePlatformCheck()
        {
            string folder = TestData.NewDataFolder();
            Setup(folder);
            server.LogIn();
            Sims.SaveSimsCredentials("simsuser", "sims pw", SimsTests.NewSimsFolder(), false, "", "");
            Security.AllowGuilessOperation = true;

            // With only /sims, the run is expected to install the report and then stop at the
            // platform check, and the log records both steps.
            RunProgram("\"/config=" + folder + "\" /sims");
            Assert.Equal("AltaNix Pupils", Sims.GetSimsCredentials().reportName);
            // Reads the first file in LogFilePath, expecting the fresh data folder to hold only
            // this run's log.
            string log = File.ReadAllText(Directory.GetFiles(Constants.LogFilePath)[0]);
            Assert.Contains("Installing report", log);
            Assert.Contains("Supported on Windows NT or later only", log);
        }
    }
}
