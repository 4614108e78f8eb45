/*
 * Lets the user view, edit and test proxy settings for web access. The constructor reads stored
 * credentials into private fields, the Load handler copies them into the controls, and each
 * control's change handler writes its value back to its field, so after loading the read-only
 * properties mirror what is on screen. The test button passes those values to
 * Etc.TestWebConnection, reports the result in a message box, and then saves the settings through
 * Security.SaveProxyCredentials whatever the outcome. Clearing the proxy checkbox greys out the
 * four text boxes and the IE checkbox.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MISSyncCore.Configuration;
using MISSyncCore;

namespace MISSync.UIBits
{
	/// <summary>
	/// User control for editing the proxy settings.
	/// </summary>
	public class ProxySettings : UserControl
	{

		#region Member Variables

		/// <summary>
		/// These six fields are seeded from storage by the constructor, updated by the control
		/// handlers, read by the properties and the test button, and written back to storage after
		/// each test.
		/// </summary>
		private bool useProxy;
		private bool useIE;
		private string proxyUsername;
		private string proxyPassword;
		private string proxyUrl;
		private string proxyPort;

		private System.Windows.Forms.Button testServerConnectionButton;
		private System.Windows.Forms.TextBox proxyPortTextBox;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.TextBox proxyURLTextBox;
		private System.Windows.Forms.TextBox proxyPasswordTextBox;
		private System.Windows.Forms.TextBox proxyUserNameTextBox;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox useProxyCheckBox;
		private System.Windows.Forms.CheckBox useIECheckBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region Constructor

        /// <summary>
        /// Public class constructor
        /// </summary>
        public ProxySettings()
        {

            // The fields are filled after InitializeComponent, so no designer assignment can reach
            // them; its property settings also come before the handler hookups and so raise no
            // change events.
            InitializeComponent();

            proxyCredentials pc = Security.GetProxyCredentials();
            useProxy = pc.useProxy;
            useIE = pc.useIESettings;
            proxyUsername = pc.proxyUsername;
            proxyPassword = pc.proxyPassword;
            proxyUrl = pc.proxyAddress;
            proxyPort = pc.proxyPort;
        }

		#endregion

		#region Properties

		/// <summary>
		/// Property - Use proxy
		/// </summary>
		public bool UseProxy
		{
			// This getter reflects the checkbox as it changes, because
			// useProxyCheckBox_CheckedChanged writes the field on every change.
			get
			{
				return useProxy;
			}
		}

		/// <summary>
		/// Property - Use internet explorer settings
		/// </summary>
		public bool UseIE
		{
			get
			{
				return useIE;
			}
		}

		/// <summary>
		/// Property - Proxy username
		/// </summary>
		public string ProxyUsername
		{
			get
			{
				return proxyUsername;
			}
		}

		/// <summary>
		/// Property - Proxy password
		/// </summary>
		public string ProxyPassword
		{
			get
			{
				return proxyPassword;
			}
		}

		/// <summary>
		/// Property - Proxy url
		/// </summary>
		public string ProxyUrl
		{
			get
			{
				return proxyUrl;
			}
		}
		/// <summary>
		/// Property - Proxy port
		/// </summary>
		public string ProxyPort
		{
			get
			{
				return proxyPort;
			}
		}

		#endregion

		#region Class Cleanup

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only when disposing is true; the base call runs in
			// both cases.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.testServerConnectionButton = new System.Windows.Forms.Button();
			this.proxyPortTextBox = new System.Windows.Forms.TextBox();
			this.label16 = new System.Windows.Forms.Label();
			this.proxyURLTextBox = new System.Windows.Forms.TextBox();
			this.proxyPasswordTextBox = new System.Windows.Forms.TextBox();
			this.proxyUserNameTextBox = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.useProxyCheckBox = new System.Windows.Forms.CheckBox();
			this.useIECheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// testServerConnectionButton
			// 
			this.testServerConnectionButton.Location = new System.Drawing.Point(32, 176);
			this.testServerConnectionButton.Name = "testServerConnectionButton";
			this.testServerConnectionButton.Size = new System.Drawing.Size(96, 23);
			this.testServerConnectionButton.TabIndex = 56;
			this.testServerConnectionButton.Text = "Test connection";
			this.testServerConnectionButton.Click += new System.EventHandler(this.testServerConnectionButton_Click);
			// 
			// proxyPortTextBox
			// 
			this.proxyPortTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.proxyPortTextBox.Location = new System.Drawing.Point(144, 144);
			this.proxyPortTextBox.Name = "proxyPortTextBox";
			this.proxyPortTextBox.Size = new System.Drawing.Size(208, 20);
			this.proxyPortTextBox.TabIndex = 55;
			this.proxyPortTextBox.Text = "";
			this.proxyPortTextBox.TextChanged += new System.EventHandler(this.proxyPortTextBox_TextChanged);
			// 
			// label16
			// 
			this.label16.Location = new System.Drawing.Point(24, 144);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(112, 23);
			this.label16.TabIndex = 54;
			this.label16.Text = "Proxy port (optional)";
			// 
			// proxyURLTextBox
			// 
			this.proxyURLTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.proxyURLTextBox.Location = new System.Drawing.Point(144, 120);
			this.proxyURLTextBox.Name = "proxyURLTextBox";
			this.proxyURLTextBox.Size = new System.Drawing.Size(208, 20);
			this.proxyURLTextBox.TabIndex = 53;
			this.proxyURLTextBox.Text = "";
			this.proxyURLTextBox.LostFocus += new System.EventHandler(this.proxyURLTextBox_LostFocus);
			this.proxyURLTextBox.TextChanged += new System.EventHandler(this.proxyURLTextBox_TextChanged);
			// 
			// proxyPasswordTextBox
			// 
			this.proxyPasswordTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.proxyPasswordTextBox.Location = new System.Drawing.Point(144, 96);
			this.proxyPasswordTextBox.Name = "proxyPasswordTextBox";
			this.proxyPasswordTextBox.PasswordChar = '*';
			this.proxyPasswordTextBox.Size = new System.Drawing.Size(208, 20);
			this.proxyPasswordTextBox.TabIndex = 52;
			this.proxyPasswordTextBox.Text = "";
			this.proxyPasswordTextBox.TextChanged += new System.EventHandler(this.proxyPasswordTextBox_TextChanged);
			// 
			// proxyUserNameTextBox
			// 
			this.proxyUserNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.proxyUserNameTextBox.Location = new System.Drawing.Point(144, 72);
			this.proxyUserNameTextBox.Name = "proxyUserNameTextBox";
			this.proxyUserNameTextBox.Size = new System.Drawing.Size(208, 20);
			this.proxyUserNameTextBox.TabIndex = 51;
			this.proxyUserNameTextBox.Text = "";
			this.proxyUserNameTextBox.TextChanged += new System.EventHandler(this.proxyUserNameTextBox_TextChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(24, 120);
			this.label3.Name = "label3";
			this.label3.TabIndex = 50;
			this.label3.Text = "Proxy URL";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(24, 96);
			this.label2.Name = "label2";
			this.label2.TabIndex = 49;
			this.label2.Text = "Proxy password";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(24, 72);
			this.label1.Name = "label1";
			this.label1.TabIndex = 48;
			this.label1.Text = "Proxy username";
			// 
			// useProxyCheckBox
			// 
			this.useProxyCheckBox.Checked = true;
			this.useProxyCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.useProxyCheckBox.Location = new System.Drawing.Point(8, 8);
			this.useProxyCheckBox.Name = "useProxyCheckBox";
			this.useProxyCheckBox.TabIndex = 57;
			this.useProxyCheckBox.Text = "Use Proxy";
			this.useProxyCheckBox.CheckedChanged += new System.EventHandler(this.useProxyCheckBox_CheckedChanged);
			// 
			// useIECheckBox
			// 
			this.useIECheckBox.Checked = true;
			this.useIECheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.useIECheckBox.Location = new System.Drawing.Point(24, 40);
			this.useIECheckBox.Name = "useIECheckBox";
			this.useIECheckBox.Size = new System.Drawing.Size(184, 24);
			this.useIECheckBox.TabIndex = 58;
			this.useIECheckBox.Text = "Use internet explorer settings";
			this.useIECheckBox.CheckedChanged += new System.EventHandler(this.useIECheckBox_CheckedChanged);
			// 
			// ProxySettings
			// 
			this.Controls.Add(this.useIECheckBox);
			this.Controls.Add(this.useProxyCheckBox);
			this.Controls.Add(this.testServerConnectionButton);
			this.Controls.Add(this.proxyPortTextBox);
			this.Controls.Add(this.label16);
			this.Controls.Add(this.proxyURLTextBox);
			this.Controls.Add(this.proxyPasswordTextBox);
			this.Controls.Add(this.proxyUserNameTextBox);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "ProxySettings";
			this.Size = new System.Drawing.Size(360, 216);
			this.Load += new System.EventHandler(this.ProxySettings_Load);
			this.ResumeLayout(false);

		}
		#endregion

		#region Event Handlers

		/// <summary>
		/// Event Handler - Called when the userconsole is 1st loaded
		/// </summary>
		private void ProxySettings_Load(object sender, System.EventArgs e)
		{
			// Setting each Text raises its TextChanged handler, which writes the same value
			// straight back to its field.
			proxyPortTextBox.Text = proxyPort;
			proxyURLTextBox.Text = proxyUrl;
			proxyPasswordTextBox.Text = proxyPassword;
			proxyUserNameTextBox.Text = proxyUsername;
			// The designer leaves both checkboxes checked, so CheckedChanged fires here only when
			// the stored flag is false.
			useProxyCheckBox.Checked = useProxy;
			useIECheckBox.Checked = useIE;

			// Enabled is set explicitly because, when useProxy is true, the checkbox does not
			// change and useProxyCheckBox_CheckedChanged never runs.
			proxyPortTextBox.Enabled = useProxyCheckBox.Checked;
			proxyURLTextBox.Enabled = useProxyCheckBox.Checked;
			proxyPasswordTextBox.Enabled = useProxyCheckBox.Checked;
			proxyUserNameTextBox.Enabled = useProxyCheckBox.Checked;
			useIECheckBox.Enabled = useProxyCheckBox.Checked;

		}

		/// <summary>
		/// Event handler - Called when test server connection is clicked
		/// </summary>
		private void testServerConnectionButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The proxy details come from the fields kept current by the text handlers, while
				// the two flags are read straight from the checkboxes.
				long testConnection = Etc.TestWebConnection("a","b","c",
					useProxyCheckBox.Checked,
					useIECheckBox.Checked,
					this.proxyUsername,
					this.proxyPassword,
					this.proxyUrl,
					this.proxyPort);
			
				// Success means the lowest bit of the result is clear, so a result of 2 passes and
				// 3 fails.
				bool ok = (testConnection & 0x01) == 0;

				// Throwing sends a failed test into the same catch block as real errors, so it is
				// logged and gets a warning like they do.
				if (!ok) throw new Exception("No connection");

				MessageBox.Show(
					this,
					"A connection to AltaNix was established with these settings.",
					"Test connection",
					MessageBoxButtons.OK,
					MessageBoxIcon.Information);
			}
			catch(Exception x)
			{
				LogFile.AddLog(x);

				// The message is lowered first, so the match ignores case; any other failure gets
				// the generic warning.
				if (x.Message.ToLower().IndexOf("connection reset by peer") >= 0)
				{
					MessageBox.Show(
						this,
						"A connection could not be established, proxy has reset the connection.", 
						"Login",
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
				}
				else
				{
					MessageBox.Show(
						this,
						"A connection test could not be completed.",
						"Test connection",
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
				}

			}
			finally
			{
				
				// This save runs after success or failure, so the settings on screen are persisted
				// even when the test fails.
				Security.SaveProxyCredentials(useProxyCheckBox.Checked,
					useIECheckBox.Checked,
					proxyUsername,
					proxyPassword,
					proxyUrl,
					proxyPort
					);
			}

		}

		/// <summary>
		/// Event Handler - Called when use proxy checkbox changes state
		/// </summary>
		private void useProxyCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// The field and the enabled states are updated together, so UseProxy and the greyed
			// inputs stay consistent; the test button stays enabled.
			useProxy = useProxyCheckBox.Checked;

			proxyPortTextBox.Enabled = useProxyCheckBox.Checked;
			proxyURLTextBox.Enabled = useProxyCheckBox.Checked;
			proxyPasswordTextBox.Enabled = useProxyCheckBox.Checked;
			proxyUserNameTextBox.Enabled = useProxyCheckBox.Checked;
			useIECheckBox.Enabled = useProxyCheckBox.Checked;
		}

		/// <summary>
		/// Called when the proxy url box loses focus, adds a scheme if none was typed
		/// </summary>
		private void proxyURLTextBox_LostFocus(object sender, System.EventArgs e)
		{
			// An empty box is left empty, and any text that already contains "://" is kept as
			// typed.
			if ((this.proxyURLTextBox.Text != "") && 
				(this.proxyURLTextBox.Text.IndexOf("://") < 0))
			{
				this.proxyURLTextBox.Text = "http://" + this.proxyURLTextBox.Text;
			}
		}

		/// <summary>
		/// Event Handler - Called when use Internet explorer check box changes
		/// </summary>
		private void useIECheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			useIE = useIECheckBox.Checked;
		}

		/// <summary>
		/// Event Handler - Called when use proxy username text box changes
		/// </summary>
		private void proxyUserNameTextBox_TextChanged(object sender, System.EventArgs e)
		{
			proxyUsername = proxyUserNameTextBox.Text;
		}

		/// <summary>
		/// Event handler - called when proxy password text box changes
		/// </summary>
		private void proxyPasswordTextBox_TextChanged(object sender, System.EventArgs e)
		{
			proxyPassword = proxyPasswordTextBox.Text;
		}

		/// <summary>
		/// Event Handler - Called when the proxy url changes
		/// </summary>
		private void proxyURLTextBox_TextChanged(object sender, System.EventArgs e)
		{
			proxyUrl = proxyURLTextBox.Text;
		}

		/// <summary>
		/// Event Handler - Called when the proxy port changes
		/// </summary>
		private void proxyPortTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// The port is kept as raw text, and nothing here checks that it is numeric or in
			// range.
			proxyPort = proxyPortTextBox.Text;
		}

		#endregion
	}

}
