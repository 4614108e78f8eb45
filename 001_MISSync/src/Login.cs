/*
 * Login window where the user picks Local mode or Live mode. Local logs in without web
 * credentials. Live first tests a web connection with the entered username, password, organisation
 * ID and proxy settings, then does a real login. Load fills the MIS list and pre-fills remembered
 * values from Security. Continue writes the choices and credentials into Security and Etc. In
 * Local mode the form closes after Continue whatever the result; in Live mode it closes only on a
 * successful login. The caller reads LoginAllowed once the form has closed.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Configuration;
using System.ComponentModel;
using System.Windows.Forms;

using MISSyncCore;
using MISSyncCore.Configuration;
using MISSync.UIBits;

namespace MISSync
{
	/// <summary>
	/// Form to allow the user to select the type of MIS, and log into the system.
	/// </summary>
	public class Login : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.Label localInfoLabel;
		private System.Windows.Forms.RadioButton liveRadioButton;
		private System.Windows.Forms.RadioButton localRadioButton;
		private System.Windows.Forms.TextBox passwordTextBox;
		private System.Windows.Forms.TextBox orgIdTextBox;
		private System.Windows.Forms.TextBox userNameTextBox;
		private System.Windows.Forms.Label orgIdLabel;
		private System.Windows.Forms.Label passwordLabel;
		private System.Windows.Forms.Label userNameLabel;
		private System.Windows.Forms.Label misSystemInfoLabel;
		private System.Windows.Forms.ComboBox misSystemSelection;
		private System.Windows.Forms.Button continueButton;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.Label versionLabel;
		private System.Windows.Forms.CheckBox saveUserNameCheckBox;
		private System.Windows.Forms.CheckBox savePasswordCheckBox;
		private System.Windows.Forms.PictureBox ppLogoPictureBox;
		private MISSync.UIBits.ProxySettings proxySettings;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Reset to false on Load and set only by Continue.
		/// </summary>
		private bool loginAllowed;

		/// <summary>
		/// [get] Returns true if the user has clicked Continue with a good login.
		/// </summary>
		public bool LoginAllowed	{   get { return loginAllowed; } }

		/// <summary>
		/// Constructor for the Login form
		/// </summary>
		public Login()
		{
			InitializeComponent();
		}

		#region Windows Generated Code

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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		/// <exclude/>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Login));
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.ppLogoPictureBox = new System.Windows.Forms.PictureBox();
			this.savePasswordCheckBox = new System.Windows.Forms.CheckBox();
			this.saveUserNameCheckBox = new System.Windows.Forms.CheckBox();
			this.versionLabel = new System.Windows.Forms.Label();
			this.localInfoLabel = new System.Windows.Forms.Label();
			this.liveRadioButton = new System.Windows.Forms.RadioButton();
			this.localRadioButton = new System.Windows.Forms.RadioButton();
			this.passwordTextBox = new System.Windows.Forms.TextBox();
			this.orgIdTextBox = new System.Windows.Forms.TextBox();
			this.userNameTextBox = new System.Windows.Forms.TextBox();
			this.orgIdLabel = new System.Windows.Forms.Label();
			this.passwordLabel = new System.Windows.Forms.Label();
			this.userNameLabel = new System.Windows.Forms.Label();
			this.misSystemInfoLabel = new System.Windows.Forms.Label();
			this.misSystemSelection = new System.Windows.Forms.ComboBox();
			this.continueButton = new System.Windows.Forms.Button();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.proxySettings = new MISSync.UIBits.ProxySettings();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ppLogoPictureBox)).BeginInit();
			this.tabPage2.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Location = new System.Drawing.Point(8, 8);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(336, 484);
			this.tabControl1.TabIndex = 10;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.ppLogoPictureBox);
			this.tabPage1.Controls.Add(this.savePasswordCheckBox);
			this.tabPage1.Controls.Add(this.saveUserNameCheckBox);
			this.tabPage1.Controls.Add(this.versionLabel);
			this.tabPage1.Controls.Add(this.localInfoLabel);
			this.tabPage1.Controls.Add(this.liveRadioButton);
			this.tabPage1.Controls.Add(this.localRadioButton);
			this.tabPage1.Controls.Add(this.passwordTextBox);
			this.tabPage1.Controls.Add(this.orgIdTextBox);
			this.tabPage1.Controls.Add(this.userNameTextBox);
			this.tabPage1.Controls.Add(this.orgIdLabel);
			this.tabPage1.Controls.Add(this.passwordLabel);
			this.tabPage1.Controls.Add(this.userNameLabel);
			this.tabPage1.Controls.Add(this.misSystemInfoLabel);
			this.tabPage1.Controls.Add(this.misSystemSelection);
			this.tabPage1.Controls.Add(this.continueButton);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(328, 458);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Login";
			// 
			// ppLogoPictureBox
			// 
			this.ppLogoPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("ppLogoPictureBox.Image")));
			this.ppLogoPictureBox.Location = new System.Drawing.Point(237, 3);
			this.ppLogoPictureBox.Name = "ppLogoPictureBox";
			this.ppLogoPictureBox.Size = new System.Drawing.Size(88, 56);
			this.ppLogoPictureBox.TabIndex = 24;
			this.ppLogoPictureBox.TabStop = false;
			// 
			// savePasswordCheckBox
			// 
			this.savePasswordCheckBox.Enabled = false;
			this.savePasswordCheckBox.Location = new System.Drawing.Point(128, 286);
			this.savePasswordCheckBox.Name = "savePasswordCheckBox";
			this.savePasswordCheckBox.Size = new System.Drawing.Size(160, 24);
			this.savePasswordCheckBox.TabIndex = 23;
			this.savePasswordCheckBox.Text = "Remember my password";
			// 
			// saveUserNameCheckBox
			// 
			this.saveUserNameCheckBox.Location = new System.Drawing.Point(128, 230);
			this.saveUserNameCheckBox.Name = "saveUserNameCheckBox";
			this.saveUserNameCheckBox.Size = new System.Drawing.Size(168, 24);
			this.saveUserNameCheckBox.TabIndex = 22;
			this.saveUserNameCheckBox.Text = "Remember my username";
			this.saveUserNameCheckBox.CheckedChanged += new System.EventHandler(this.saveUserNameCheckBox_CheckedChanged);
			// 
			// versionLabel
			// 
			this.versionLabel.Location = new System.Drawing.Point(223, 423);
			this.versionLabel.Name = "versionLabel";
			this.versionLabel.Size = new System.Drawing.Size(100, 16);
			this.versionLabel.TabIndex = 21;
			// 
			// localInfoLabel
			// 
			this.localInfoLabel.Location = new System.Drawing.Point(16, 84);
			this.localInfoLabel.Name = "localInfoLabel";
			this.localInfoLabel.Size = new System.Drawing.Size(264, 56);
			this.localInfoLabel.TabIndex = 20;
			this.localInfoLabel.Text = "You will not be able to use many of the functions of MIS:Sync but you can import" +
				" and export data to and from files on your PC. This may be useful if you lose in" +
				"ternet or MIS connection.";
			// 
			// liveRadioButton
			// 
			this.liveRadioButton.Checked = true;
			this.liveRadioButton.Location = new System.Drawing.Point(8, 164);
			this.liveRadioButton.Name = "liveRadioButton";
			this.liveRadioButton.Size = new System.Drawing.Size(304, 24);
			this.liveRadioButton.TabIndex = 2;
			this.liveRadioButton.TabStop = true;
			this.liveRadioButton.Text = "Live: Please login using your AltaNix credentials";
			this.liveRadioButton.CheckedChanged += new System.EventHandler(this.liveRadioButton_CheckedChanged);
			// 
			// localRadioButton
			// 
			this.localRadioButton.Location = new System.Drawing.Point(8, 52);
			this.localRadioButton.Name = "localRadioButton";
			this.localRadioButton.Size = new System.Drawing.Size(104, 24);
			this.localRadioButton.TabIndex = 1;
			this.localRadioButton.TabStop = true;
			this.localRadioButton.Text = "Local";
			this.localRadioButton.CheckedChanged += new System.EventHandler(this.localRadioButton_CheckedChanged);
			// 
			// passwordTextBox
			// 
			this.passwordTextBox.Location = new System.Drawing.Point(128, 260);
			this.passwordTextBox.Name = "passwordTextBox";
			this.passwordTextBox.PasswordChar = '*';
			this.passwordTextBox.Size = new System.Drawing.Size(183, 20);
			this.passwordTextBox.TabIndex = 4;
			// 
			// orgIdTextBox
			// 
			this.orgIdTextBox.Location = new System.Drawing.Point(128, 316);
			this.orgIdTextBox.Name = "orgIdTextBox";
			this.orgIdTextBox.Size = new System.Drawing.Size(183, 20);
			this.orgIdTextBox.TabIndex = 5;
			// 
			// userNameTextBox
			// 
			this.userNameTextBox.Location = new System.Drawing.Point(128, 204);
			this.userNameTextBox.Name = "userNameTextBox";
			this.userNameTextBox.Size = new System.Drawing.Size(183, 20);
			this.userNameTextBox.TabIndex = 3;
			// 
			// orgIdLabel
			// 
			this.orgIdLabel.Location = new System.Drawing.Point(8, 316);
			this.orgIdLabel.Name = "orgIdLabel";
			this.orgIdLabel.Size = new System.Drawing.Size(100, 23);
			this.orgIdLabel.TabIndex = 14;
			this.orgIdLabel.Text = "Organisation ID";
			// 
			// passwordLabel
			// 
			this.passwordLabel.Location = new System.Drawing.Point(8, 260);
			this.passwordLabel.Name = "passwordLabel";
			this.passwordLabel.Size = new System.Drawing.Size(123, 23);
			this.passwordLabel.TabIndex = 13;
			this.passwordLabel.Text = "AltaNix password";
			// 
			// userNameLabel
			// 
			this.userNameLabel.Location = new System.Drawing.Point(8, 207);
			this.userNameLabel.Name = "userNameLabel";
			this.userNameLabel.Size = new System.Drawing.Size(132, 23);
			this.userNameLabel.TabIndex = 12;
			this.userNameLabel.Text = "AltaNix username";
			// 
			// misSystemInfoLabel
			// 
			this.misSystemInfoLabel.Location = new System.Drawing.Point(8, 370);
			this.misSystemInfoLabel.Name = "misSystemInfoLabel";
			this.misSystemInfoLabel.Size = new System.Drawing.Size(104, 32);
			this.misSystemInfoLabel.TabIndex = 11;
			this.misSystemInfoLabel.Text = "MIS system";
			// 
			// misSystemSelection
			// 
			this.misSystemSelection.Items.AddRange(new object[] {
																	"Generic",
																	"SIMS",
																	"RM"});
			this.misSystemSelection.Location = new System.Drawing.Point(128, 368);
			this.misSystemSelection.Name = "misSystemSelection";
			this.misSystemSelection.Size = new System.Drawing.Size(183, 21);
			this.misSystemSelection.TabIndex = 6;
			this.misSystemSelection.Text = "-select-";
			// 
			// continueButton
			// 
			this.continueButton.Location = new System.Drawing.Point(128, 419);
			this.continueButton.Name = "continueButton";
			this.continueButton.Size = new System.Drawing.Size(75, 23);
			this.continueButton.TabIndex = 7;
			this.continueButton.Text = "Continue";
			this.continueButton.Click += new System.EventHandler(this.continueButton_Click);
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.proxySettings);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(328, 458);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Proxy";
			this.tabPage2.Visible = false;
			// 
			// proxySettings
			// 
			this.proxySettings.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.proxySettings.Location = new System.Drawing.Point(8, 8);
			this.proxySettings.Name = "proxySettings";
			this.proxySettings.Size = new System.Drawing.Size(312, 444);
			this.proxySettings.TabIndex = 0;
			// 
			// Login
			// 
			this.AcceptButton = this.continueButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(346, 497);
			this.Controls.Add(this.tabControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Login";
			this.Text = "Login";
			this.Load += new System.EventHandler(this.Login_Load);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.ppLogoPictureBox)).EndInit();
			this.tabPage2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region GUI code

		private void Login_Load(object sender, EventArgs e)
		{
			loginAllowed = false;

			// Any non-empty ServerAddressOverride app setting marks the window title as test mode.
			string serverAddressOverride = ConfigurationSettings.AppSettings["ServerAddressOverride"];
			if (serverAddressOverride != null && serverAddressOverride != "")
				this.Text = "Login - TEST MODE";

			// Replaces the designer items with a data-bound list offering only SIMS and Other.
			misSystemSelection.Items.Clear();

			// Each item's text is the enum name or "Other", and its value is the enum's integer as
			// a string. Continue turns that value back into a MisSystems with Convert.ToInt32.
			ArrayList misList = new ArrayList();
			misList.Add(new ListItem(MisSystems.SIMS.ToString(), Convert.ToInt32(MisSystems.SIMS).ToString()));
			misList.Add(new ListItem("Other", Convert.ToInt32(MisSystems.Other).ToString()));

			misSystemSelection.DataSource = misList;
			misSystemSelection.DisplayMember = "Text";
			misSystemSelection.ValueMember = "Value";

			// FindString returns -1 when no item starts with the saved MIS name, which leaves
			// nothing selected. Live login then refuses to continue.
			misSystemSelection.SelectedIndex = misSystemSelection.FindString(Etc.PreselectedMIS);

			versionLabel.Text = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

			// The organisation ID is always pre-filled, unlike the user name and password.
			orgIdTextBox.Text = Security.GetOrgId();

			// Try to auto-populate the webusername by checking the registry
			string userName = Security.GetUserName();
			// The password is pre-filled only when a user name was saved. This matches Continue,
			// which saves a password only alongside a user name.
			if (userName != "")
			{
				userNameTextBox.Text = userName;
				saveUserNameCheckBox.Checked = true;

				// Try to auto-populate the webpassword
				string password = Security.GetPassword();
				if (password != "")
				{
					passwordTextBox.Text = password;
					savePasswordCheckBox.Checked = true;
				}
			}
			
		}

		private void localRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			userNameTextBox.Enabled =
				passwordTextBox.Enabled =
				orgIdTextBox.Enabled = false;
		}

		private void liveRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			userNameTextBox.Enabled =
				passwordTextBox.Enabled =
				orgIdTextBox.Enabled = true;
		}

		private void continueButton_Click(object sender, EventArgs e)
		{
			// In Local mode the form closes whatever LocalLogin returns, so the caller must check
			// LoginAllowed.
			if (localRadioButton.Checked)
			{
				Security.MisSelection = (MisSystems)Convert.ToInt32(misSystemSelection.SelectedValue);

				loginAllowed = Security.LocalLogin();
				
				Close();
			}
			else if (liveRadioButton.Checked)
			{
				int error = 0;

				// Nothing is selected when the saved MIS is not in the list.
				if (misSystemSelection.SelectedItem == null)
				{
					MessageBox.Show((Form)this, "Please select your MIS system.", "Login", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
			
				// try to do a connection
				try
				{
					// TestWebConnection returns bit flags. Without flag 4 an exception is thrown,
					// so every failure reaches the same catch, where flag 2 means bad login
					// details and flag 1 means no connection.
					error = Etc.TestWebConnection(
						userNameTextBox.Text, passwordTextBox.Text, orgIdTextBox.Text,
						proxySettings.UseProxy, proxySettings.UseIE,
						proxySettings.ProxyUsername, proxySettings.ProxyPassword,
						proxySettings.ProxyUrl, proxySettings.ProxyPort);

					if ((error & 4) == 0)
						throw new Exception("No connection");
				}
				catch (Exception se)
				{
					LogFile.AddLog(se);
					
					// A "connection reset by peer" message is checked first and points to the
					// proxy settings. Otherwise the flags decide, with 2 tested before 1. If
					// TestWebConnection itself throws, error is still 0 and the generic message is
					// shown.
					if (se.Message.ToLower().IndexOf("connection reset by peer") >= 0)
					{
						MessageBox.Show((Form)this, "A connection could not be established, check proxy settings.", "Login", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					else if ((error & 2) > 0)
					{
						MessageBox.Show((Form)this, "A connection was established but the login details were incorrect.", "Login", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					else if ((error & 1) > 0)
					{
						MessageBox.Show((Form)this, "A connection could not be established.", "Login", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					else 
					{
						MessageBox.Show((Form)this, "A connection test could not be completed.", "Login", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					// Returning keeps the form open for another try. The finally block saves the
					// proxy settings whether the test passed or failed.
					return;
				}
				finally
				{
					// save the proxy settings
					Security.SaveProxyCredentials(
						proxySettings.UseProxy, proxySettings.UseIE,
						proxySettings.ProxyUsername, proxySettings.ProxyPassword,
						proxySettings.ProxyUrl, proxySettings.ProxyPort);
				}

				try
				{
					// do a real login

					Security.MisSelection = (MisSystems)Convert.ToInt32(misSystemSelection.SelectedValue);

					// The credentials are stored on Security before Security.Login runs below.
					Security.WebSiteUsername = userNameTextBox.Text;
					Security.WebsitePassword = passwordTextBox.Text;
					Security.WebSiteOrgID = orgIdTextBox.Text;

					// The organisation ID is saved on every attempt that passes the connection
					// test. The user name and password depend on the check boxes.
					Security.SaveOrgId(orgIdTextBox.Text);

					// Unchecking saves an empty user name. Load treats an empty name as none, so
					// nothing is pre-filled next time.
					if (saveUserNameCheckBox.Checked)
						Security.SaveUserName(userNameTextBox.Text);
					else
						Security.SaveUserName("");						

					// Both boxes are checked here because disabling the password box does not
					// untick it.
					if (savePasswordCheckBox.Checked && saveUserNameCheckBox.Checked)
						Security.SavePassword(passwordTextBox.Text);
					else
						Security.SavePassword("");


					// save the selected mis
					Etc.PreselectedMIS = ((ListItem)misSystemSelection.SelectedItem).Text;

					// Login receives the MIS enum name as a string, for example "SIMS".
					loginAllowed = Security.Login(Security.MisSelection.ToString());

					if (!loginAllowed)
					{
						MessageBox.Show((Form)this, "Login was unsuccessful", "Login", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						// The throw only sends the failure to the logging catch below, and the
						// form stays open.
						throw new Exception("Invalid login");
					}

					Close();
				}
				catch (Exception se)
				{
					// Any failure in this block is only logged. The form stays open so the user
					// can retry.
					LogFile.AddLog(se);
				}

			}

			// else shouldn't get here.
			return;

		}


		#endregion

		private void saveUserNameCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// The password box can be ticked only while the user name box is ticked.
			savePasswordCheckBox.Enabled = saveUserNameCheckBox.Checked;
		}

	}
}
