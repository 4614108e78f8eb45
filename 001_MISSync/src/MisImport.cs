/*
 * Drives a data import window that loads records either from a chosen file through a named mapping
 * or from SIMS, shows them in a grid, and lets the user save them to XML or upload them through
 * ExportToWeb. The Load event and the button handlers start Import, Upload or Save. The shared
 * import object carries rows from Import to the grid, Upload and Save, so those two need an
 * earlier import that produced rows. The importing and uploading flags turn each handler into a
 * no-op while work is running, and a Feedback object collects the messages that end up in the
 * Messages tab. Depending on the SafeModeImport setting, Import and Upload run on a new thread or
 * on the UI thread, so every control update goes through a helper that moves itself onto the UI
 * thread with Invoke when needed.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using MISSyncCore;
using MISSyncCore.Configuration;
using MISSyncCore.Pupil;
using Framework = Microsoft.Win32;

namespace MISSync
{
	/// <summary>
	/// Summary description for importFile.
	/// </summary>
	public class MisImport : System.Windows.Forms.Form
	{
		/// <summary>
		/// Source format picked by GetFileType; the value other makes Import throw as unsupported.
		/// </summary>
		enum ImportFileType { excel, csv, xml, other }
		/// <summary>
		/// The current import, built fresh by each Import run and read by DisplayGrid, Upload and
		/// Save. It is set to null at the start of a run and when an import fails, and Import's
		/// finally disables Save and Upload whenever it is null or holds no rows.
		/// </summary>
		Import import;
		/// <summary>
		/// When this is set before the form loads with SIMS selected, Load runs Import at once, and
		/// Import then calls Upload once rows are shown.
		/// </summary>
		bool automaticUpload = false;
		/// <summary>
		/// Passed unchanged to every import and export constructor in this form.
		/// </summary>
		bool isPupilImport = false;
		DinerTypes dinerTypeToImport;

		System.Windows.Forms.TabControl importTabs;
		private System.Windows.Forms.Button saveButton;
		private System.Windows.Forms.TabPage resultsTabPage;
		private System.Windows.Forms.TabPage messagesTabPage;
		private System.Windows.Forms.DataGridView resultsDataGrid;
		
		private System.Windows.Forms.ComboBox mappingSelection;
		private System.Windows.Forms.Label mappingLabel;
		private System.Windows.Forms.TextBox inputFileText;
		private System.Windows.Forms.Button inputFileButton;
		private System.Windows.Forms.Label inputFileLabel;
		private System.Windows.Forms.Button importButton;
		private System.Windows.Forms.Button uploadButton;

		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.Label messagesLabel;
		private System.Windows.Forms.Button refreshButton;
		private System.Windows.Forms.Panel progresscPanel;
		private System.Windows.Forms.Label progresscLabel;
		private System.Windows.Forms.ProgressBar progresscBar;

		/// <summary>
		/// Busy flags checked by every button handler. importing is cleared in Import's finally and
		/// uploading in Upload's outer finally.
		/// </summary>
		bool importing = false;
		bool uploading = false;
		/// <summary>
		/// Holds the messages shown in the Messages tab. Import replaces it with the import's own
		/// list, and Upload and Save pass it through their export and take it back, so messages
		/// build up across an import and a later upload or save.
		/// </summary>
		Feedback feedback;
		private RichTextBox cmessagesRichTextBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MisImport()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Created here so Import's finally and Save have a list to read even if a run fails
			// before the import's list is taken.
			feedback = new Feedback();
		}

		public bool AutomaticUpload
		{
			set
			{
				automaticUpload = value;
			}
			get
			{
				return automaticUpload;
			}
		}

		public bool IsPupilImport
		{
			set
			{
				isPupilImport = value;
			}
			get
			{
				return isPupilImport;
			}
		}

		public string WindowTitle
		{
			get
			{
				return Text;
			}
			set
			{
				Text = value;
			}
		}

		public DinerTypes DinerTypeToImport
		{
			get
			{
				return dinerTypeToImport;
			}
			set
			{
				dinerTypeToImport = value;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MisImport));
            this.importTabs = new System.Windows.Forms.TabControl();
            this.resultsTabPage = new System.Windows.Forms.TabPage();
            this.resultsDataGrid = new System.Windows.Forms.DataGridView();
            this.messagesTabPage = new System.Windows.Forms.TabPage();
            this.cmessagesRichTextBox = new System.Windows.Forms.RichTextBox();
            this.saveButton = new System.Windows.Forms.Button();
            this.mappingSelection = new System.Windows.Forms.ComboBox();
            this.mappingLabel = new System.Windows.Forms.Label();
            this.inputFileText = new System.Windows.Forms.TextBox();
            this.inputFileButton = new System.Windows.Forms.Button();
            this.inputFileLabel = new System.Windows.Forms.Label();
            this.importButton = new System.Windows.Forms.Button();
            this.uploadButton = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.messagesLabel = new System.Windows.Forms.Label();
            this.progresscPanel = new System.Windows.Forms.Panel();
            this.progresscLabel = new System.Windows.Forms.Label();
            this.progresscBar = new System.Windows.Forms.ProgressBar();
            this.refreshButton = new System.Windows.Forms.Button();
            this.importTabs.SuspendLayout();
            this.resultsTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.resultsDataGrid)).BeginInit();
            this.messagesTabPage.SuspendLayout();
            this.progresscPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // importTabs
            // 
            this.importTabs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.importTabs.Controls.Add(this.resultsTabPage);
            this.importTabs.Controls.Add(this.messagesTabPage);
            this.importTabs.Name = "importTabs";
            this.importTabs.SelectedIndex = 0;
            this.importTabs.Size = new System.Drawing.Size(720, 264);
            this.importTabs.TabIndex = 0;
            this.importTabs.SelectedIndexChanged += new System.EventHandler(this.importTabs_SelectedIndexChanged);
			if (Security.MisSelection == MisSystems.Other)
			{
				this.importTabs.Location = new System.Drawing.Point(8, 88);
			}
			else
			{
				this.importTabs.Location = new System.Drawing.Point(8, 8);
				this.importTabs.Height += 80;
			}
			
            // 
            // resultsTabPage
            // 
            this.resultsTabPage.Controls.Add(this.resultsDataGrid);
            this.resultsTabPage.Location = new System.Drawing.Point(4, 22);
            this.resultsTabPage.Name = "resultsTabPage";
            this.resultsTabPage.Size = new System.Drawing.Size(712, 238);
            this.resultsTabPage.TabIndex = 0;
            this.resultsTabPage.Text = "Results";
            // 
            // resultsDataGrid
            // 
            this.resultsDataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.resultsDataGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.resultsDataGrid.EnableHeadersVisualStyles = false;
            this.resultsDataGrid.Location = new System.Drawing.Point(8, 8);
            this.resultsDataGrid.Name = "resultsDataGrid";
            this.resultsDataGrid.Size = new System.Drawing.Size(704, 228);
            this.resultsDataGrid.TabIndex = 0;
            // 
            // messagesTabPage
            // 
            this.messagesTabPage.Controls.Add(this.cmessagesRichTextBox);
            this.messagesTabPage.Location = new System.Drawing.Point(4, 22);
            this.messagesTabPage.Name = "messagesTabPage";
            this.messagesTabPage.Size = new System.Drawing.Size(712, 238);
            this.messagesTabPage.TabIndex = 1;
            this.messagesTabPage.Text = "Messages";
            // 
            // cmessagesRichTextBox
            // 
            this.cmessagesRichTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmessagesRichTextBox.Location = new System.Drawing.Point(8, 8);
            this.cmessagesRichTextBox.Name = "cmessagesRichTextBox";
            this.cmessagesRichTextBox.Size = new System.Drawing.Size(696, 224);
            this.cmessagesRichTextBox.TabIndex = 1;
            this.cmessagesRichTextBox.Text = "";
            // 
            // saveButton
            // 
            this.saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.saveButton.Location = new System.Drawing.Point(112, 384);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 1;
            this.saveButton.Text = "Save";
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);

            // 
            // mappingSelection
            // 
            this.mappingSelection.Location = new System.Drawing.Point(104, 48);
            this.mappingSelection.Name = "mappingSelection";
            this.mappingSelection.Size = new System.Drawing.Size(184, 21);
            this.mappingSelection.TabIndex = 31;
            this.mappingSelection.Text = "Select a mapping";
            // 
            // mappingLabel
            // 
            this.mappingLabel.Location = new System.Drawing.Point(16, 48);
            this.mappingLabel.Name = "mappingLabel";
            this.mappingLabel.Size = new System.Drawing.Size(88, 23);
            this.mappingLabel.TabIndex = 30;
            this.mappingLabel.Text = "Select mapping";
            // 
            // inputFileText
            // 
            this.inputFileText.Location = new System.Drawing.Point(104, 24);
            this.inputFileText.Name = "inputFileText";
            this.inputFileText.Size = new System.Drawing.Size(184, 20);
            this.inputFileText.TabIndex = 25;
            // 
            // inputFileButton
            // 
            this.inputFileButton.BackColor = System.Drawing.Color.Transparent;
            this.inputFileButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.inputFileButton.ForeColor = System.Drawing.Color.Transparent;
            this.inputFileButton.Image = ((System.Drawing.Image)(resources.GetObject("inputFileButton.Image")));
            this.inputFileButton.Location = new System.Drawing.Point(296, 8);
            this.inputFileButton.Name = "inputFileButton";
            this.inputFileButton.Size = new System.Drawing.Size(32, 32);
            this.inputFileButton.TabIndex = 26;
            this.inputFileButton.UseVisualStyleBackColor = false;
            this.inputFileButton.Click += new System.EventHandler(this.inputFileButton_Click);
            // 
            // inputFileLabel
            // 
            this.inputFileLabel.Location = new System.Drawing.Point(16, 16);
            this.inputFileLabel.Name = "inputFileLabel";
            this.inputFileLabel.Size = new System.Drawing.Size(48, 16);
            this.inputFileLabel.TabIndex = 24;
            this.inputFileLabel.Text = "Input file";
            // 
            // importButton
            // 
            this.importButton.Location = new System.Drawing.Point(344, 48);
            this.importButton.Name = "importButton";
            this.importButton.Size = new System.Drawing.Size(75, 23);
            this.importButton.TabIndex = 32;
            this.importButton.Text = "Import";
            this.importButton.Click += new System.EventHandler(this.importButton_Click);
            // 
            // uploadButton
            // 
            this.uploadButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.uploadButton.Location = new System.Drawing.Point(32, 384);
            this.uploadButton.Name = "uploadButton";
            this.uploadButton.Size = new System.Drawing.Size(75, 23);
            this.uploadButton.TabIndex = 33;
            this.uploadButton.Text = "Upload";
            this.uploadButton.Click += new System.EventHandler(this.uploadButton_Click);
            // 
            // messagesLabel
            // 
            this.messagesLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.messagesLabel.ForeColor = System.Drawing.Color.Red;
            this.messagesLabel.Location = new System.Drawing.Point(16, 360);
            this.messagesLabel.Name = "messagesLabel";
            this.messagesLabel.Size = new System.Drawing.Size(712, 16);
            this.messagesLabel.TabIndex = 34;
            this.messagesLabel.Visible = false;
            // 
            // progresscPanel
            // 
            this.progresscPanel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.progresscPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.progresscPanel.Controls.Add(this.progresscLabel);
            this.progresscPanel.Controls.Add(this.progresscBar);
            this.progresscPanel.Location = new System.Drawing.Point(212, 164);
            this.progresscPanel.Name = "progresscPanel";
            this.progresscPanel.Size = new System.Drawing.Size(296, 72);
            this.progresscPanel.TabIndex = 35;
            this.progresscPanel.Visible = false;
            // 
            // progresscLabel
            // 
            this.progresscLabel.Location = new System.Drawing.Point(8, 8);
            this.progresscLabel.Name = "progresscLabel";
            this.progresscLabel.Size = new System.Drawing.Size(280, 23);
            this.progresscLabel.TabIndex = 1;
            // 
            // progresscBar
            // 
            this.progresscBar.Location = new System.Drawing.Point(8, 40);
            this.progresscBar.Name = "progresscBar";
            this.progresscBar.Size = new System.Drawing.Size(280, 23);
            this.progresscBar.TabIndex = 0;
            // 
            // refreshButton
            // 
            this.refreshButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.refreshButton.Location = new System.Drawing.Point(200, 384);
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.Size = new System.Drawing.Size(75, 23);
            this.refreshButton.TabIndex = 36;
            this.refreshButton.Text = "Refresh";
            this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
            // 
            // MisImport
            // 
            this.AcceptButton = this.uploadButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(736, 414);
            this.Controls.Add(this.refreshButton);
            this.Controls.Add(this.progresscPanel);
            this.Controls.Add(this.messagesLabel);
            this.Controls.Add(this.uploadButton);
            this.Controls.Add(this.importButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.importTabs);
            this.Controls.Add(this.mappingSelection);
            this.Controls.Add(this.mappingLabel);
            this.Controls.Add(this.inputFileText);
            this.Controls.Add(this.inputFileButton);
            this.Controls.Add(this.inputFileLabel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MisImport";
            this.Text = "Data Import";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.MisImport_Load);
            this.GotFocus += new System.EventHandler(this.MisImport_GotFocus);
            this.importTabs.ResumeLayout(false);
            this.resultsTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.resultsDataGrid)).EndInit();
            this.messagesTabPage.ResumeLayout(false);
            this.progresscPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
		#endregion

		#region Event Handlers
		/// <summary>
		/// Sets up the controls for the selected MIS. For SIMS it checks the connection before
		/// anything is imported: each failed check leaves the Messages tab selected with a message
		/// and returns, so no import runs.
		/// </summary>
		private void MisImport_Load(object sender, System.EventArgs e)
		{
			uploading = false;
			saveButton.Enabled = false;
			uploadButton.Enabled = false;
			// For Other the form is file-driven: it uses a mapping and input file, and Refresh
			// stays disabled until a file import is wired to it.
			if (Security.MisSelection == MisSystems.Other)
			{
				// show the appropriate controls (the import controls - combo box labels mapping, input field and buttons)
				mappingSelection.Visible = true;
				mappingLabel.Visible = true;
				inputFileText.Visible = true;
				inputFileButton.Visible = true;
				inputFileLabel.Visible = true;
				importButton.Visible = true;

				// populate the mapping combo box with available mapping options
				LoadMappings();
				refreshButton.Enabled = false;
			}
			else
			{
				// this will be the main form the user sees when syncing from SIMS, so the other controls need to be hidden

				// hide the unrequired controls
				mappingSelection.Visible = false;
				mappingLabel.Visible = false;
				inputFileText.Visible = false;
				inputFileButton.Visible = false;
				inputFileLabel.Visible = false;
				importButton.Visible = false;

				// The stored SIMS settings are tested first. A bad username or password gets one
				// chance to be corrected in SimsUserNameRequester, and if that reports success,
				// Load carries on as though the login had worked.
				simsCredentials simsInfo = Sims.GetSimsCredentials();
				simsConnectionTestResults res = Sims.TestSimsConnection(simsInfo.username, simsInfo.password, simsInfo.installationPath, simsInfo.useTrustedLogin, simsInfo.serverName, simsInfo.databaseName);
				if (res == simsConnectionTestResults.badUsernameOrPassword)
				{
					// prompt for new credentials
					SimsUserNameRequester sr = new SimsUserNameRequester();
					sr.ShowDialog();
					if (!sr.SuccessfulUpdate)
					{
						importTabs.SelectedIndex = 1;
						cmessagesRichTextBox.Text = "Unable to connect the SIMS with the current settings" + Environment.NewLine + "Please update your details in the settings screen.";
						return;
					}
				}
				else if (res != simsConnectionTestResults.loginSuccessful)
				{
					importTabs.SelectedIndex = 1;
					// Every other unsuccessful result ends Load here, with a message chosen by the
					// result.
					switch (res)
					{
						case simsConnectionTestResults.badSimsPath:
							cmessagesRichTextBox.Text = "MIS:Sync is unable to locate SIMS" + Environment.NewLine + "Please do the following:" + Environment.NewLine +
								"Click 	Tools" + Environment.NewLine + "Click 	Settings" + Environment.NewLine + "Click 	SIMS" + Environment.NewLine +
								"Next, 	Check your SIMS location is set; click the yellow folder if you’d like MIS:Sync to find this for you";
							return;
						case simsConnectionTestResults.trustedAuthenticationNotAccepted:
							cmessagesRichTextBox.Text = "Unable connect to SIMS with your trusted login.";
							return;
						default:
							cmessagesRichTextBox.Text = "A serious error occoured while connecting to SIMS." + Environment.NewLine + "MIS:Sync will continue to run, however you should check your SIMS user permissions and anything else that might cause SIMS to crash.";
							return;
					}
				}

				if (automaticUpload)
				{
					// if we've come here from another screen, it's for an automatic upload, so now the grid will be populated and the data will be uploaded
					importing = true;
					saveButton.Enabled = false;
					uploadButton.Enabled = false;
					progresscPanel.Visible = true;
					// Runs Import on a new thread when the OS version is below the version in the
					// SafeModeImport setting, and otherwise on the UI thread, where this call
					// blocks until Import is done. The same test is repeated in each handler that
					// starts work.
					if (Environment.OSVersion.Version.CompareTo(new Version(ConfigurationSettings.AppSettings["SafeModeImport"])) < 0)
					{
						Thread tr = new Thread(Import);
						tr.Start();
					}
					else
						Import();
					// In the threaded case this runs while Import is still working.
					importTabs.SelectedIndex = 1;
				}
				else
				{
					// just show the normal 'import' screen as the user has asked for it
					refreshButton.Text = "Import";
					// On SIMS the Refresh button now reads Import until its first click, when
					// refreshButton_Click sets the caption back.
					importTabs.SelectedIndex = 0;
				}
			}
		}

		/// <summary>
		/// Starts a file import only when idle, a path is entered, a mapping other than the
		/// placeholder text is chosen, and the file exists. The first two misses return silently; a
		/// missing file shows a message box.
		/// </summary>
		private void importButton_Click(object sender, System.EventArgs e)
		{
			if (importing || uploading)
				return;
			if (inputFileText.Text == "" || mappingSelection.Text == "Select a mapping")
				return;
			if (!File.Exists(inputFileText.Text))
			{
				System.Windows.Forms.MessageBox.Show("Input file not found.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			// importing is set before any thread starts, so a second click during the run is
			// ignored.
			importing = true;
			progresscPanel.Visible = true;
			if (Environment.OSVersion.Version.CompareTo(new Version(ConfigurationSettings.AppSettings["SafeModeImport"])) < 0)
			{
				Thread tr = new Thread(Import);
				tr.Start();
			}
			else
				Import();
		}

		private void refreshButton_Click(object sender, EventArgs e)
		{
			// if Other then this button should just call the import event handler
			if (Security.MisSelection == MisSystems.Other)
			{
				// For Other, Refresh is the same as Import, including the file and mapping checks.
				importButton_Click(sender, e);
				return;
			}
			// From here the SIMS path runs Import against SIMS again and switches to the Messages
			// tab.
			refreshButton.Text = "Refresh";
			if (importing || uploading)
				return;
			importing = true;
			progresscPanel.Visible = true;
			if (Environment.OSVersion.Version.CompareTo(new Version(ConfigurationSettings.AppSettings["SafeModeImport"])) < 0)
			{
				Thread tr = new Thread(Import);
				tr.Start();
			}
			else
				Import();
			importTabs.SelectedIndex = 1;
		}

		/// <summary>
		/// Only fills the path box; nothing is imported until Import is clicked.
		/// </summary>
		private void inputFileButton_Click(object sender, System.EventArgs e)
		{
			if (importing || uploading)
				return;

			openFileDialog.CheckFileExists = true;
			openFileDialog.Filter = "All files (*.*)|*.*";
			if (openFileDialog.ShowDialog() == DialogResult.OK)
				inputFileText.Text = openFileDialog.FileName; 
		}

		/// <summary>
		/// Save runs on the UI thread and writes the rows of the last import.
		/// </summary>
		private void saveButton_Click(object sender, System.EventArgs e)
		{
			if (importing || uploading)
				return;
			Save();
		}

		private void uploadButton_Click(object sender, System.EventArgs e)
		{
			if (importing || uploading)
				return;
			// uploading stays true until Upload's outer finally clears it.
			uploading = true;
			if (Environment.OSVersion.Version.CompareTo(new Version(ConfigurationSettings.AppSettings["SafeModeImport"])) < 0)
			{
				Thread tr = new Thread(Upload);
				tr.Start();
			}
			else
				Upload();
		}

		/// <summary>
		/// Rebuilds the list each time the form gets focus, so mappings added or removed in another
		/// window show up.
		/// </summary>
		private void MisImport_GotFocus(object sender, System.EventArgs e)
		{
			// Reload any existing mappings
			LoadMappings();
		}

		#endregion

		/// <summary>
		/// For csv and xls mappings the file extension wins over the mapping. ".xls" or ".xlsx" has
		/// "xls" at index 1, which passes the &gt; 0 test, so a csv mapping used on book.xls is
		/// read as Excel; "xls" is tested before "csv". Any other extension, and every other
		/// mapping type, falls through to the switch on the mapping type.
		/// </summary>
		private static ImportFileType GetFileType(string fileName, importType mapType)
		{
			if (mapType == importType.csv || mapType == importType.xls)
			{
				// the extension might be more reliable than the map setting
				if (Path.GetExtension(fileName).IndexOf("xls", StringComparison.InvariantCultureIgnoreCase) > 0)
					return ImportFileType.excel;
				else if (Path.GetExtension(fileName).IndexOf("csv", StringComparison.InvariantCultureIgnoreCase) > 0)
					return ImportFileType.csv;
			}

			// If all else fails then use the mapping used
			switch (mapType)
			{
				case importType.csv:
					return ImportFileType.csv;
				case importType.xls:
					return ImportFileType.excel;
				case importType.xml:
					return ImportFileType.xml;
				default:
					return ImportFileType.other;
			}
		}

		/// <summary>
		/// Builds the import for the selected MIS, reads its data, fills the grid, and then either
		/// uploads or shows the Results tab. Progress goes through the marshalling helpers because
		/// this may run on a worker thread. Exceptions are caught here and written to the feedback
		/// and the log.
		/// </summary>
		private void Import()
		{
			// Tells the catch blocks whether an automatic upload had already started when the
			// error came.
			bool autoUploaded = false;

			int step = 0;
			string caption = "";

			LogFile.AddLog("Import Log", LogFile.LogLevel.Info);
			import = null;
			// The range is set before any value, because the progress bar rejects a value outside
			// its range.
			UpdateProgressRange(0, 100);
			UpdateProgressBar(step, caption);

			// default
			Mapping mapping2 = new Mapping();

			try
			{
				SetCursor(Cursors.WaitCursor);
				if (Security.MisSelection == MisSystems.Other)
				{
					caption = "Importing";
					UpdateProgressBar(step, caption);
					// The mapping is looked up by the combo box text, which importButton_Click has
					// checked is not the placeholder.
					mapping2 = Mappings.GetMappingByName(mappingSelection.Text);
					// get provider column count.
					step += 10;
					UpdateProgressBar(step, caption);

					// select appropriate type of import
					ImportFileType outputType = GetFileType(inputFileText.Text, mapping2.openAs);
					switch (outputType)
					{
						case ImportFileType.csv:
							import = new ImportODBCCSV(mapping2, inputFileText.Text, isPupilImport);
							step += 40;
							UpdateProgressBar(step, caption);
							break;
						case ImportFileType.excel:
							// Excel input needs a worksheet choice from a modal dialog owned by
							// this form, shown on the form's thread. An empty sheet name aborts
							// the import with an ApplicationException.
							SelectWorkSheet findSheetName = new SelectWorkSheet(inputFileText.Text);
							this.Invoke((MethodInvoker)delegate { findSheetName.ShowDialog((IWin32Window)this); });
							if (findSheetName.SheetName != "")
							{
								import = new ImportODBCXLS(mapping2, inputFileText.Text, findSheetName.SheetName, isPupilImport);
								step += 40;
								UpdateProgressBar(step, caption);
							}
							else
								throw (new ApplicationException("Invalid work sheet name, cannot continue."));
							break;
						case ImportFileType.xml:
							import = new ImportXMLFile(mapping2, inputFileText.Text, isPupilImport);
							step += 40;
							UpdateProgressBar(step, caption);
							break;
						default:
							// Reached for mappings whose type is none of csv, xls or xml.
							throw (new ApplicationException("The requested mapping is not supported by this version."));
					}
					// Other results stay editable in the grid, while SIMS results are set
					// read-only below.
					UpdateGridReadOnly(false);
				}
				else if (Security.MisSelection == MisSystems.SIMS)
				{
					caption = "Importing from SIMS";
					UpdateProgressBar(step, caption);
					# region SIMS
					// The SIMS mapping comes from the SIMS settings, not the combo box, and the
					// SIMS report is updated before the import is built.
					simsCredentials simsInfo = Sims.GetSimsCredentials();
					Sims.UpdateSimsReport();
					mapping2 = Mappings.GetMappingByName(Sims.GetSimsCredentials().mappingToUse);
					// get provider column count.
					step += 5;
					UpdateProgressBar(step, caption);

					import = new ImportXMLSims(mapping2, isPupilImport);

					step += 45;
					UpdateProgressBar(step, caption);
					UpdateGridReadOnly(true);
					#endregion SIMS
				}

				// import the data to objects
				bool tryAgain = true;
				int tries = 0;
				// ImportData is retried at most once, and only for an ApplicationException whose
				// message names a report that was not found. Before the second try the stored
				// report version is reset to 0, the report is updated, and a new ImportXMLSims is
				// built.
				while (tryAgain)
				{
					try
					{
						tryAgain = false;
						import.ImportData();
					}
					catch (ApplicationException ex)
					{
						string msg = ex.Message;
						if (msg.IndexOf("Report '") >= 0 && msg.IndexOf("' not found.") > 0)
						{
							Sims.SaveReportVersionToConfig(0);
							Sims.UpdateSimsReport();

							import = new ImportXMLSims(mapping2, isPupilImport);

							// On the first such failure tries is 0, so tryAgain is true. On a
							// second failure tries is 1, so the loop stops after logging, and the
							// run goes on past the loop without rethrowing.
							tryAgain = tries == 0;
							tries++;
							if (!tryAgain)
								LogFile.AddLog(ex);
						}
						else
						{
							// Any other ApplicationException is logged and rethrown to the outer
							// handler, which adds its message to the feedback.
							tryAgain = false;
							LogFile.AddLog(ex.Message, LogFile.LogLevel.Error);
							// The import failed, so none of its rows are shown or offered for save
							// or upload.
							import = null;
							throw;
						}
					}
					catch
					{
						// Any other exception type leaves the loop and reaches the outer catch
						// (Exception), which records a general abort message.
						tryAgain = false;
						throw;
					}
				}

				// move the data to the data grid
				step += 40;
				UpdateProgressBar(step, caption);

				// get the feedback from the import stage
				feedback = import.ResultListForActivities;

				// report the number of records validated
				feedback.AddText("Imported " + import.ImportedRows.Count.ToString() + " records.");

				// if empty result message and return
				if (import == null || import.ImportedRows.Count == 0)
				{
					// With zero rows the run stops here. There is no grid binding and no upload,
					// and the finally leaves Save and Upload disabled.
					feedback.AddText("Nothing valid was processed.");
					return;
				}
				else
				{
					// we have some data to show, or display any messages that there may have been
					feedback.AddText("Preparing data for display.");
				}

				// set warning label on textTab if applicable
				string messagesLabelTmp = "";
				// An error message replaces a warning message: with 2 warnings and 1 error, the
				// label shows the error text.
				if (feedback.NumberOfWarnings > 0)
					messagesLabelTmp = "There were warning messages received, please check the messages tab for details.";
				if (feedback.NumberOfErrors > 0)
					messagesLabelTmp = "There were errors messages received, please check the messages tab for details.";
				UpdateMessagesLabel(messagesLabelTmp);

				UpdateRTFBox(feedback.RTFText);

				// The grid is bound before the bar is forced to 100 and before any automatic
				// upload, so Upload sends the rows now on screen.
				DisplayGrid(mapping2);

				// The bar is forced to 100 whatever the earlier steps added up to. For Other they
				// total 10+40+40=90, and for SIMS 5+45+40=90.
				UpdateProgressBar(100, caption);

				// auto upload if needed.
				if (automaticUpload)
				{
					autoUploaded = true;
					// Upload runs on this same thread as part of the import run, so importing is
					// still true while it uploads.
					Upload();
				}
				else
				{
					ChangeTabs(0);
				}
					
			}
			catch(ApplicationException appErr)
			{
				// The automatic-upload note is added only when the error came before Upload was
				// called.
				if (automaticUpload && !autoUploaded)
				{
					feedback.AddText("automatic upload was not done because of the following error");
					LogFile.AddLog("automatic upload was not done because of the following error", LogFile.LogLevel.Info);
				}

				feedback.AddText(appErr.Message);

				LogFile.AddLog(appErr);
			}
			catch(Exception err)
			{
				if (automaticUpload && !autoUploaded)
				{
					feedback.AddText("automatic upload was not done because of the following error");
					LogFile.AddLog("automatic upload was not done because of the following error", LogFile.LogLevel.Info);
				}

				feedback.AddText("An error forced the import to abort.");

				LogFile.AddLog(err);
			}
			finally
			{
				// The finally block always clears importing. Save and Upload are enabled only when
				// the import produced rows, and Upload not when the login is local.
				importing = false;
				SetCursor(Cursors.Default);
				UpdateRTFBox(feedback.RTFText); 
				ShowProgressPanel(false);
				// For example, a run that read 0 rows gives imported false, which leaves both
				// buttons disabled.
				bool imported = import != null && import.ImportedRows.Count > 0;
				updateSaveButtonEnabled(imported);
				updateUploadButtonEnabled(imported && !Security.LoginIsLocal);

				LogFile.AddLog("Import run completed, Listing import log -----------", LogFile.LogLevel.Info);
				// Every feedback line is copied to the log between the two marker lines, whether
				// the run worked or not.
				foreach (string s in feedback.PlainText)
					LogFile.AddLog(s, LogFile.LogLevel.Info);
				LogFile.AddLog("completed. -----------", LogFile.LogLevel.Info);
			}
		}

		/// <summary>
		/// Sends the last import's rows through ExportToWeb, using the manual email from the web
		/// service credentials and the import's data source. It may run on a worker thread or
		/// inside Import for an automatic upload, so every UI update goes through the helpers.
		/// </summary>
		private void Upload()
		{
			int step = 0;
			string caption = "";

			try
			{
				SetCursor(Cursors.WaitCursor);
				LogFile.AddLog("Upload log", LogFile.LogLevel.Info);

				UpdateProgressRange(0, 100);
				step = 0;
				caption = "Uploading";
				UpdateProgressBar(step, caption);
				ShowProgressPanel(true);

				try
				{
					step = 20;
					UpdateProgressBar(step, caption);
					// Needs import to hold rows; for a manual upload this holds because Import's
					// finally enables the Upload button only then.
					ExportToWeb export = new ExportToWeb(Security.GetWebServiceCredentials().manualEmail, import.ImportedRows, isPupilImport, import.DataSource);
					step = 30;
					UpdateProgressBar(step, caption);

					// Passing feedback in and taking it back keeps the import messages and adds
					// the upload messages to the same list.
					export.ResultListForActivities = feedback;
					export.ExportTo();
					feedback = export.ResultListForActivities;
					step = 90;
					UpdateProgressBar(step, caption);
				}
				catch(Exception err)
				{
					// A failed upload is reported only in the feedback and the log; the inner
					// finally still refreshes the label and the Messages text.
					feedback.AddText(err.Message);
					LogFile.AddLog(err);
				}
				finally
				{
					// set warning label on textTab if applicable
					string messagesLabelTmp = "";
					// The same rule as in Import applies: error text takes the place of warning
					// text.
					if (feedback.NumberOfWarnings > 0)
						messagesLabelTmp = "There were warning messages received, please check the messages tab for details.";
					if (feedback.NumberOfErrors > 0)
						messagesLabelTmp = "There were errors messages received, please check the messages tab for details.";
					UpdateMessagesLabel(messagesLabelTmp);

					UpdateRTFBox(feedback.RTFText);
					step = 100;
					UpdateProgressBar(step, caption);
				}
			}
			finally
			{
				// Hides the panel and clears uploading even if updating the label or the text
				// threw.
				ShowProgressPanel(false);
				SetCursor(Cursors.Default);
				uploading = false;
			}
		}

		/// <summary>
		/// Asks for an XML path, checks it, and writes the last import's rows with ExportToFile. It
		/// runs on the UI thread, so it sets Cursor directly. Any failure is logged and shown in a
		/// message box, and the Messages text is refreshed either way.
		/// </summary>
		private void Save()
		{
			LogFile.AddLog("Export log", LogFile.LogLevel.Info);

			string saveFileName = "";
			try
			{
				saveFileDialog.CheckFileExists = false;
				saveFileDialog.Filter = "XML files (*.xml)|*.xml";
				if (saveFileDialog.ShowDialog() == DialogResult.OK)
					saveFileName = saveFileDialog.FileName; 
				else
					return;

				// The file's folder must exist.
				if (!Directory.Exists(Path.GetDirectoryName(saveFileName)))
				{
					System.Windows.Forms.MessageBox.Show("Output path is not valid.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}

				// The test is case-sensitive and needs ".xml" after the first character. "pupils"
				// becomes "pupils.xml", "a.xml" (index 1) is kept, and "A.XML" becomes
				// "A.XML.xml".
				if (saveFileName.LastIndexOf(".xml") < 1)
					saveFileName += ".xml";
				// The existence check uses the final name, after any ".xml" has been added;
				// answering No cancels the save.
				if (File.Exists(saveFileName))
					if (System.Windows.Forms.MessageBox.Show("Output file exists" + Environment.NewLine + "Overwrite?", "Confirm overwrite", MessageBoxButtons.YesNo) == DialogResult.No)
					{
						System.Windows.Forms.MessageBox.Show("Cannot overwrite file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return;
					}

				Cursor = Cursors.WaitCursor;
				Export export = new ExportToFile(saveFileName, import.ImportedRows, isPupilImport);
				export.ResultListForActivities = feedback;
				export.ExportTo();
				feedback = export.ResultListForActivities;
			}
			catch(Exception err)
			{
				LogFile.AddLog(err);
				System.Windows.Forms.MessageBox.Show("The file could not be saved." + Environment.NewLine + err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			finally
			{
				UpdateRTFBox(feedback.RTFText);
				Cursor = Cursors.Default;
			}
		}

		private void LoadMappings()
		{
			// populate the mapping combo box with available mapping options
			mappingSelection.Items.Clear();
			// The list was cleared above, so reloading it on every focus event adds no duplicates.
			foreach (string s in Mappings.GetMappings())
				mappingSelection.Items.Add(s);
		}

		/// <summary>
		/// Binds the last import's rows to the grid, then renames, sizes and orders the known
		/// columns using the mapping's display names. If called from a worker thread, it calls
		/// itself again on the UI thread through Invoke and returns.
		/// </summary>
		private void DisplayGrid(Mapping selectedMap)
		{
			if (resultsDataGrid.InvokeRequired)
			{
				GridDisplayer gd = new GridDisplayer(DisplayGrid);
				this.Invoke(gd, new object[]{selectedMap});
				return;
			}
			
			// set grid datasource
			resultsDataGrid.DataSource = import.ImportedRows;

			// set grid default cell style
			resultsDataGrid.Font = new Font(resultsDataGrid.DefaultCellStyle.Font.FontFamily, 8, FontStyle.Regular);

			// set grid permissions
			resultsDataGrid.AllowUserToAddRows = false;

			// set column styles and display positions - all fields
			int dispayIndex = 0;

			// The order of these calls sets the on-screen order. Each column that exists takes the
			// next display index, starting with the error flag at index 0 with width 10.
			SetColumnStyle("grErrorFlag", "Err", ref dispayIndex, 10);

			SetColumnStyle("grAdmissionNumber", selectedMap.ppAdmissionNumber.displayName, ref dispayIndex);
			SetColumnStyle("grUPN", selectedMap.ppUPN.displayName, ref dispayIndex);
			SetColumnStyle("grMISID", selectedMap.ppMISID.displayName, ref dispayIndex);
			SetColumnStyle("grChosenName", selectedMap.ppChosenName.displayName, ref dispayIndex);
			SetColumnStyle("grSurname", selectedMap.ppSurname.displayName, ref dispayIndex);
			SetColumnStyle("grDateOfBirth", selectedMap.ppDateOfBirth.displayName, ref dispayIndex);

			SetColumnStyle("grGender", selectedMap.ppGender.displayName, ref dispayIndex);
			SetColumnStyle("grgroup_code", selectedMap.ppgroup_code.displayName, ref dispayIndex);
			SetColumnStyle("grRegGroup", selectedMap.ppRegGroup.displayName, ref dispayIndex);
			SetColumnStyle("grSalutation", selectedMap.ppSalutation.displayName, ref dispayIndex);
			SetColumnStyle("grfree_meal", selectedMap.ppfree_meal.displayName, ref dispayIndex);
			SetColumnStyle("grfree_meal_start", selectedMap.ppfree_meal_start.displayName, ref dispayIndex);
			SetColumnStyle("grfree_meal_end", selectedMap.ppfree_meal_end.displayName, ref dispayIndex);
			SetColumnStyle("grDiet", selectedMap.ppDiet.displayName, ref dispayIndex);
			SetColumnStyle("grWeeklyMealPattern", selectedMap.ppWeeklyMealPattern.displayName, ref dispayIndex);
			SetColumnStyle("grMeal", selectedMap.ppMeal.displayName, ref dispayIndex);
			SetColumnStyle("grApartment", selectedMap.ppApartment.displayName, ref dispayIndex);
			SetColumnStyle("grHouseName", selectedMap.ppHouseName.displayName, ref dispayIndex);
			SetColumnStyle("grHouseNumber", selectedMap.ppHouseNumber.displayName, ref dispayIndex);
			SetColumnStyle("grStreet", selectedMap.ppStreet.displayName, ref dispayIndex);
			SetColumnStyle("grTown", selectedMap.ppTown.displayName, ref dispayIndex);
			SetColumnStyle("grDistrict", selectedMap.ppDistrict.displayName, ref dispayIndex);
			SetColumnStyle("grCounty", selectedMap.ppCounty.displayName, ref dispayIndex);
			SetColumnStyle("grPostcode", selectedMap.ppPostcode.displayName, ref dispayIndex);
			SetColumnStyle("grContactEmail", selectedMap.ppContactEmail.displayName, ref dispayIndex);
			SetColumnStyle("grContactMobile", selectedMap.ppContactMobile.displayName, ref dispayIndex);
			SetColumnStyle("grgroup_code1", selectedMap.ppgroup_code1.displayName, ref dispayIndex);
			SetColumnStyle("grRecoup", selectedMap.ppRecoup.displayName, ref dispayIndex);
			SetColumnStyle("grEthnicity", selectedMap.ppEthnicity.displayName, ref dispayIndex);
			SetColumnStyle("grReligion", selectedMap.ppReligion.displayName, ref dispayIndex);
			SetColumnStyle("grFSMTransitionalProtection", selectedMap.ppFSMTransitionalProtection.displayName, ref dispayIndex);

			// Rows are sorted by admission number only when the bound data has that column.
			if (resultsDataGrid.Columns["grAdmissionNumber"] != null)
				resultsDataGrid.Sort(resultsDataGrid.Columns["grAdmissionNumber"], System.ComponentModel.ListSortDirection.Ascending);
		}

		/// <summary>
		/// Delegates matching the helper signatures, used to move each helper onto the UI thread.
		/// </summary>
		private delegate void GridDisplayer(Mapping selectedMap);
		
		private delegate void ImportTabsChanger(int tabIndex);
		private delegate void ProgressPanelShower(bool visible);
		private delegate void RTFBoxUpdater(string RTFText);
		private delegate void ProgressBarUpdater( int newValue, string newCaption);
		private delegate void ProgressRangeUpdater(int progressBarMin, int progressBarMax);
		private delegate void MessageLabelUpdater(string message);
		private delegate void CursorSetter(Cursor cursor);
		private delegate void GridReadOnlyUpdater(bool readOnly);

		/// <summary>
		/// Every helper below follows one pattern. Called off the UI thread, it passes itself to
		/// Invoke, which blocks the worker until the UI thread has run it; otherwise it sets the
		/// control directly.
		/// </summary>
		private void SetCursor(Cursor cursor)
		{
			if (this.InvokeRequired)
			{
				CursorSetter cs = new CursorSetter(SetCursor);
				this.Invoke(cs, new object[]{cursor});
			}
			else
				this.Cursor = cursor;
		}

		private void UpdateGridReadOnly(bool readOnly)
		{
			if (this.InvokeRequired)
			{
				GridReadOnlyUpdater gr = new GridReadOnlyUpdater(UpdateGridReadOnly);
				this.Invoke(gr, new object[]{readOnly});
			}
			else
				resultsDataGrid.ReadOnly = readOnly;
		}

		private void ChangeTabs(int tabIndex)
		{
			if (importTabs.InvokeRequired)
			{
				ImportTabsChanger it = new ImportTabsChanger(ChangeTabs);
				this.Invoke(it, new object[]{tabIndex});
			}
			else
			{
				importTabs.SelectedIndex = 0;
			}
		}

		private void ShowProgressPanel(bool visible)
		{
			if (progresscPanel.InvokeRequired)
			{
				ProgressPanelShower psh = new ProgressPanelShower(ShowProgressPanel);
				this.Invoke(psh, new object[]{visible});
			}
			else
			{
				progresscPanel.Visible = visible;
			}
		}

		private void UpdateRTFBox(string RTFText)
		{
			if (cmessagesRichTextBox.InvokeRequired)
			{
				RTFBoxUpdater rb = new RTFBoxUpdater(UpdateRTFBox);
				this.Invoke(rb, new object[]{RTFText});
			}
			else
				cmessagesRichTextBox.Rtf = RTFText;

		}

		/// <summary>
		/// A value of -1 or an empty caption leaves that part unchanged. Any other value must lie
		/// inside the range, which Import and Upload both set to 0 to 100 first.
		/// </summary>
		private void UpdateProgressBar( int newValue, string newCaption)
		{
			if (progresscBar.InvokeRequired || progresscLabel.InvokeRequired)
			{
				ProgressBarUpdater pb = new ProgressBarUpdater(UpdateProgressBar);
				this.Invoke(pb, new object[]{newValue,newCaption});
			}
			else
			{
				if (newValue != -1)
					progresscBar.Value = newValue;
				if (newCaption != "")
					progresscLabel.Text = newCaption;
			}
		}
		private void UpdateProgressRange(int progressBarMin, int progressBarMax)
		{
			if (progresscBar.InvokeRequired)
			{
				ProgressRangeUpdater pr = new ProgressRangeUpdater(UpdateProgressRange);
				this.Invoke(pr, new object[]{progressBarMin, progressBarMax});
			}
			else
			{
				progresscBar.Minimum = progressBarMin;
				progresscBar.Maximum = progressBarMax;
			}
		}
		private void UpdateMessagesLabel(string messagesLabelTmp)
		{
			// The form is asked, since the hidden label may have no handle to tell by yet.
			if (this.InvokeRequired)
			{
				MessageLabelUpdater ml = new MessageLabelUpdater(UpdateMessagesLabel);
				this.Invoke(ml, new object[]{messagesLabelTmp});
			}
			else
			{
				// An empty message hides the label, so a run with no warnings or errors clears a
				// label left by an earlier run.
				if (messagesLabelTmp == "")
				{
					messagesLabel.Text = "";
					messagesLabel.Visible = false;
				}
				else
				{
					messagesLabel.Text = messagesLabelTmp;
					messagesLabel.Visible = true;
				}
			}
		}

		/// <summary>
		/// Styles the named column only if the bound data produced it. A missing column leaves
		/// displayIndex unchanged: with grUPN absent, grMISID takes index 2 instead of 3. Width and
		/// minimum width get the same value, so auto-sizing can widen the column but not shrink it
		/// below that value.
		/// </summary>
		private void SetColumnStyle(string columnName, string headerText, ref int displayIndex, int width = 100)
		{
			if (resultsDataGrid.Columns.Contains(columnName))
			{
				DataGridViewColumn dgvCol = resultsDataGrid.Columns[columnName];
				if (dgvCol != null)
				{
					dgvCol.HeaderText = headerText;
					dgvCol.Width = width;
					dgvCol.MinimumWidth = width;
					dgvCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
					dgvCol.DisplayIndex = displayIndex;
					displayIndex++;
				}
			}
		}

		private delegate void SaveButtonEnabler(bool enabled);
		private delegate void UploadButtonEnabler(bool enabled);

		/// <summary>
		/// Called from Import's finally, which may run on a worker thread.
		/// </summary>
		private void updateSaveButtonEnabled(bool enabled)
		{
			if (saveButton.InvokeRequired)
			{
				SaveButtonEnabler seb = new SaveButtonEnabler(updateSaveButtonEnabled);
				this.Invoke(seb, new object[] { enabled });
			}
			else
				saveButton.Enabled = enabled;
		}

		private void updateUploadButtonEnabled(bool enabled)
		{
			if (uploadButton.InvokeRequired)
			{
				UploadButtonEnabler ueb = new UploadButtonEnabler(updateUploadButtonEnabled);
				this.Invoke(ueb, new object[] { enabled });
			}
			else
				uploadButton.Enabled = enabled;
		}

		/// <summary>
		/// Save, Upload and Refresh show only on the Results tab. Load's failure paths and the SIMS
		/// Refresh path select the Messages tab, which hides them.
		/// </summary>
		private void importTabs_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (importTabs.SelectedIndex == 0)
			{
				saveButton.Visible = true;
				uploadButton.Visible = true;
				refreshButton.Visible = true;
			}
			else
			{
				saveButton.Visible = false;
				uploadButton.Visible = false;
				refreshButton.Visible = false;
			}
		}
	}
}
