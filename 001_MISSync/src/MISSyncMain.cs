/*
 * Runs either as an unattended command-line uploader or as a multi-window (MDI) program whose
 * menus open one reusable child window per task. Main picks the configuration folder, parses
 * switches, checks and updates the config, and for permitted unattended runs logs in, imports
 * through a mapping, and uploads only when the import's hash differs from the stored one. A local
 * ShowGUI flag decides whether the window opens afterwards, and its value at the moment an
 * exception is thrown decides what happens next. When the window loads it shows a login dialog,
 * then EnableModules turns menus on from the module allowance bits. Exceptions on the UI thread
 * are reported and then end the program.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Security.Principal;
using System.IO;
using System.Threading;

using System.Configuration;
using System.Net;

using MISSyncCore;
using MISSyncCore.Pupil;
using MISSyncCore.Configuration;

using Microsoft.Win32;

namespace MISSync
{
    /// <summary>
    /// Acts as both the program entry point (static Main) and the MDI parent window. Its instance
    /// state is the set of child form fields, each reused until that window is closed.
    /// </summary>
    public class MISSyncMain : Form
    {
        #region Static Variables
        /// <summary>
        /// Set by /crashtestdummy in static Main before any window exists and read in
        /// MISSyncMain_Load, which is why it is static. It keeps its value even when the argument
        /// list is rejected as unknown and the window opens anyway.
        /// </summary>
        public static bool crashTest;
        #endregion

        #region GUI Variables
        /// <summary>
        /// Each form field here holds at most one live instance of its window. The menu handlers
        /// reuse it until the user closes it, at which point it reports IsDisposed and a new one is
        /// built.
        /// </summary>
        private Form welcomeForm;
        private Form pupilAttendanceForm;
        private Form staffAttendanceForm;
        private Form optionsForm;
        /// <summary>
        /// Shared by the pupil manual-update and auto-update handlers. Choosing the other item
        /// reconfigures the window that is already open instead of opening a second one.
        /// </summary>
        private MisImport ImportForm;
        /// <summary>
        /// A separate MisImport instance, so a pre-admission import window and a pupil import
        /// window can be open side by side.
        /// </summary>
        private MisImport PreadImportForm;
        private Form mapEditForm;
        private Form staffManagerForm;
        private Form visitorsAttendanceForm;
        private Form othersAttendanceForm;
        private Form logFilesViewerForm;
        private MenuItem fileMenuItem;
        private MenuItem pupilsMenuItem;
        private MenuItem staffMenuItem;
        private MenuItem visitorsMenuItem;
        private MenuItem othersMenuItem;
        private MenuItem toolsMenuItem;
        private MenuItem helpMenuItem;
        private MenuItem windowMenuItem;
        private MainMenu mainMenu;
        private MenuItem createTemplateFileMenuItem;
        private MenuItem fileLineMenuItem;
        private MenuItem exitMenuItem;
        private MenuItem pupilManualUpdateMenuItem;
        private MenuItem pupilAutoUpdateMenuItem;
        private MenuItem menuItem3;
        private MenuItem pupilAttendanceMenuItem;
        private MenuItem menuItem5;
        private MenuItem staffManageMenuItem;
        private MenuItem staffAttendanceMenuItem;
        private MenuItem optionsMenuItem;
        private MenuItem aboutMenuItem;
        private MenuItem createMappingMenuItem;
        private SaveFileDialog saveFileDialog;
        private MenuItem visitorsManageMenuItem;
        private MenuItem othersManageMenuItem;
        private MenuItem logFilesMenuItem;
        private MenuItem homeScreenMenuItem;
        private MenuItem onlineHelpMenuItem;
        private MenuItem preadsMenuItem;
        private MenuItem preadsManualUpdateMenuItem;
        private MenuItem preadsAutoUpdateMenuItem;
        /// <summary>
        /// The main menu is constructed with this container, so disposing components also releases
        /// the menu.
        /// </summary>
        private System.ComponentModel.IContainer components;
        #endregion

        #region GUI Functions
        public MISSyncMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Releases the container only on an explicit Dispose, not when called from a finalizer.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Every menu item that needs a login starts disabled. Until EnableModules runs, only File
        /// with Home screen and Exit is usable, and Online help waits too because its parent Help
        /// menu is disabled. IsMdiContainer is set to true here, and the Load handler and every
        /// menu handler rely on it when assigning MdiParent. MdiList makes the Window menu list the
        /// open child windows.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MISSyncMain));
            this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
            this.fileMenuItem = new System.Windows.Forms.MenuItem();
            this.homeScreenMenuItem = new System.Windows.Forms.MenuItem();
            this.createTemplateFileMenuItem = new System.Windows.Forms.MenuItem();
            this.fileLineMenuItem = new System.Windows.Forms.MenuItem();
            this.exitMenuItem = new System.Windows.Forms.MenuItem();
            this.pupilsMenuItem = new System.Windows.Forms.MenuItem();
            this.pupilManualUpdateMenuItem = new System.Windows.Forms.MenuItem();
            this.pupilAutoUpdateMenuItem = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.pupilAttendanceMenuItem = new System.Windows.Forms.MenuItem();
            this.preadsMenuItem = new System.Windows.Forms.MenuItem();
            this.preadsManualUpdateMenuItem = new System.Windows.Forms.MenuItem();
            this.preadsAutoUpdateMenuItem = new System.Windows.Forms.MenuItem();
            this.staffMenuItem = new System.Windows.Forms.MenuItem();
            this.staffManageMenuItem = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.staffAttendanceMenuItem = new System.Windows.Forms.MenuItem();
            this.visitorsMenuItem = new System.Windows.Forms.MenuItem();
            this.visitorsManageMenuItem = new System.Windows.Forms.MenuItem();
            this.othersMenuItem = new System.Windows.Forms.MenuItem();
            this.othersManageMenuItem = new System.Windows.Forms.MenuItem();
            this.toolsMenuItem = new System.Windows.Forms.MenuItem();
            this.createMappingMenuItem = new System.Windows.Forms.MenuItem();
            this.logFilesMenuItem = new System.Windows.Forms.MenuItem();
            this.optionsMenuItem = new System.Windows.Forms.MenuItem();
            this.windowMenuItem = new System.Windows.Forms.MenuItem();
            this.helpMenuItem = new System.Windows.Forms.MenuItem();
            this.onlineHelpMenuItem = new System.Windows.Forms.MenuItem();
            this.aboutMenuItem = new System.Windows.Forms.MenuItem();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.fileMenuItem,
            this.pupilsMenuItem,
            this.preadsMenuItem,
            this.staffMenuItem,
            this.visitorsMenuItem,
            this.othersMenuItem,
            this.toolsMenuItem,
            this.windowMenuItem,
            this.helpMenuItem});
            // 
            // fileMenuItem
            // 
            this.fileMenuItem.Index = 0;
            this.fileMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.homeScreenMenuItem,
            this.createTemplateFileMenuItem,
            this.fileLineMenuItem,
            this.exitMenuItem});
            this.fileMenuItem.Text = "File";
            // 
            // homeScreenMenuItem
            // 
            this.homeScreenMenuItem.Index = 0;
            this.homeScreenMenuItem.Text = "Home screen";
            this.homeScreenMenuItem.Click += new System.EventHandler(this.homeScreenMenuItem_Click);
            // 
            // createTemplateFileMenuItem
            // 
            this.createTemplateFileMenuItem.Enabled = false;
            this.createTemplateFileMenuItem.Index = 1;
            this.createTemplateFileMenuItem.Text = "Create import template file";
            this.createTemplateFileMenuItem.Click += new System.EventHandler(this.createTemplateFileMenuItem_Click);
            // 
            // fileLineMenuItem
            // 
            this.fileLineMenuItem.Index = 2;
            this.fileLineMenuItem.Text = "-";
            // 
            // exitMenuItem
            // 
            this.exitMenuItem.Index = 3;
            this.exitMenuItem.Text = "Exit";
            this.exitMenuItem.Click += new System.EventHandler(this.exitMenuItem_Click);
            // 
            // pupilsMenuItem
            // 
            this.pupilsMenuItem.Enabled = false;
            this.pupilsMenuItem.Index = 1;
            this.pupilsMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.pupilManualUpdateMenuItem,
            this.pupilAutoUpdateMenuItem,
            this.menuItem3,
            this.pupilAttendanceMenuItem});
            this.pupilsMenuItem.Text = "Pupils";
            // 
            // pupilManualUpdateMenuItem
            // 
            this.pupilManualUpdateMenuItem.Enabled = false;
            this.pupilManualUpdateMenuItem.Index = 0;
            this.pupilManualUpdateMenuItem.Text = "Manual update";
            this.pupilManualUpdateMenuItem.Click += new System.EventHandler(this.pupilManualUpdateMenuItem_Click);
            // 
            // pupilAutoUpdateMenuItem
            // 
            this.pupilAutoUpdateMenuItem.Enabled = false;
            this.pupilAutoUpdateMenuItem.Index = 1;
            this.pupilAutoUpdateMenuItem.Text = "Auto update";
            this.pupilAutoUpdateMenuItem.Click += new System.EventHandler(this.pupilAutoUpdateMenuItem_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 2;
            this.menuItem3.Text = "-";
            // 
            // pupilAttendanceMenuItem
            // 
            this.pupilAttendanceMenuItem.Enabled = false;
            this.pupilAttendanceMenuItem.Index = 3;
            this.pupilAttendanceMenuItem.Text = "Attendance";
            this.pupilAttendanceMenuItem.Click += new System.EventHandler(this.pupilAttendanceMenuItem_Click);
            // 
            // preadsMenuItem
            // 
            this.preadsMenuItem.Enabled = false;
            this.preadsMenuItem.Index = 2;
            this.preadsMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.preadsManualUpdateMenuItem,
            this.preadsAutoUpdateMenuItem});
            this.preadsMenuItem.Text = "Pre-admissions";
            // 
            // preadsManualUpdateMenuItem
            // 
            this.preadsManualUpdateMenuItem.Enabled = false;
            this.preadsManualUpdateMenuItem.Index = 0;
            this.preadsManualUpdateMenuItem.Text = "Manual update";
            this.preadsManualUpdateMenuItem.Click += new System.EventHandler(this.preadsManualUpdateMenuItem_Click);
            // 
            // preadsAutoUpdateMenuItem
            // 
            this.preadsAutoUpdateMenuItem.Enabled = false;
            this.preadsAutoUpdateMenuItem.Index = 1;
            this.preadsAutoUpdateMenuItem.Text = "Auto update";
            this.preadsAutoUpdateMenuItem.Click += new System.EventHandler(this.preadsAutoUpdateMenuItem_Click);
            // 
            // staffMenuItem
            // 
            this.staffMenuItem.Enabled = false;
            this.staffMenuItem.Index = 3;
            this.staffMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.staffManageMenuItem,
            this.menuItem5,
            this.staffAttendanceMenuItem});
            this.staffMenuItem.Text = "Staff";
            // 
            // staffManageMenuItem
            // 
            this.staffManageMenuItem.Enabled = false;
            this.staffManageMenuItem.Index = 0;
            this.staffManageMenuItem.Text = "Manage data";
            this.staffManageMenuItem.Click += new System.EventHandler(this.staffManageMenuItem_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 1;
            this.menuItem5.Text = "-";
            // 
            // staffAttendanceMenuItem
            // 
            this.staffAttendanceMenuItem.Enabled = false;
            this.staffAttendanceMenuItem.Index = 2;
            this.staffAttendanceMenuItem.Text = "Attendance";
            this.staffAttendanceMenuItem.Click += new System.EventHandler(this.staffAttendanceMenuItem_Click);
            // 
            // visitorsMenuItem
            // 
            this.visitorsMenuItem.Enabled = false;
            this.visitorsMenuItem.Index = 4;
            this.visitorsMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.visitorsManageMenuItem});
            this.visitorsMenuItem.Text = "Visitors";
            // 
            // visitorsManageMenuItem
            // 
            this.visitorsManageMenuItem.Enabled = false;
            this.visitorsManageMenuItem.Index = 0;
            this.visitorsManageMenuItem.Text = "Manage data";
            this.visitorsManageMenuItem.Click += new System.EventHandler(this.visitorsManageMenuItem_Click);
            // 
            // othersMenuItem
            // 
            this.othersMenuItem.Enabled = false;
            this.othersMenuItem.Index = 5;
            this.othersMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.othersManageMenuItem});
            this.othersMenuItem.Text = "Others";
            // 
            // othersManageMenuItem
            // 
            this.othersManageMenuItem.Enabled = false;
            this.othersManageMenuItem.Index = 0;
            this.othersManageMenuItem.Text = "Manage data";
            this.othersManageMenuItem.Click += new System.EventHandler(this.othersManageMenuItem_Click);
            // 
            // toolsMenuItem
            // 
            this.toolsMenuItem.Enabled = false;
            this.toolsMenuItem.Index = 6;
            this.toolsMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.createMappingMenuItem,
            this.logFilesMenuItem,
            this.optionsMenuItem});
            this.toolsMenuItem.Text = "Tools";
            // 
            // createMappingMenuItem
            // 
            this.createMappingMenuItem.Enabled = false;
            this.createMappingMenuItem.Index = 0;
            this.createMappingMenuItem.Text = "Create a mapping";
            this.createMappingMenuItem.Click += new System.EventHandler(this.createMappingMenuItem_Click);
            // 
            // logFilesMenuItem
            // 
            this.logFilesMenuItem.Enabled = false;
            this.logFilesMenuItem.Index = 1;
            this.logFilesMenuItem.Text = "Log files";
            this.logFilesMenuItem.Click += new System.EventHandler(this.logFilesMenuItem_Click);
            // 
            // optionsMenuItem
            // 
            this.optionsMenuItem.Enabled = false;
            this.optionsMenuItem.Index = 2;
            this.optionsMenuItem.Text = "Settings";
            this.optionsMenuItem.Click += new System.EventHandler(this.optionsMenuItem_Click);
            // 
            // windowMenuItem
            // 
            this.windowMenuItem.Enabled = false;
            this.windowMenuItem.Index = 7;
            this.windowMenuItem.MdiList = true;
            this.windowMenuItem.Text = "Window";
            // 
            // helpMenuItem
            // 
            this.helpMenuItem.Enabled = false;
            this.helpMenuItem.Index = 8;
            this.helpMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.onlineHelpMenuItem,
            this.aboutMenuItem});
            this.helpMenuItem.Text = "Help";
            // 
            // onlineHelpMenuItem
            // 
            this.onlineHelpMenuItem.Index = 0;
            this.onlineHelpMenuItem.Text = "Online help";
            this.onlineHelpMenuItem.Click += new System.EventHandler(this.onlineHelpMenuItem_Click);
            // 
            // aboutMenuItem
            // 
            this.aboutMenuItem.Enabled = false;
            this.aboutMenuItem.Index = 1;
            this.aboutMenuItem.Text = "About";
            this.aboutMenuItem.Click += new System.EventHandler(this.aboutMenuItem_Click);
            // 
            // MISSyncMain
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(1008, 481);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.Menu = this.mainMenu;
            this.Name = "MISSyncMain";
            this.Text = "MISSync";
            this.Load += new System.EventHandler(this.MISSyncMain_Load);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Starts true and only becomes false once an unattended switch is accepted. An
            // exception thrown before that point therefore still leads to the window opening.
            Boolean ShowGUI = true;
            Boolean QuietStartup = false;
            Boolean SimsRun = false;
            Boolean NonSimsRun = false;
            String mappingName = "";
            String importFileName = "";
            // Set by /config. On its own it keeps the GUI, but combined with /quiet, /sims or
            // /nonesimsupload the later check switches the GUI off.
            Boolean ConfigChange = false;

            // Limits outgoing HTTPS connections for the whole process to TLS 1.1 and 1.2 before
            // any web service call is made.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            /* Load the config, and get it ready */
            Constants.AutoUpdateAppTag = "MISSYNC";

            // This version is used in the startup log line and in the About box.
            Constants.MISSyncClientVerion = Assembly.GetExecutingAssembly().GetName().Version;

            // Null when the setting is absent. MISSyncMain_Load reads the same setting to mark the
            // window title as test mode.
            Constants.wsurl = ConfigurationSettings.AppSettings["ServerAddressOverride"];
            // The folder is resolved in three steps, default first, then the registry value, then
            // a /config argument, and the last one present wins.
            Constants.AppDataFilesLocation = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\AltaNix\\MISSync";

            /* Registry value drives the config location now */
            if (Config.GetConfigLocationFromRegistry().CompareTo("") != 0)
            {
                // The registry is queried a second time here; the value used is the one returned
                // by this call.
                Constants.AppDataFilesLocation = Config.GetConfigLocationFromRegistry();
            }

            // Every exception in the command-line phase is caught and logged below without being
            // rethrown. Whether a window follows depends only on ShowGUI at the moment of the
            // throw.
            try
            {
                /* Overriding config location argument */
                foreach (string arg in args)
                {
                    // Matched at the start of the argument, so "/configuration=x" or "/CONFIG=x" also
                    // match; the value is everything after the first '=', and with no '=' the whole
                    // argument becomes the path.
                    if (arg.ToLower().StartsWith("/config"))
                    {
                        Constants.AppDataFilesLocation = arg.Substring(arg.IndexOf("=") + 1);
                        ConfigChange = true;
                    }
                    // Compared for equality after lowercasing, so /CrashTestDummy matches but
                    // /crashtestdummy=1 does not.
                    if (arg.ToLower().Equals("/crashtestdummy"))
                    {
                        crashTest = true;
                    }
                    if (arg.ToLower().Equals("/quiet"))
                    {
                        QuietStartup = true;
                    }
                    if (arg.ToLower().Equals("/sims"))
                    {
                        SimsRun = true;
                    }
                    if (arg.ToLower().Equals("/nonesimsupload"))
                    {
                        NonSimsRun = true;
                    }
                    // Same rule as /config: the mapping name is the text after the first '=', e.g.
                    // "/mapping=Pupils" gives "Pupils".
                    if (arg.ToLower().StartsWith("/mapping"))
                    {
                        mappingName = arg.Substring(arg.IndexOf("=") + 1);
                    }
                    // The same substring rule applies here. A bare "/datafile" has no '=', so
                    // IndexOf returns -1, the substring starts at 0, and the file name becomes
                    // "/datafile" itself.
                    if (arg.ToLower().StartsWith("/datafile"))
                    {
                        importFileName = arg.Substring(arg.IndexOf("=") + 1);
                    }
                }

                // Logged after argument parsing, so the config location line already reflects any
                // /config override.
                LogFile.AddLog("Starting MIS:Sync " + Constants.MISSyncClientVerion.ToString(), LogFile.LogLevel.Info);
                LogFile.AddLog("ServerURL is " + Constants.wsurl, LogFile.LogLevel.Info);
                LogFile.AddLog("Config location is " + Constants.AppDataFilesLocation, LogFile.LogLevel.Info);
                LogFile.AddLog("Executing Framework is " + Environment.Version.ToString(), LogFile.LogLevel.Info);

                // Records which .NET Framework installations are present. Each subkey is opened
                // and closed straight away and only its name is logged. If the NDP key is missing,
                // "???" is logged instead.
                string regKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP";
                LogFile.AddLog("From the installed frameworks", LogFile.LogLevel.Info);
                RegistryKey root = Registry.LocalMachine.OpenSubKey(regKey);
                if (root != null)
                {
                    foreach (string name in root.GetSubKeyNames())
                    {
                        RegistryKey key = Registry.LocalMachine.OpenSubKey(regKey + "\\" + name);
                        if (key != null)
                            key.Close();
                        LogFile.AddLog(name, LogFile.LogLevel.Info);
                    }
                    root.Close();
                } else
                    LogFile.AddLog("???", LogFile.LogLevel.Info);


                /* Check the existence of all files required by MISSync, bail if something is missing */
                if (!Config.ValidFile())
                {
                    // With arguments, this throw happens while ShowGUI is still true, so even a
                    // /quiet run opens the window after logging. With no arguments, the finally
                    // block checks again and throws out of Main.
                    throw new ApplicationException("Bad config file");
                }

                // Runs only after the file has passed validation.
                Config.UpdateConfig();

                /* If we've been given arguments, and they include at least one of quiet, sims, nonesimsupload we shouldn't run the gui */
                if (args.Length > 0)
                {
                    // ShowGUI is already true at this point. The block below runs afterwards, so
                    // /config plus /quiet still ends with ShowGUI false.
                    if (ConfigChange) 
                        ShowGUI = true;

                    if (QuietStartup | SimsRun | NonSimsRun)
                    {
                        /* But before assuming manipulation, check GUI-less manipulation permission */
                        if (!Security.AllowGuilessOperation)
                        {
                            // ShowGUI is set before the throw, so after the error is logged the
                            // program opens the window instead of exiting.
                            ShowGUI = true;
                            throw new ApplicationException("Command lines passed without gui-less permissions set");
                        }
                        else
                            ShowGUI = false;
                    }
                    // Only these four flags count as recognised. A list holding only /mapping,
                    // /datafile, /crashtestdummy or unknown text lands here, and because ShowGUI
                    // stays true the window still opens; a lone /crashtestdummy reaches the crash
                    // test in Load this way.
                    if (!(QuietStartup | SimsRun | NonSimsRun | ConfigChange))
                    {
                        ShowGUI = true;
                        throw new ApplicationException("Unknown Command line passed");
                    }
                } else
                    ShowGUI = true;

                // This is reached with ShowGUI already false, so passing both switches ends the
                // program after logging and no window appears.
                if (SimsRun && NonSimsRun)
                    throw new ApplicationException("Invalid argument set.");

                if (SimsRun | NonSimsRun)
                {
                    /* We shall probably need login in gui-less mode, so get what we shall need */
                    string username = "";
                    string password = "";
                    // The stored unattended credentials come back through the ref parameters and
                    // are copied onto Security before Login is called with an empty argument.
                    Security.GetGUILessUserNameAndPassword(ref username, ref password);
                    Security.WebSiteUsername = username;
                    Security.WebsitePassword = password;
                    Security.WebSiteOrgID    = Security.GetOrgId();

                    // A failed login aborts the whole unattended run, and because ShowGUI is false
                    // no window follows.
                    if (Security.Login("") == false)
                        throw new ApplicationException("Invalid login");
                }

                // NonSimsRun needs both /mapping and /datafile. If either is missing nothing is
                // imported, and the program exits because ShowGUI is false.
                if (NonSimsRun && mappingName != "" && importFileName != "")
                {
                    // file import and upload
                    if ((Security.ModuleAllowance & ModuleIds.RollImport) == 0)
                        return;
                    // The return just above leaves Main when the RollImport bit is absent. The
                    // finally block still runs and logs the finish, and no window opens.
                    Mapping mapping;

                    try
                    {
                        // Any exception from the lookup, such as an unknown name, is replaced with
                        // this one message and the original details are lost.
                        mapping = Mappings.GetMappingByName(mappingName);
                    }
                    catch
                    {
                        throw new ApplicationException("Mapping name is invalid.");
                    }

                    Import import;
                    // An xls file is read from the worksheet named Sheet1, using the $ suffix that
                    // ODBC gives worksheet names. Any openAs value other than these three ends the
                    // run with an exception.
                    if (mapping.openAs == importType.xml)
                        import = new ImportXMLFile(mapping, importFileName, true);
                    else if (mapping.openAs == importType.csv)
                        import = new ImportODBCCSV(mapping, importFileName, true);
                    else if (mapping.openAs == importType.xls)
                        import = new ImportODBCXLS(mapping, importFileName, "Sheet1$", true);
                    else
                        throw new ApplicationException("Import type not supported by gui-less uploads.");

                    import.ImportData();
                    // Uploads only when the freshly imported data hashes differently from the
                    // stored hash, so rerunning on unchanged data sends nothing.
                    if (import.ReportHash != Sims.LoadReportHash())
                    {
                        Export export;
                        export = new ExportToWeb(Security.GetWebServiceCredentials().autoEmail, import.ImportedRows, true, import.DataSource);
                        // The new hash is stored only when the export call returns true and also
                        // reports success. After a failed upload the old hash stays in place, so
                        // the next run with the same data still sees a difference.
                        if (export.ExportTo() && export.ExportSuccess)
                            import.SaveReportHash();
                    }
                }

                // The report-based path also returns early without the RollImport bit, through the
                // same finally block.
                if (SimsRun) 
                {
                    // check allowance
                    if ((Security.ModuleAllowance & ModuleIds.RollImport) == 0)
                        return;
                    string mappingToUse = "";
                    // The report is refreshed before the credentials are read, and those
                    // credentials supply the report name and the default mapping.
                    Sims.UpdateSimsReport();
                    simsCredentials simsCredentials = Sims.GetSimsCredentials();
                    if ((simsCredentials.reportName == null) || (simsCredentials.reportName == ""))
                        throw new ApplicationException("Missing SIMS report.");
                    // A /mapping argument overrides the stored mapping. For example,
                    // "/mapping=Pupils" uses Pupils even if the stored credentials name a
                    // different mapping.
                    if (mappingName != "")
                        mappingToUse = mappingName;
                    else
                        mappingToUse = simsCredentials.mappingToUse;

                    if (mappingToUse == "")
                        throw new ApplicationException("No mapping to use.");

                    // Uses the same hash check and upload steps as the file path above, but the
                    // data comes from the report.
                    ImportXMLSims import = new ImportXMLSims(Mappings.GetMappingByName(mappingToUse), true);
                    import.ImportData();
                    if (import.ReportHash != Sims.LoadReportHash())
                    {
                        Export export;
                        export = new ExportToWeb(Security.GetWebServiceCredentials().autoEmail, import.ImportedRows, true, import.DataSource);
                        if (export.ExportTo() && export.ExportSuccess)
                            import.SaveReportHash();
                    }
                }


            }
            catch (Exception e)
            {
                // The error is logged and not rethrown, so control falls through to the ShowGUI
                // check.
                LogFile.AddLog(e);
            }
            finally
            {
                /* Check the existence of all files required by MISSync, bail if something is missing 
                    This may result in double posting but we have to cover the eventuality of catastrophic processing failure when arguments exist.
                    Additionally, processing with known-bad info is not a good idea, so we've got to force a double-gate
                    */
                if (args.Length == 0)
                {
                    // Only with no arguments: this throw happens inside a finally block that
                    // nothing outside catches, so it escapes Main and ends the process before any
                    // window opens. With arguments, the earlier check inside the try has already
                    // logged the problem.
                    if (!Config.ValidFile())
                    {
                        throw new ApplicationException("Bad config file");
                    }
                }
                // This runs on every path through the command-line phase, including the early
                // returns, but not when the check above throws.
                LogFile.AddLog("Finishing MIS:Sync commandline processor", LogFile.LogLevel.Info);
            }

            // False only after an unattended switch was accepted. Unattended runs, whether they
            // succeeded or failed, end here.
            if (ShowGUI == false)
                return;

            /* Capture any exception that would make us fall out of the program as a whole */
            try
            {
                // Registered before Application.Run so that exceptions on the UI thread go to
                // CustomExceptionHandler rather than to the catch below.
                Application.ThreadException += new ThreadExceptionEventHandler(new CustomExceptionHandler().OnThreadException);


                // Blocks until the main window closes. MISSyncMain_Load may close the window
                // straight after a refused login.
                Application.Run(new MISSyncMain());
            } 
            catch (Exception e)
            {
                // Handles exceptions that escape Application.Run. If a message loop is still
                // active the report is shown as a modal dialog; otherwise a new loop is started
                // with the report form as its main form.
                LogFile.AddLog(e);
                if (Application.MessageLoop == true)
                {
                    ErrorReporter ErrorReportingForm = new ErrorReporter(LogFile.LogHistory);
                    ErrorReportingForm.ShowDialog();
                }
                else
                {
                    Application.Run(new ErrorReporter(LogFile.LogHistory));
                }
            }
            finally
            {
                LogFile.AddLog("Finishing MIS:Sync GUI", LogFile.LogLevel.Info);
            }
        }

        private void MISSyncMain_Load(object sender, EventArgs e)
        {
            // The log line comes first, so the log history handed to the error reporter explains
            // the exception that follows.
            if (crashTest == true)
            {
                LogFile.AddLog("Crash test command line was used, dummy exception message should follow.", LogFile.LogLevel.Info);
                throw new Exception("CRASH TEST");
            }

            /* If section exists, and the server is overridden, inform the user that things won't be saved to the server, so they know what's going on */
            String wsUrl = ConfigurationSettings.AppSettings["ServerAddressOverride"];
            // If the override is null or empty the title stays plain. Any other value, even one
            // pointing at the live server, adds the test-mode suffix.
            if ((wsUrl != null) && (wsUrl != ""))
            {
                this.Text = this.Text + " - TEST MODE";
            }

            Login inLogin = new MISSync.Login();
            // Modal and owned by the main window, so nothing else can be used until the login
            // dialog closes.
            inLogin.ShowDialog(this);
  
            /* If there's no logged in session with the required login, it will show the login form again */
            if (inLogin.LoginAllowed == false)
            {
                // Closing the main form ends Application.Run, and the menus are never enabled.
                Close();
                return;
            }

            // Menus are enabled only after a successful login, and only from the allowance bits
            // that Security reports at that moment.
            EnableModules();

            if ((welcomeForm == null) || (welcomeForm.IsDisposed == true))
            {
                welcomeForm = new Welcome();
            }
            // InitializeComponent always sets IsMdiContainer, so in practice the welcome screen
            // always opens as a child window.
            if (this.IsMdiContainer == true)
            {
                 welcomeForm.MdiParent = this;
                 welcomeForm.Show();
            }
        }

        /// <summary>
        /// Copies Constants.StaffTemplateFile to the chosen path, replacing any existing file
        /// there. A failure of any kind, such as a missing source or a denied write, shows one
        /// generic message.
        /// </summary>
        private void createTemplateFileMenuItem_Click(object sender, EventArgs e)
        {
            saveFileDialog.CheckFileExists = false;
            saveFileDialog.Filter = "Excel files (*.xls)|*.xls";
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    File.Copy(Constants.StaffTemplateFile, saveFileDialog.FileName,true);
                }
                catch
                {
                    MessageBox.Show("Unable to create template file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }

        /// <summary>
        /// Brings back the welcome screen, rebuilding it if the user had closed it.
        /// </summary>
        private void homeScreenMenuItem_Click(object sender, EventArgs e)
        {

            if ((welcomeForm == null) || (welcomeForm.IsDisposed == true))
            {
                welcomeForm = new Welcome();
            }
            welcomeForm.MdiParent = this;
            welcomeForm.Show();
            welcomeForm.BringToFront();
        }


        private void exitMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Every setting is reassigned on each click because the same window serves auto update
        /// too. Opening manual update while auto update is open switches that window to manual
        /// mode.
        /// </summary>
        private void pupilManualUpdateMenuItem_Click(object sender, EventArgs e)
        {
            if ((ImportForm == null) || (ImportForm.IsDisposed == true))
            {
                ImportForm = new MisImport();
            }
            ImportForm.MdiParent = this;
            ImportForm.AutomaticUpload = false;
            ImportForm.IsPupilImport = true;
            ImportForm.WindowTitle = "Pupil Import";
            ImportForm.DinerTypeToImport = DinerTypes.pupil;
            ImportForm.Show();
            ImportForm.BringToFront();

        }

        private void pupilAutoUpdateMenuItem_Click(object sender, EventArgs e)
        {
            if ((ImportForm == null) || (ImportForm.IsDisposed == true))
            {
                ImportForm = new MisImport();
            }
            ImportForm.MdiParent = this;
            ImportForm.AutomaticUpload = true;
            ImportForm.IsPupilImport = true;
            ImportForm.WindowTitle = "Pupil Import";
            ImportForm.DinerTypeToImport = DinerTypes.pupil;
            ImportForm.Show();
            ImportForm.BringToFront();
        }


        private void pupilAttendanceMenuItem_Click(object sender, EventArgs e)
        {
            if ((pupilAttendanceForm == null) || (pupilAttendanceForm.IsDisposed == true))
            {
                pupilAttendanceForm = new PupilAttendance();
            }
            pupilAttendanceForm.MdiParent = this;
            pupilAttendanceForm.Show();
            pupilAttendanceForm.BringToFront();
        }

        /// <summary>
        /// IsPupilImport false is what tells this window apart from the pupil import.
        /// DinerTypeToImport is still pupil.
        /// </summary>
        private void preadsManualUpdateMenuItem_Click(object sender, EventArgs e)
        {
            if ((PreadImportForm == null) || (PreadImportForm.IsDisposed == true))
            {
                PreadImportForm = new MisImport();
            }
            PreadImportForm.MdiParent = this;
            PreadImportForm.AutomaticUpload = false;
            PreadImportForm.IsPupilImport = false;
            PreadImportForm.WindowTitle = "Preadmission Import";
            PreadImportForm.DinerTypeToImport = DinerTypes.pupil;
            PreadImportForm.Show();
            PreadImportForm.BringToFront();
        }

        private void preadsAutoUpdateMenuItem_Click(object sender, EventArgs e)
        {
            if ((PreadImportForm == null) || (PreadImportForm.IsDisposed == true))
            {
                PreadImportForm = new MisImport();
            }
            PreadImportForm.MdiParent = this;
            PreadImportForm.AutomaticUpload = true;
            PreadImportForm.IsPupilImport = false;
            PreadImportForm.WindowTitle = "Preadmission Import";
            PreadImportForm.DinerTypeToImport = DinerTypes.pupil;
            PreadImportForm.Show();
            PreadImportForm.BringToFront();
        }

        /// <summary>
        /// Staff, visitor, others, mapping, settings and log windows all follow the same
        /// reuse-or-rebuild pattern, so each one has at most one open instance.
        /// </summary>
        private void staffManageMenuItem_Click(object sender, EventArgs e)
        {
            if ((staffManagerForm == null) || (staffManagerForm.IsDisposed == true))
            {
                staffManagerForm = new StaffManager();
            }
            staffManagerForm.MdiParent = this;
            staffManagerForm.Show();
            staffManagerForm.BringToFront();
        }

        private void staffAttendanceMenuItem_Click(object sender, EventArgs e)
        {
            if ((staffAttendanceForm == null) || (staffAttendanceForm.IsDisposed == true))
            {
                staffAttendanceForm = new StaffAttendance();
            }
            staffAttendanceForm.MdiParent = this;
            staffAttendanceForm.Show();
            staffAttendanceForm.BringToFront();
        }

        private void visitorsManageMenuItem_Click(object sender, EventArgs e)
        {
            if ((visitorsAttendanceForm == null) || (visitorsAttendanceForm.IsDisposed == true))
            {
                visitorsAttendanceForm = new VisitorsManager();
            }
            visitorsAttendanceForm.MdiParent = this;
            visitorsAttendanceForm.Show();
            visitorsAttendanceForm.BringToFront();
        }

        private void othersManageMenuItem_Click(object sender, EventArgs e)
        {
            if ((othersAttendanceForm == null) || (othersAttendanceForm.IsDisposed == true))
            {
                othersAttendanceForm = new OthersManager();
            }
            othersAttendanceForm.MdiParent = this;
            othersAttendanceForm.Show();
            othersAttendanceForm.BringToFront();
        }



        private void createMappingMenuItem_Click(object sender, EventArgs e)
        {
            if ((mapEditForm == null) || (mapEditForm.IsDisposed == true))
            {
                mapEditForm = new MapEdit();
            }
            mapEditForm.MdiParent = this;
            mapEditForm.Show();
            mapEditForm.BringToFront();
        }

        private void optionsMenuItem_Click(object sender, EventArgs e)
        {
            if ((optionsForm == null) || (optionsForm.IsDisposed == true))
            {
                optionsForm = new Settings();
            }
            optionsForm.MdiParent = this;
            optionsForm.Show();
            optionsForm.BringToFront();
        }

        private void logFilesMenuItem_Click(object sender, EventArgs e)
        {
            if ((logFilesViewerForm == null) || (logFilesViewerForm.IsDisposed == true))
            {
                logFilesViewerForm = new LogViewer();
            }
            logFilesViewerForm.MdiParent = this;
            logFilesViewerForm.Show();
            logFilesViewerForm.BringToFront();
        }

        private void onlineHelpMenuItem_Click(object sender, EventArgs e)
        {
            // The help address comes from app settings; an empty or missing value makes
            // Process.Start fail on the UI thread. Mono opens no address itself, so off Windows
            // xdg-open is asked to.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                Process.Start(ConfigurationSettings.AppSettings["HelpPageAddress"]);
            else
                Process.Start("xdg-open", ConfigurationSettings.AppSettings["HelpPageAddress"]);
        }

        /// <summary>
        /// The year shown is taken from the system clock each time the box is opened.
        /// </summary>
        private void aboutMenuItem_Click(object sender, EventArgs e)
        {
            MessageBox.Show("AltaNix MIS:Sync " + Constants.MISSyncClientVerion.ToString() + " \n (c) AltaNix " + DateTime.Now.Year, "About", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Items outside the allowance checks are always enabled. For example, an allowance with
        /// only PreadImport set leaves Pupils, Staff, Visitors and Others disabled. It enables
        /// Pre-admissions manual update, and auto update only for a non-local MisSystems.SIMS
        /// login. Tools is always enabled, but Create a mapping needs RollImport with
        /// MisSystems.Other.
        /// </summary>
        private void EnableModules()
        {
            createTemplateFileMenuItem.Enabled = true;
            toolsMenuItem.Enabled = true;
            optionsMenuItem.Enabled = true;
            helpMenuItem.Enabled = true;
            aboutMenuItem.Enabled = true;
            windowMenuItem.Enabled = true;
            logFilesMenuItem.Enabled = true;

            ModuleIds mAllowance = Security.ModuleAllowance;

            // Attendance turns on both parent menus too. The pupil and staff update or manage
            // entries under them stay off unless RollImport is also set.
            if ((Security.ModuleAllowance & ModuleIds.AttendanceImport) > 0)
            {
                /* Manual  */
                pupilsMenuItem.Enabled = true;
                pupilAttendanceMenuItem.Enabled = true;
                staffMenuItem.Enabled = true;
                staffAttendanceMenuItem.Enabled = true;
            }
            if ((Security.ModuleAllowance & ModuleIds.RollImport) > 0)
            {
                pupilsMenuItem.Enabled = true;
                pupilManualUpdateMenuItem.Enabled = true;
                // Auto update needs the selected MIS to be MisSystems.SIMS and the login not to be
                // local. The same rule applies to pre-admissions below.
                if ((Security.MisSelection == MisSystems.SIMS) && (Security.LoginIsLocal == false))
                {
                    pupilAutoUpdateMenuItem.Enabled = true;
                }

                // Mappings can be created only when the MIS is MisSystems.Other, the same case the
                // file import path uses a mapping for.
                if (Security.MisSelection == MisSystems.Other)
                {
                    createMappingMenuItem.Enabled = true;
                }
                staffMenuItem.Enabled = true;
                staffManageMenuItem.Enabled = true;
                visitorsMenuItem.Enabled = true;
                visitorsManageMenuItem.Enabled = true;
                othersMenuItem.Enabled = true;
                othersManageMenuItem.Enabled = true;
            }

            if ((Security.ModuleAllowance & ModuleIds.PreadImport) > 0)
            {
                preadsMenuItem.Enabled = true;
                preadsManualUpdateMenuItem.Enabled = true;
                if ((Security.MisSelection == MisSystems.SIMS) && (Security.LoginIsLocal == false))
                {
                    preadsAutoUpdateMenuItem.Enabled = true;
                }
            }

        }
        #endregion
        /* Exception Handling stuff that handles gui exceptions ONLY */
        internal class CustomExceptionHandler
        {
            /// <summary>
            /// Logs the exception and shows the report dialog. If either step throws, that failure
            /// is logged too, and an error while logging it is swallowed so nothing escapes this
            /// handler.
            /// </summary>
            public void OnThreadException(object sender, ThreadExceptionEventArgs t)
            {
                try
                {
                    LogFile.AddLog(t.Exception);
                    ErrorReporter ErrorReportingForm = new ErrorReporter(LogFile.LogHistory);
                    ErrorReportingForm.ShowDialog();
                }
                catch (Exception f)
                {
                    try
                    {
                        LogFile.AddLog(f);
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    // Runs whether or not the report was shown, so any unhandled exception on the
                    // UI thread ends the program after the report.
                    Application.Exit();
                }
            }
        }

    }

}
