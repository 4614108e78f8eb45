/*
 * Shows a maximized welcome form that has no control box, a read-only rich-text help panel, the
 * current login and proxy settings, and the results of live connection tests. Loading fills the
 * version label and the help text, then starts a one-second timer. The timer's first tick turns
 * itself off and calls SetScreenInfo, so the settings labels and tests are filled in once, after
 * Load has returned. SetScreenInfo reads values from the MISSyncCore configuration classes and
 * runs a web connection test. For one MIS selection it also runs an MIS test, and each result is
 * appended to the connections text box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace MISSync
{
	public class Welcome : Form
	{
		#region Variables
		private RichTextBox			homeBlerbLabel;
		private PictureBox			ppLogoPictureBox;
		private Label				versionLabel;
		private GroupBox loginGroupBox;
		private Label loginOrgIdLabel;
		private Label loginUserNameLabel;
		private GroupBox proxyGroupBox;
		private Label proxyUrlLabel;
		private Label proxyUserNameLabel;
		private Label proxyPortLabel;
		private GroupBox connectionsGroupBox;
		private TextBox connectionTestTextBox;
		/// <summary>
		/// One-shot delay: enabled at the end of Welcome_Load and disabled again by its own first
		/// tick.
		/// </summary>
		private Timer diagsTimer;
		/// <summary>
		/// Owns diagsTimer, because the timer is constructed with this container, so disposing it
		/// in Dispose also releases the timer.
		/// </summary>
		private IContainer components;
		#endregion 
    
		#region Constructor

		public Welcome()
		{
			InitializeComponent();
		}
		#endregion //Constructor

		#region Dispose

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion //Dispose

		#region InitializeComponent

		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Welcome));
            this.homeBlerbLabel = new System.Windows.Forms.RichTextBox();
            this.ppLogoPictureBox = new System.Windows.Forms.PictureBox();
            this.versionLabel = new System.Windows.Forms.Label();
            this.loginGroupBox = new System.Windows.Forms.GroupBox();
            this.loginOrgIdLabel = new System.Windows.Forms.Label();
            this.loginUserNameLabel = new System.Windows.Forms.Label();
            this.proxyGroupBox = new System.Windows.Forms.GroupBox();
            this.proxyPortLabel = new System.Windows.Forms.Label();
            this.proxyUrlLabel = new System.Windows.Forms.Label();
            this.proxyUserNameLabel = new System.Windows.Forms.Label();
            this.connectionsGroupBox = new System.Windows.Forms.GroupBox();
            this.connectionTestTextBox = new System.Windows.Forms.TextBox();
            this.diagsTimer = new System.Windows.Forms.Timer(this.components);
            this.loginGroupBox.SuspendLayout();
            this.proxyGroupBox.SuspendLayout();
            this.connectionsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // homeBlerbLabel
            // 
            this.homeBlerbLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.homeBlerbLabel.BackColor = System.Drawing.Color.White;
            this.homeBlerbLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.homeBlerbLabel.Cursor = System.Windows.Forms.Cursors.Default;
            this.homeBlerbLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.homeBlerbLabel.ForeColor = System.Drawing.SystemColors.WindowText;
            this.homeBlerbLabel.Location = new System.Drawing.Point(464, 24);
            this.homeBlerbLabel.Name = "homeBlerbLabel";
            this.homeBlerbLabel.ReadOnly = true;
            this.homeBlerbLabel.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.homeBlerbLabel.Size = new System.Drawing.Size(328, 216);
            this.homeBlerbLabel.TabIndex = 4;
            this.homeBlerbLabel.Text = "Welcome to AltaNix MIS:Sync";
            // 
            // ppLogoPictureBox
            // 
            this.ppLogoPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ppLogoPictureBox.BackColor = System.Drawing.Color.Transparent;
            this.ppLogoPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("ppLogoPictureBox.Image")));
            this.ppLogoPictureBox.Location = new System.Drawing.Point(624, 256);
            this.ppLogoPictureBox.Name = "ppLogoPictureBox";
            this.ppLogoPictureBox.Size = new System.Drawing.Size(176, 112);
            this.ppLogoPictureBox.TabIndex = 5;
            this.ppLogoPictureBox.TabStop = false;
            // 
            // versionLabel
            // 
            this.versionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.versionLabel.Location = new System.Drawing.Point(624, 368);
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.Size = new System.Drawing.Size(176, 16);
            this.versionLabel.TabIndex = 6;
            // 
            // loginGroupBox
            // 
            this.loginGroupBox.Controls.Add(this.loginOrgIdLabel);
            this.loginGroupBox.Controls.Add(this.loginUserNameLabel);
            this.loginGroupBox.Location = new System.Drawing.Point(16, 16);
            this.loginGroupBox.Name = "loginGroupBox";
            this.loginGroupBox.Size = new System.Drawing.Size(224, 152);
            this.loginGroupBox.TabIndex = 12;
            this.loginGroupBox.TabStop = false;
            this.loginGroupBox.Text = "Login";
            // 
            // loginOrgIdLabel
            // 
            this.loginOrgIdLabel.Location = new System.Drawing.Point(16, 56);
            this.loginOrgIdLabel.Name = "loginOrgIdLabel";
            this.loginOrgIdLabel.Size = new System.Drawing.Size(200, 40);
            this.loginOrgIdLabel.TabIndex = 10;
            // 
            // loginUserNameLabel
            // 
            this.loginUserNameLabel.Location = new System.Drawing.Point(16, 24);
            this.loginUserNameLabel.Name = "loginUserNameLabel";
            this.loginUserNameLabel.Size = new System.Drawing.Size(200, 23);
            this.loginUserNameLabel.TabIndex = 9;
            // 
            // proxyGroupBox
            // 
            this.proxyGroupBox.Controls.Add(this.proxyPortLabel);
            this.proxyGroupBox.Controls.Add(this.proxyUrlLabel);
            this.proxyGroupBox.Controls.Add(this.proxyUserNameLabel);
            this.proxyGroupBox.Location = new System.Drawing.Point(248, 16);
            this.proxyGroupBox.Name = "proxyGroupBox";
            this.proxyGroupBox.Size = new System.Drawing.Size(200, 152);
            this.proxyGroupBox.TabIndex = 13;
            this.proxyGroupBox.TabStop = false;
            this.proxyGroupBox.Text = "Proxy";
            // 
            // proxyPortLabel
            // 
            this.proxyPortLabel.Location = new System.Drawing.Point(16, 120);
            this.proxyPortLabel.Name = "proxyPortLabel";
            this.proxyPortLabel.Size = new System.Drawing.Size(176, 23);
            this.proxyPortLabel.TabIndex = 14;
            // 
            // proxyUrlLabel
            // 
            this.proxyUrlLabel.Location = new System.Drawing.Point(16, 56);
            this.proxyUrlLabel.Name = "proxyUrlLabel";
            this.proxyUrlLabel.Size = new System.Drawing.Size(176, 56);
            this.proxyUrlLabel.TabIndex = 13;
            // 
            // proxyUserNameLabel
            // 
            this.proxyUserNameLabel.Location = new System.Drawing.Point(16, 24);
            this.proxyUserNameLabel.Name = "proxyUserNameLabel";
            this.proxyUserNameLabel.Size = new System.Drawing.Size(176, 23);
            this.proxyUserNameLabel.TabIndex = 12;
            // 
            // connectionsGroupBox
            // 
            this.connectionsGroupBox.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left));
            this.connectionsGroupBox.Controls.Add(this.connectionTestTextBox);
            this.connectionsGroupBox.Location = new System.Drawing.Point(16, 176);
            this.connectionsGroupBox.Name = "connectionsGroupBox";
            this.connectionsGroupBox.Size = new System.Drawing.Size(432, 200);
            this.connectionsGroupBox.TabIndex = 14;
            this.connectionsGroupBox.TabStop = false;
            this.connectionsGroupBox.Text = "Connections";
            // 
            // connectionTestTextBox
            // 
            this.connectionTestTextBox.Anchor = (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.connectionTestTextBox.Location = new System.Drawing.Point(16, 24);
            this.connectionTestTextBox.Multiline = true;
            this.connectionTestTextBox.Name = "connectionTestTextBox";
            this.connectionTestTextBox.ReadOnly = true;
            this.connectionTestTextBox.Size = new System.Drawing.Size(400, 168);
            this.connectionTestTextBox.TabIndex = 0;
            this.connectionTestTextBox.Text = "";
            // 
            // diagsTimer
            // 
            this.diagsTimer.Interval = 1000;
            this.diagsTimer.Tick += new System.EventHandler(this.diagsTimer_Tick);
            // 
            // Welcome
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(808, 390);
            this.ControlBox = false;
            this.Controls.Add(this.connectionsGroupBox);
            this.Controls.Add(this.proxyGroupBox);
            this.Controls.Add(this.loginGroupBox);
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.ppLogoPictureBox);
            this.Controls.Add(this.homeBlerbLabel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Welcome";
            this.Text = "Welcome";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.Welcome_Load);
            this.loginGroupBox.ResumeLayout(false);
            this.proxyGroupBox.ResumeLayout(false);
            this.connectionsGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion //InitializeComponent

		#region WelcomeLoad

		private void Welcome_Load(object sender, EventArgs e)
		{
			// Shows the client version constant through ToString, so the label reads exactly as
			// that value formats itself.
			versionLabel.Text = MISSyncCore.Configuration.Constants.MISSyncClientVerion.ToString();

            string text = "";
            // The help text is built as a raw RTF document and assigned to Rtf, not Text, so the
            // font table, colour table and paragraph groups are parsed as formatting. The final
            // closing brace balances the opening group, and malformed RTF can make the Rtf
            // assignment fail.
            text = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang2057{\\fonttbl{\\f0\\froman\\fprq2\\fcharset0 Times New Roman;}{\\f1\\fswiss\\fcharset0 Arial;}{\\f2\\fnil\\fcharset2 Symbol;}}";
            text += "{\\colortbl ;\\red0\\green0\\blue255;}";
			text += "{\\*\\generator Msftedit 5.41.15.1515;}\\viewkind4\\uc1\\pard\\lang1023\\f0\\fs24";
            text += "MIS:Sync lets you transfer pupil data from your MIS system (SIMS, RM, Pearson-Phoenix, Serco and others) to AltaNix online.\\par ";
			text += "\\par ";
			text += "It is important that you regularly synchronise to ensure that AltaNix has a record of any change such as new starters, leavers, changes to FSM entitlement, special dietary requirements etc. \\par ";
			text += "\\par ";
			text += "All of this information impacts both AltaNix accounts and the information accessible at till level on your cashless catering system if you have one.\\par ";
			text += "\\par ";
			text += "MIS:Sync is used to manage:\\par ";
			text += "\\par ";
			// Each bulleted block opens with a \pard group that sets list indentation. The
			// following item lines reuse that setting until the \pard\par after the block resets
			// paragraph formatting.
			text += "\\pard{\\pntext\\f2\\'B7\\tab}{\\*\\pn\\pnlvlblt\\pnf2\\pnindent0{\\pntxtb\\'B7}}\\fi-720\\li720 Pupils \\par ";
			text += "{\\pntext\\f2\\'B7\\tab}Staff\\par ";
			text += "{\\pntext\\f2\\'B7\\tab}Visitors and others \\par ";
			text += "\\pard\\par ";
			text += "If MIS:Sync stops working please check the following:\\par ";
			text += "\\par ";
			text += "\\pard{\\pntext\\f2\\'B7\\tab}{\\*\\pn\\pnlvlblt\\pnf2\\pnindent0{\\pntxtb\\'B7}}\\fi-720\\li720 The machine you are working on is connected to the internet\\par ";
			text += "{\\pntext\\f2\\'B7\\tab}There have been no changes to your firewall or proxy settings\\par ";
			text += "{\\pntext\\f2\\'B7\\tab}The AltaNix logins on the first screen are correct\\par ";
            text += "{\\pntext\\f2\\'B7\\tab}If applicable your MIS logins are correct in Tools>MIS\\par ";
			text += "\\pard\\par ";
			text += "If you experience any problems please email:\\par ";
			text += "support@mis-sync-vendor.example\\par ";
			text += "\\lang2057\\f1\\fs20\\par ";
			text += "} ";
			homeBlerbLabel.Rtf = text;

            // Starting the timer here, instead of calling SetScreenInfo directly, lets Load finish
            // first. The tests then run on the UI thread about 1000 ms later.
            diagsTimer.Enabled = true;
		}
		#endregion //WelcomeLoad

		#region DiagsTimerTick

		private void diagsTimer_Tick(object sender, EventArgs e)
		{
			// Disabled before doing the work so the tick fires only once. Left enabled, the
			// connection tests would rerun every second.
			diagsTimer.Enabled = false;
			SetScreenInfo();
		}

        private void SetScreenInfo()
        {
            // A local login has no organisation to show, so the org label is blanked rather than
            // left with earlier text.
            if (MISSyncCore.Configuration.Security.LoginIsLocal)
            {
                loginUserNameLabel.Text = "Login is local";
                loginOrgIdLabel.Text = "";
            }
            else
            {
                loginUserNameLabel.Text = "Logged in as " + MISSyncCore.Configuration.Security.GetUserName();
                loginOrgIdLabel.Text = "Logged into " + MISSyncCore.Configuration.Security.GetOrgId();
            }


            // Three display cases follow: no proxy, proxy taken from system browser settings with
            // address and port blanked, or explicit username, address and port shown as stored.
            MISSyncCore.Configuration.proxyCredentials proxyValues = MISSyncCore.Configuration.Security.GetProxyCredentials();

            if (proxyValues.useProxy)
            {
                if (proxyValues.useIESettings)
                {
                    proxyUserNameLabel.Text = "Using Internet Explorer settings";
                    proxyUrlLabel.Text = "";
                    proxyPortLabel.Text = "";
                }
                else
                {
                    proxyUserNameLabel.Text = proxyValues.proxyUsername;
                    proxyUrlLabel.Text = proxyValues.proxyAddress;
                    proxyPortLabel.Text = proxyValues.proxyPort;
                }
            }
            else
            {
                proxyUserNameLabel.Text = "Not using a proxy";
                proxyUrlLabel.Text = "";
                proxyPortLabel.Text = "";
            }

            // Cleared so each run starts empty; every later step only appends with +=.
            connectionTestTextBox.Text = "";

            string serverPath;

            try
            {
                // The result is a bit set. Bit value 1 means failure and is checked first, so 3
                // still reports failure. Otherwise value 2 means connected, and value 4 picks the
                // credentials message: 6 gives connected and authenticated, 2 gives connected with
                // invalid credentials. A value with neither 1 nor 2 set, such as 0 or 4, leaves
                // the box empty.
                int resultState = MISSyncCore.Configuration.Etc.TestWebConnection(
                        MISSyncCore.Configuration.Security.WebSiteUsername,
                        MISSyncCore.Configuration.Security.WebsitePassword,
                        MISSyncCore.Configuration.Security.WebSiteOrgID,
                        proxyValues.useProxy,
                        proxyValues.useIESettings,
                        proxyValues.proxyUsername,
                        proxyValues.proxyPassword,
                        proxyValues.proxyAddress,
                        proxyValues.proxyPort);
                if ((resultState & 1) > 0)
                {
                    connectionTestTextBox.Text = "A connection could not be established to AltaNix with these settings";
                }
                else if ((resultState & 2) > 0)
                {
                    connectionTestTextBox.Text = "A connection to AltaNix was established with these settings,";

                    if ((resultState & 4) > 0)
                    {
                        connectionTestTextBox.Text += " Your username and password were correctly authenticated";
                    }
                    else
                    {
                        connectionTestTextBox.Text += " Your username and/or password were invalid";
                    }
                }
            }
            catch
            {
                // Any exception from the test gives the same text as the failure bit, so the two
                // cases look identical on screen.
                connectionTestTextBox.Text = "A connection could not be established to AltaNix with these settings";
            }

            // The MIS test runs only for the SIMS member of MisSystems; other selections append
            // nothing here. Under a local login the test is skipped and a note is appended
            // instead.
            if (MISSyncCore.Configuration.Security.MisSelection == MISSyncCore.Configuration.MisSystems.SIMS)
            {
                if (!MISSyncCore.Configuration.Security.LoginIsLocal)
                {

                    MISSyncCore.Configuration.simsCredentials simsValues = MISSyncCore.Configuration.Sims.GetSimsCredentials();
                    // The result is matched against four named members; any other value falls
                    // through to the generic error line.
                    MISSyncCore.Configuration.simsConnectionTestResults testResult = MISSyncCore.Configuration.Sims.TestSimsConnection(simsValues.username, simsValues.password, simsValues.installationPath, simsValues.useTrustedLogin, simsValues.serverName, simsValues.databaseName);

                    if (testResult == MISSyncCore.Configuration.simsConnectionTestResults.loginSuccessful)
                    {
                        connectionTestTextBox.Text += "\r\n\r\nSuccessfully connected to SIMS with your current settings";
                    }
                    else if (testResult == MISSyncCore.Configuration.simsConnectionTestResults.badUsernameOrPassword)
                    {
                        connectionTestTextBox.Text += "\r\n\r\nCould not connect to SIMS with your current username and/or password";
                    }
                    else if (testResult == MISSyncCore.Configuration.simsConnectionTestResults.trustedAuthenticationNotAccepted)
                    {
                        connectionTestTextBox.Text += "\r\n\r\nCould not connect to SIMS with your current trusted user account";
                    }
                    else if (testResult == MISSyncCore.Configuration.simsConnectionTestResults.badSimsPath)
                    {
                        connectionTestTextBox.Text += "\r\n\r\nCould not locate SIMS with your current settings";
                    }
                    else
                    {
                        connectionTestTextBox.Text += "\r\n\r\nAn error occured when attempting to test SIMS connection";
                    }

                }
                else
                {
                    connectionTestTextBox.Text += "\r\n\r\nCannot test MIS connection in local login";
                }
            }

            // Read from the application config file. A null value (key absent) or an empty string
            // adds nothing; otherwise the override address is appended as the last line.
            serverPath = System.Configuration.ConfigurationSettings.AppSettings["ServerAddressOverride"];
            if (serverPath != null && serverPath != "")
            {
                connectionTestTextBox.Text += "\r\n\r\nTest mode server is " + serverPath;
            }
        }
        #endregion //DiagsTimerTick
    }
}
