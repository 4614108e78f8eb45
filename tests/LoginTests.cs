/*
 * Tests live logins against the StandInServer fixture and local logins. It covers the values
 * TestWebConnection returns, the module and MIS allowances a live login grants, the Login form
 * stopping when no MIS is chosen, a refused connection, and which main-window menus a local login
 * enables. Security holds login state in static members, so each test sets the fields it needs,
 * and the constructor gives every test a new data folder and the fixture's URL.
 */
using System.Reflection;
using System.Windows.Forms;
using MISSyncCore.Configuration;
using Xunit;

namespace MISSync.Tests
{
    public class LoginTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public LoginTests(StandInServer server)
        {
            this.server = server;
            TestData.NewDataFolder();
            Constants.wsurl = server.Url;
        }

        [Fact]
        public void LiveLoginGrantsTheAccountsAllowances()
        {
            // TestWebConnection returns a number. The right account details give 6 here, and a
            // wrong password gives 2 in the next test.
            Assert.Equal(6, Etc.TestWebConnection(StandInServer.UserName, StandInServer.Password, StandInServer.OrgId, false, false, "", "", "", ""));
            server.LogIn();
            Assert.False(Security.LoginIsLocal);
            // The allowances are flag values combined with |, so the equality fails if any other
            // flag is granted or one of these is missing.
            Assert.Equal(ModuleIds.AttendanceImport | ModuleIds.RollImport | ModuleIds.PreadImport, Security.ModuleAllowance);
            Assert.Equal(MisSystems.Other | MisSystems.SIMS, Security.MisAllowance);
        }

        [Fact]
        public void WrongPasswordIsRefusedAndGrantsNothing()
        {
            Assert.Equal(2, Etc.TestWebConnection(StandInServer.UserName, "wrong", StandInServer.OrgId, false, false, "", "", "", ""));
            // Login reads the credentials from Security's static properties set here and takes the
            // MIS name as a string.
            Security.WebSiteUsername = StandInServer.UserName;
            Security.WebsitePassword = "wrong";
            Security.WebSiteOrgID = StandInServer.OrgId;
            Assert.False(Security.Login("Other"));
            // A refused login leaves ModuleAllowance at None.
            Assert.Equal(ModuleIds.None, Security.ModuleAllowance);
        }

        [Fact]
        public void LiveLoginWithNoMisChosenAsksForOneAndStoresNothing()
        {
            // A saved MIS that the list no longer offers leaves nothing selected.
            Etc.PreselectedMIS = "WONDE";
            using (Login login = new Login())
            {
                login.Show();
                Assert.Null(Ui.Get<ComboBox>(login, "misSystemSelection").SelectedItem);
                Ui.Get<RadioButton>(login, "liveRadioButton").Checked = true;
                Ui.Get<TextBox>(login, "userNameTextBox").Text = StandInServer.UserName;
                Ui.Get<TextBox>(login, "passwordTextBox").Text = StandInServer.Password;
                Ui.Get<TextBox>(login, "orgIdTextBox").Text = StandInServer.OrgId;
                // Saving the user name is ticked, yet the stored name checked after the form is
                // disposed is empty, because continuing stops at the Login box.
                Ui.Get<CheckBox>(login, "saveUserNameCheckBox").Checked = true;
                Assert.Equal(new[] { "Login" }, Ui.ClickAnswering(login, "continueButton_Click", DialogResult.OK).ToArray());
                // The form stays visible, so it neither closed nor moved on.
                Assert.True(login.Visible);
            }
            Assert.Equal("", Security.GetUserName());
        }

        [Fact]
        public void NoServerMeansNoConnection()
        {
            // Nothing is expected to answer at port 1, so TestWebConnection throws instead of
            // returning a number, and Login returns false.
            Constants.wsurl = "http://127.0.0.1:1/MISWS/";
            Assert.ThrowsAny<System.Exception>(() => Etc.TestWebConnection("a", "b", "c", false, false, "", "", "", ""));
            Security.WebSiteUsername = "a";
            Assert.False(Security.Login("Other"));
        }

        [Fact]
        public void LocalLoginEnablesOnlyTheImportMenus()
        {
            string folder = TestData.NewDataFolder();
            // A new data folder comes with config.xml and a Logs folder.
            Assert.True(System.IO.File.Exists(folder + "/config.xml"));
            Assert.True(System.IO.Directory.Exists(folder + "/Logs"));
            Assert.True(Security.LocalLogin());
            Assert.Equal(ModuleIds.RollImport, Security.ModuleAllowance);

            using (MISSyncMain main = new MISSyncMain())
            {
                // EnableModules is private, so it is called through reflection to apply the local
                // allowance to the menus.
                typeof(MISSyncMain).GetMethod("EnableModules", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, null);
                Assert.True(Menu(main, "pupilManualUpdateMenuItem").Enabled);
                Assert.True(Menu(main, "staffManageMenuItem").Enabled);
                Assert.False(Menu(main, "pupilAttendanceMenuItem").Enabled);
                Assert.False(Menu(main, "pupilAutoUpdateMenuItem").Enabled);
                Assert.False(Menu(main, "preadsMenuItem").Enabled);
            }
        }

        /// <summary>
        /// Reads a private MenuItem field of the main window by name. GetField returns null for an
        /// unknown name, which ends in NullReferenceException.
        /// </summary>
        private static MenuItem Menu(MISSyncMain main, string name)
        {
            return (MenuItem)typeof(MISSyncMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
        }
    }
}
