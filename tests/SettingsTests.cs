/*
 * Tests the settings form, mapping exclusions, moving the config folder, the log viewer, the crash
 * reporter and the executable's quiet start, against one StandInServer process that xUnit shares
 * across the class. xUnit builds a new instance for each test, so the constructor gives every test
 * a fresh data folder from TestData.NewDataFolder and resets the static web-service address and
 * auto-update tag. Tests run one at a time because they share static state in Constants and
 * Security, and one of them writes to the current user's registry.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using MISSyncCore;
using MISSyncCore.Configuration;
using MISSyncCore.Pupil;
using Xunit;

namespace MISSync.Tests
{
    public class SettingsTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;
        /// <summary>
        /// Temporary data folder for this test; the quiet-start test passes it to the child process
        /// through /config= so both processes read the same files.
        /// </summary>
        private readonly string folder;

        public SettingsTests(StandInServer server)
        {
            this.server = server;
            folder = TestData.NewDataFolder();
            // Reset for every test because SettingsOpenInALocalLoginWithNoServer points wsurl at
            // port 1.
            Constants.wsurl = server.Url;
            Constants.AutoUpdateAppTag = "MISSYNC";
        }

        [Fact]
        public void MisCredentialsAndGuilessAccountComeFromTheServer()
        {
            server.LogIn();
            Assert.True(Security.SaveMisUserNameAndPassword("simsuser", "sims pw"));
            MISSyncCore.SecWS.MisCredential back = Security.GetMisUserNameAndPassword();
            Assert.Equal("simsuser", back.UserName);
            Assert.Equal("sims pw", back.Password);

            // Both ref arguments start empty, so the assertions show that the values came from the
            // server call.
            string user = "", password = "";
            Security.GetGuilessWebsiteUserCredentialsFromServer(ref user, ref password);
            Assert.Equal(StandInServer.UserName, user);
            Assert.Equal(StandInServer.Password, password);

            // After a wrong password the test expects the MIS credentials to come back null and
            // the guiless lookup to set user to an empty string, not leave the earlier value in
            // place.
            Security.WebsitePassword = "wrong";
            Assert.Null(Security.GetMisUserNameAndPassword());
            Security.GetGuilessWebsiteUserCredentialsFromServer(ref user, ref password);
            Assert.Equal("", user);
        }

        [Fact]
        public void SettingsOpenInALocalLoginWithNoServer()
        {
            // Guiless credentials are saved and guiless operation is enabled so that LocalLogin
            // succeeds. Only after that is wsurl moved to port 1, so the form opens with no server
            // to answer.
            Security.SaveGUILessUserNameAndPassword(StandInServer.UserName, StandInServer.Password);
            Security.AllowGuilessOperation = true;
            Assert.True(Security.LocalLogin());
            Constants.wsurl = "http://127.0.0.1:1/MISWS/";
            using (Settings settings = new Settings())
            {
                settings.Show();
                // The check box is expected ticked from the local setting while the user-name box
                // stays empty.
                Assert.True(Ui.Get<CheckBox>(settings, "guilessOperationCheckBox").Checked);
                Assert.Equal("", Ui.Get<TextBox>(settings, "guilessOperationUserNameTextBox").Text);
            }
        }

        [Fact]
        public void ExcludedFieldsAreLeftOutOfTheUpload()
        {
            // The school mapping gains a Postcode column. The exclusions mapping is built from a
            // blank Mapping with default names, and then only ppPostcode is marked
            // excludeFromExport.
            Mapping m = TestData.SchoolMapping();
            m.ppPostcode.name = "Postcode";
            Mappings.SaveNewMapping(m);
            Mapping exclusions = Mappings.FillMappingNamesWithDefaultNames(new Mapping());
            exclusions.ppPostcode.excludeFromExport = true;
            Mappings.SaveExclusions(exclusions);

            // One pupil row with a Postcode value. The exported XML must hold the surname but must
            // not contain the word Postcode anywhere.
            ImportODBCCSV import = new ImportODBCCSV(Mappings.GetMappingByName("School CSV"),
                TestData.WriteFile(folder, "p.csv", "Adno,Forename,Surname,Year,Reg,FSM,Sex,DOB,Postcode\r\n1,Ann,Smith,Y3,3A,N,Girl,2016-04-01,AB1 2CD\r\n"), true);
            import.ImportData();
            string output = Path.Combine(folder, "p.xml");
            new ExportToFile(output, import.ImportedRows, true).ExportTo();
            string xml = File.ReadAllText(output);
            Assert.Contains("<Surname>Smith</Surname>", xml);
            Assert.DoesNotContain("Postcode", xml);
        }

        [Fact]
        public void DeleteRemovesTheSelectedMappingFromConfig()
        {
            server.LogIn();
            Security.MisSelection = MisSystems.Other;
            Mappings.SaveNewMapping(TestData.SchoolMapping());
            using (Settings settings = new Settings())
            {
                settings.Show();
                // The first click comes with nothing selected and must not throw. The second
                // click, after "School CSV" is selected, deletes it.
                Ui.Click(settings, "deleteMappingButton_Click");
                Ui.Get<ListBox>(settings, "mappingsListBox").SelectedItem = "School CSV";
                Ui.Click(settings, "deleteMappingButton_Click");
                Assert.Empty(Ui.Get<ListBox>(settings, "mappingsListBox").Items);
            }
            // Checks the saved configuration as well as the list box.
            Assert.DoesNotContain("School CSV", Mappings.GetMappings().ToArray());
        }

        [Fact]
        public void NotificationEmailAndFlagsAreSaved()
        {
            // The second and third arguments come back as autoEmail and manualEmail, in that
            // order.
            Security.SaveWSCredentials("office@school.example", true, false);
            webServiceCedentials wsc = Security.GetWebServiceCredentials();
            Assert.Equal("office@school.example", wsc.notifyEmail);
            Assert.True(wsc.autoEmail);
            Assert.False(wsc.manualEmail);
        }

        [Fact]
        public void ConfigLocationMovesTheFilesAndIsKeptInTheRegistry()
        {
            // The registry value is read first and put back in finally, because
            // SaveConfigLocationToRegistry writes to the current user's registry, which outlives
            // the test.
            string before = Config.GetConfigLocationFromRegistry();
            try
            {
                // A mapping saved in the current folder must appear in the new empty location,
                // which shows that the move carries the existing files across.
                Mappings.SaveNewMapping(new Mapping { mappingName = "Moved", openAs = importType.xml });
                string target = Path.Combine(Path.GetTempPath(), "missync-tests", Guid.NewGuid().ToString("N"));

                Directory.CreateDirectory(target);
                Config.SaveConfigLocationToRegistry(target);
                Assert.Equal(target, Constants.AppDataFilesLocation);
                Assert.Equal(target, Config.GetConfigLocationFromRegistry());
                Assert.Contains("Moved", Mappings.GetMappings().ToArray());

                // A folder that already holds a config.xml keeps its own files.
                string other = TestData.NewDataFolder();
                // NewDataFolder has just switched AppDataFilesLocation to other, so it is set back
                // to target and the second move starts from the folder holding "Moved".
                Constants.AppDataFilesLocation = target;
                Config.SaveConfigLocationToRegistry(other);
                Assert.Equal(other, Config.GetConfigLocationFromRegistry());
                Assert.Empty(Mappings.GetMappings());
            }
            finally
            {
                RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\AltaNix\MISSYNC");
                // When before is empty the value is removed instead of being set. Passing false
                // stops DeleteValue from throwing if the value is already missing.
                if (before == "")
                    key.DeleteValue("ConfigLocation", false);
                else
                    key.SetValue("ConfigLocation", before);
            }
        }

        [Fact]
        public void LogViewerListsTheLogFilesAndShowsOne()
        {
            string name = "log_2000-01-01 00_00_00.txt";
            // LogFilePath is used as a prefix and the file name is appended to it directly.
            File.WriteAllText(Constants.LogFilePath + name, "Info:    a line of the log\r\n");
            using (LogViewer viewer = new LogViewer())
            {
                viewer.Show();
                ListBox files = Ui.Get<ListBox>(viewer, "logFilesListBox");
                Assert.Contains(name, new System.Collections.ArrayList(files.Items).ToArray());
                // Setting SelectedItem raises the list's selection change, and the viewer is
                // expected to load that file into logTextBox.
                files.SelectedItem = name;
                Assert.Contains("a line of the log", Ui.Get<TextBox>(viewer, "logTextBox").Text);
            }
        }

        [Fact]
        public void CrashReportShowsTheLogAndCopiesIt()
        {
            using (ErrorReporter reporter = new ErrorReporter(new[] { "Info: starting", "Error: CRASH TEST" }))
            {
                reporter.Show();
                // Each line is followed by CRLF, including the last one, so the expected text ends
                // with a line break.
                Assert.Equal("Info: starting\r\nError: CRASH TEST\r\n", Ui.Get<TextBox>(reporter, "errorMessageTextBox").Text);
                Ui.Click(reporter, "copyButton_Click");
                Assert.Equal("Info: starting\r\nError: CRASH TEST\r\n", Clipboard.GetText());
            }
        }

        [Fact]
        public void QuietStartShowsNoWindowOnlyWhenGuilessIsAllowed()
        {
            // This test's folder is passed as /config. With guiless operation allowed, /quiet must
            // exit within 60 seconds and leave at least one log file.
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MISSync.exe");
            string args = "\"/config=" + folder + "\" /quiet";
            Security.AllowGuilessOperation = true;
            using (Process quiet = Process.Start(new ProcessStartInfo(exe, args) { UseShellExecute = false }))
                Assert.True(quiet.WaitForExit(60000));
            Assert.NotEmpty(Directory.GetFiles(Constants.LogFilePath));

            // With guiless operation not allowed, the same arguments open a window. The process
            // must still be running after 8 seconds, and it is then killed.
            Security.AllowGuilessOperation = false;
            using (Process window = Process.Start(new ProcessStartInfo(exe, args) { UseShellExecute = false }))
            {
                Assert.False(window.WaitForExit(8000));
                window.Kill();
            }
        }
    }
}
