/*
 * Manages a staff list held by a MISSyncCore.Staff.Import object: it is imported from a file or
 * the web service, shown and edited in a grid, saved, and exported to an XML file or the web. The
 * form keeps one shared myStaff object. Loading the form, importing and exporting each set or
 * replace it and then call ShowStaffManager, which reloads it and binds its StaffList to the grid.
 * Add, delete and header-click sorting change StaffList in place, and Save stores it. The tabs
 * follow that flow: Import (0), Manage (1), Upload (2).
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace MISSync
{
	public class StaffManager : System.Windows.Forms.Form
	{
		/// <summary>
		/// The list every handler works on; first set in StaffManager_Load, then replaced by
		/// imports and exports.
		/// </summary>
		private MISSyncCore.Staff.Import myStaff;
		/// <summary>
		/// Passed to each web upload as ExportResults; one instance is reused for every upload.
		/// </summary>
		MISSyncCore.Feedback		feedback;

		/// <summary>
		/// Direction of the next header-click sort; it starts false, so the first click sorts
		/// descending.
		/// </summary>
		private bool SortAsc;
		private System.Windows.Forms.TabPage manageTabPage;
		private System.Windows.Forms.GroupBox importGroupBox;
		private System.Windows.Forms.RadioButton wsStaffImportRadioButton;
		private System.Windows.Forms.Label staffImportWarningLabel;
		private System.Windows.Forms.RadioButton staffImportFileRadioButton;
		private System.Windows.Forms.TextBox fileNameTextBox;
		private System.Windows.Forms.Button importFileBrowseButton;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Button importButton;
		private System.Windows.Forms.DataGrid staffDataGrid;
		private System.Windows.Forms.Button addButton;
		private System.Windows.Forms.Button deleteButton;
		private System.Windows.Forms.Button saveButton;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.TabControl staffTabControl;
		private System.Windows.Forms.TabPage importTabPage;
		private System.Windows.Forms.TabPage uploadTabPage;
		private System.Windows.Forms.GroupBox exportGroupBox;
		private System.Windows.Forms.Button exportButton;
		private System.Windows.Forms.RadioButton staffExportWebRadioButton;
		private System.Windows.Forms.RadioButton staffExportFileRadioButton;
		private System.Windows.Forms.Label label12;
		private System.ComponentModel.Container components = null;

		public StaffManager()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			feedback = new MISSyncCore.Feedback();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(StaffManager));
			this.staffTabControl = new System.Windows.Forms.TabControl();
			this.importTabPage = new System.Windows.Forms.TabPage();
			this.importGroupBox = new System.Windows.Forms.GroupBox();
			this.importButton = new System.Windows.Forms.Button();
			this.wsStaffImportRadioButton = new System.Windows.Forms.RadioButton();
			this.staffImportWarningLabel = new System.Windows.Forms.Label();
			this.staffImportFileRadioButton = new System.Windows.Forms.RadioButton();
			this.fileNameTextBox = new System.Windows.Forms.TextBox();
			this.importFileBrowseButton = new System.Windows.Forms.Button();
			this.label11 = new System.Windows.Forms.Label();
			this.manageTabPage = new System.Windows.Forms.TabPage();
			this.saveButton = new System.Windows.Forms.Button();
			this.deleteButton = new System.Windows.Forms.Button();
			this.addButton = new System.Windows.Forms.Button();
			this.staffDataGrid = new System.Windows.Forms.DataGrid();
			this.uploadTabPage = new System.Windows.Forms.TabPage();
			this.exportGroupBox = new System.Windows.Forms.GroupBox();
			this.exportButton = new System.Windows.Forms.Button();
			this.staffExportWebRadioButton = new System.Windows.Forms.RadioButton();
			this.staffExportFileRadioButton = new System.Windows.Forms.RadioButton();
			this.label12 = new System.Windows.Forms.Label();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.staffTabControl.SuspendLayout();
			this.importTabPage.SuspendLayout();
			this.importGroupBox.SuspendLayout();
			this.manageTabPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.staffDataGrid)).BeginInit();
			this.uploadTabPage.SuspendLayout();
			this.exportGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// staffTabControl
			// 
			this.staffTabControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.staffTabControl.Controls.Add(this.importTabPage);
			this.staffTabControl.Controls.Add(this.manageTabPage);
			this.staffTabControl.Controls.Add(this.uploadTabPage);
			this.staffTabControl.Location = new System.Drawing.Point(8, 8);
			this.staffTabControl.Name = "staffTabControl";
			this.staffTabControl.SelectedIndex = 0;
			this.staffTabControl.Size = new System.Drawing.Size(656, 240);
			this.staffTabControl.TabIndex = 0;
			// 
			// importTabPage
			// 
			this.importTabPage.Controls.Add(this.importGroupBox);
			this.importTabPage.Location = new System.Drawing.Point(4, 22);
			this.importTabPage.Name = "importTabPage";
			this.importTabPage.Size = new System.Drawing.Size(648, 214);
			this.importTabPage.TabIndex = 0;
			this.importTabPage.Text = "Import";
			// 
			// importGroupBox
			// 
			this.importGroupBox.Controls.Add(this.importButton);
			this.importGroupBox.Controls.Add(this.wsStaffImportRadioButton);
			this.importGroupBox.Controls.Add(this.staffImportWarningLabel);
			this.importGroupBox.Controls.Add(this.staffImportFileRadioButton);
			this.importGroupBox.Controls.Add(this.fileNameTextBox);
			this.importGroupBox.Controls.Add(this.importFileBrowseButton);
			this.importGroupBox.Controls.Add(this.label11);
			this.importGroupBox.Location = new System.Drawing.Point(16, 16);
			this.importGroupBox.Name = "importGroupBox";
			this.importGroupBox.Size = new System.Drawing.Size(304, 192);
			this.importGroupBox.TabIndex = 0;
			this.importGroupBox.TabStop = false;
			this.importGroupBox.Text = "Import";
			// 
			// importButton
			// 
			this.importButton.Location = new System.Drawing.Point(104, 160);
			this.importButton.Name = "importButton";
			this.importButton.TabIndex = 24;
			this.importButton.Text = "Import";
			this.importButton.Click += new System.EventHandler(this.importButton_Click);
			// 
			// wsStaffImportRadioButton
			// 
			this.wsStaffImportRadioButton.Checked = true;
			this.wsStaffImportRadioButton.Location = new System.Drawing.Point(80, 112);
			this.wsStaffImportRadioButton.Name = "wsStaffImportRadioButton";
			this.wsStaffImportRadioButton.Size = new System.Drawing.Size(128, 24);
			this.wsStaffImportRadioButton.TabIndex = 23;
			this.wsStaffImportRadioButton.TabStop = true;
			this.wsStaffImportRadioButton.Text = "AltaNix web site";
			// 
			// staffImportWarningLabel
			// 
			this.staffImportWarningLabel.Location = new System.Drawing.Point(16, 24);
			this.staffImportWarningLabel.Name = "staffImportWarningLabel";
			this.staffImportWarningLabel.Size = new System.Drawing.Size(272, 23);
			this.staffImportWarningLabel.TabIndex = 22;
			this.staffImportWarningLabel.Text = "Importing a file will replace any staff currently stored.";
			// 
			// staffImportFileRadioButton
			// 
			this.staffImportFileRadioButton.Location = new System.Drawing.Point(80, 88);
			this.staffImportFileRadioButton.Name = "staffImportFileRadioButton";
			this.staffImportFileRadioButton.TabIndex = 21;
			this.staffImportFileRadioButton.Text = "File";
			// 
			// fileNameTextBox
			// 
			this.fileNameTextBox.Location = new System.Drawing.Point(80, 64);
			this.fileNameTextBox.Name = "fileNameTextBox";
			this.fileNameTextBox.Size = new System.Drawing.Size(168, 20);
			this.fileNameTextBox.TabIndex = 20;
			this.fileNameTextBox.Text = "";
			// 
			// importFileBrowseButton
			// 
			this.importFileBrowseButton.BackColor = System.Drawing.SystemColors.ControlLight;
			this.importFileBrowseButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.importFileBrowseButton.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.importFileBrowseButton.Image = ((System.Drawing.Image)(resources.GetObject("importFileBrowseButton.Image")));
			this.importFileBrowseButton.Location = new System.Drawing.Point(256, 56);
			this.importFileBrowseButton.Name = "importFileBrowseButton";
			this.importFileBrowseButton.Size = new System.Drawing.Size(36, 32);
			this.importFileBrowseButton.TabIndex = 19;
			this.importFileBrowseButton.Click += new System.EventHandler(this.importFileBrowseButton_Click);
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(16, 64);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(64, 23);
			this.label11.TabIndex = 18;
			this.label11.Text = "Import from";
			// 
			// manageTabPage
			// 
			this.manageTabPage.Controls.Add(this.saveButton);
			this.manageTabPage.Controls.Add(this.deleteButton);
			this.manageTabPage.Controls.Add(this.addButton);
			this.manageTabPage.Controls.Add(this.staffDataGrid);
			this.manageTabPage.Location = new System.Drawing.Point(4, 22);
			this.manageTabPage.Name = "manageTabPage";
			this.manageTabPage.Size = new System.Drawing.Size(648, 214);
			this.manageTabPage.TabIndex = 1;
			this.manageTabPage.Text = "Manage";
			// 
			// saveButton
			// 
			this.saveButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.saveButton.Location = new System.Drawing.Point(304, 184);
			this.saveButton.Name = "saveButton";
			this.saveButton.TabIndex = 3;
			this.saveButton.Text = "Save";
			this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
			// 
			// deleteButton
			// 
			this.deleteButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.deleteButton.Location = new System.Drawing.Point(560, 160);
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.TabIndex = 2;
			this.deleteButton.Text = "Delete";
			this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
			// 
			// addButton
			// 
			this.addButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.addButton.Location = new System.Drawing.Point(472, 160);
			this.addButton.Name = "addButton";
			this.addButton.TabIndex = 1;
			this.addButton.Text = "Add";
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			// 
			// staffDataGrid
			// 
			this.staffDataGrid.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.staffDataGrid.DataMember = "";
			this.staffDataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.staffDataGrid.Location = new System.Drawing.Point(8, 8);
			this.staffDataGrid.Name = "staffDataGrid";
			this.staffDataGrid.Size = new System.Drawing.Size(632, 144);
			this.staffDataGrid.TabIndex = 0;
			this.staffDataGrid.MouseUp += new System.Windows.Forms.MouseEventHandler(this.staffDataGrid_MouseUp);
			// 
			// uploadTabPage
			// 
			this.uploadTabPage.Controls.Add(this.exportGroupBox);
			this.uploadTabPage.Location = new System.Drawing.Point(4, 22);
			this.uploadTabPage.Name = "uploadTabPage";
			this.uploadTabPage.Size = new System.Drawing.Size(648, 214);
			this.uploadTabPage.TabIndex = 2;
			this.uploadTabPage.Text = "Upload";
			// 
			// exportGroupBox
			// 
			this.exportGroupBox.Controls.Add(this.exportButton);
			this.exportGroupBox.Controls.Add(this.staffExportWebRadioButton);
			this.exportGroupBox.Controls.Add(this.staffExportFileRadioButton);
			this.exportGroupBox.Controls.Add(this.label12);
			this.exportGroupBox.Location = new System.Drawing.Point(16, 16);
			this.exportGroupBox.Name = "exportGroupBox";
			this.exportGroupBox.Size = new System.Drawing.Size(304, 192);
			this.exportGroupBox.TabIndex = 2;
			this.exportGroupBox.TabStop = false;
			this.exportGroupBox.Text = "Export";
			// 
			// exportButton
			// 
			this.exportButton.Location = new System.Drawing.Point(104, 160);
			this.exportButton.Name = "exportButton";
			this.exportButton.TabIndex = 14;
			this.exportButton.Text = "Export";
			this.exportButton.Click += new System.EventHandler(this.exportButton_Click);
			// 
			// staffExportWebRadioButton
			// 
			this.staffExportWebRadioButton.Checked = true;
			this.staffExportWebRadioButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.staffExportWebRadioButton.Location = new System.Drawing.Point(80, 72);
			this.staffExportWebRadioButton.Name = "staffExportWebRadioButton";
			this.staffExportWebRadioButton.Size = new System.Drawing.Size(128, 24);
			this.staffExportWebRadioButton.TabIndex = 13;
			this.staffExportWebRadioButton.TabStop = true;
			this.staffExportWebRadioButton.Text = "AltaNix Web Site";
			// 
			// staffExportFileRadioButton
			// 
			this.staffExportFileRadioButton.Location = new System.Drawing.Point(80, 48);
			this.staffExportFileRadioButton.Name = "staffExportFileRadioButton";
			this.staffExportFileRadioButton.TabIndex = 12;
			this.staffExportFileRadioButton.Text = "File";
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(16, 48);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(56, 23);
			this.label12.TabIndex = 11;
			this.label12.Text = "Export to";
			// 
			// StaffManager
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(672, 254);
			this.Controls.Add(this.staffTabControl);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "StaffManager";
			this.Text = "Staff manager";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.StaffManager_Load);
			this.staffTabControl.ResumeLayout(false);
			this.importTabPage.ResumeLayout(false);
			this.importGroupBox.ResumeLayout(false);
			this.manageTabPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.staffDataGrid)).EndInit();
			this.uploadTabPage.ResumeLayout(false);
			this.exportGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void importFileBrowseButton_Click(object sender, System.EventArgs e)
		{

			// Example: with ACE the filter becomes "Excel template|*.xls;*.xlsx|XML file|*.xml";
			// without it, only *.xls is offered.
			string aceFileExtension = (MISSyncCore.ODBCHelper.MachineHasAce()) ? ";*.xlsx" : string.Empty;

			openFileDialog.DefaultExt=".xls";
			openFileDialog.Filter = string.Format("Excel template|*.xls{0}|XML file|*.xml", aceFileExtension);

			// Any result other than Cancel copies the path; the box can also be typed into
			// directly.
			if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
				fileNameTextBox.Text = openFileDialog.FileName;
		}

		private void importButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Both radio buttons sit in the same group box, so at most one of these two
				// branches runs.
				if(staffImportFileRadioButton.Checked)
				{
					// An empty path returns without a message, leaving myStaff and the grid as
					// they were.
					if (fileNameTextBox.Text == "")
						return;
					// Nothing is imported unless a file is read below.
					myStaff = new MISSyncCore.Staff.Import();

					// The ".xml" test runs first, and any match after the first character counts,
					// in any case. ".xlsx" contains ".xls", so those files also go to the worksheet
					// picker.
					if (fileNameTextBox.Text.IndexOf(".xml", StringComparison.InvariantCultureIgnoreCase) > 0)
					{
						this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
						// If ImportData throws, the outer catch reports it and myStaff stays the
						// Import created above.
						MISSyncCore.Staff.ImportOldExtractor staffImport = new MISSyncCore.Staff.ImportOldExtractor(fileNameTextBox.Text);
						staffImport.ImportData();
						myStaff = staffImport;
					}
					else if (fileNameTextBox.Text.IndexOf(".xls", StringComparison.InvariantCultureIgnoreCase) > 0)
					{
						// If no sheet is chosen nothing is read, and the count check below runs
						// against the Import created above.
						SelectWorkSheet sheetNameSelect = new SelectWorkSheet(fileNameTextBox.Text);
						sheetNameSelect.ShowDialog(this);
						// check that a sheet was selected before closing
						if (sheetNameSelect.SheetName != "")
						{
							this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
							MISSyncCore.Staff.ImportFromXLSTemplate staffImport = new MISSyncCore.Staff.ImportFromXLSTemplate(fileNameTextBox.Text, sheetNameSelect.SheetName);
							staffImport.ImportData();
							myStaff = staffImport;
						}
						// Needed because a form shown with ShowDialog is not disposed when it
						// closes.
						sheetNameSelect.Dispose();
					}
				}

				if (wsStaffImportRadioButton.Checked)
				{
					// The web import has its own catch so that a failure returns before the count
					// check.
					try
					{
						this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
						MISSyncCore.Staff.ImportFromWeb staffImport = new MISSyncCore.Staff.ImportFromWeb();
						staffImport.ImportData();
						myStaff = staffImport;
					}
					catch (Exception ex)
					{
						MISSyncCore.LogFile.AddLog(ex);
						MessageBox.Show("The import failed: " + ex.Message, "Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
					finally
					{
						this.Cursor = System.Windows.Forms.Cursors.Default;
					}

				}

				// Records are saved only in this branch. ShowStaffManager then reloads them
				// through Load and the Manage tab opens. With no records the form stays on the
				// Import tab.
				if (myStaff.StaffList.Count > 0) 
				{
					myStaff.Save();
					this.Cursor = System.Windows.Forms.Cursors.Default;
					MessageBox.Show("Imported "+ myStaff.StaffList.Count +" records", "Import", MessageBoxButtons.OK, MessageBoxIcon.Information);

					ShowStaffManager();
					staffTabControl.SelectedIndex = 1;
				}
				else
				{
					this.Cursor = System.Windows.Forms.Cursors.Default;
					MessageBox.Show("Nothing to import", "Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
					ShowStaffManager();
				}
			}
			catch (Exception ex)
			{
				// Catches file-import errors and failures in Save or ShowStaffManager.
				MISSyncCore.LogFile.AddLog(ex);
				MessageBox.Show("The import failed: " + ex.Message, "Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				this.Cursor = System.Windows.Forms.Cursors.Default;
			}
		}

		private void exportButton_Click(object sender, System.EventArgs e)
		{
			// Both branches export a separate Import filled by its own Load, not the myStaff list
			// bound to the grid.
			if (staffExportFileRadioButton.Checked)
			{
				saveFileDialog.DefaultExt = ".xml";
				saveFileDialog.Filter="XML files (*.xml)|*.xml";

				if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
				{
					try
					{
						this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
						MISSyncCore.Staff.Import staffExport = new MISSyncCore.Staff.Import();
						staffExport.Load();
						MISSyncCore.Staff.ExportToFile staffTo = new MISSyncCore.Staff.ExportToFile(saveFileDialog.FileName, staffExport.StaffList);
						staffTo.ExportTo();
						this.Cursor = System.Windows.Forms.Cursors.Default;
						MessageBox.Show("File has been saved", "Save", MessageBoxButtons.OK, MessageBoxIcon.Information);
						// After this the code falls through to the shared ShowStaffManager call
						// below, as it also does after a failed or cancelled save.
						myStaff = staffExport;
						ShowStaffManager();
					}
					catch (Exception ex)
					{
						MISSyncCore.LogFile.AddLog(ex);
						MessageBox.Show("File could not be saved","Save", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					finally
					{
						this.Cursor = System.Windows.Forms.Cursors.Default;
					}

				}
			}
			else if (staffExportWebRadioButton.Checked)
			{
				try
				{
					this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
					MISSyncCore.Staff.Import staffExport = new MISSyncCore.Staff.Import();
					staffExport.Load();
					// The credentials' manualEmail is handed to the uploader together with the
					// loaded list.
					MISSyncCore.Staff.ExportToWeb staffTo = new MISSyncCore.Staff.ExportToWeb(MISSyncCore.Configuration.Security.GetWebServiceCredentials().manualEmail, staffExport.StaffList);
						staffTo.ExportResults = feedback;
						// An empty list needs a Yes to go on; No returns before ExportTo, leaving
						// the tab unchanged. The cursor is reset first so the question is not
						// shown under a wait cursor.
						if (staffExport.StaffList.Count == 0)
						{
							this.Cursor = System.Windows.Forms.Cursors.Default;
							if (MessageBox.Show("The Staff list is empty. Uploading it will delete all staff on file. \n Continue?", "Empty List", MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.No)
								return;

							this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
						}

						staffTo.ExportTo();
						this.Cursor = System.Windows.Forms.Cursors.Default;
						// A failed upload is only reported; the code still replaces myStaff and
						// moves to the Manage tab.
						if (!staffTo.ExportSuccess)
						{
							MessageBox.Show(staffTo.ExportMessage, "Export", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
						else
						{
							MessageBox.Show(staffTo.ExportMessage, "Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
						myStaff = staffExport;
				}
				catch (Exception ex)
				{
					MISSyncCore.LogFile.AddLog(ex);
					// Returning here leaves the grid and the selected tab unchanged.
					MessageBox.Show("The upload failed: " + ex.Message, "Export", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				finally
				{
					this.Cursor = System.Windows.Forms.Cursors.Default;
				}
			}

			// Reached after any file-export outcome and after a web upload that did not return
			// early.
			ShowStaffManager();

			staffTabControl.SelectedIndex = 1;
		}

		/// <summary>
		/// Reloads through Load and adds a blank seven-field record if the list is empty, so the
		/// grid always has a row to edit.
		/// </summary>
		private void ShowStaffManager()
		{
			myStaff.Load();
			if (myStaff.StaffList.Count == 0)
			{
				myStaff.AddStaff("", "", "", "", "", "", "");
			}

			BindStaffGrid();
		}

		private void BindStaffGrid()
		{
			staffDataGrid.DataSource = myStaff.StaffList;
			DataGridTableStyle mapping = new DataGridTableStyle();
			// When the grid is bound to a list, it matches a table style by the list's type name,
			// so this style applies only while StaffList is an ArrayList.
			mapping.MappingName = "ArrayList";

			// UID
			int maxDataGridCellWidth = 100;
			DataGridTextBoxColumn dgCol = new DataGridTextBoxColumn();
			dgCol.MappingName = "UID";
			dgCol.HeaderText = "UID";
			dgCol.Width = maxDataGridCellWidth;
			mapping.GridColumnStyles.Add(dgCol);

			// Surname
			dgCol = new DataGridTextBoxColumn();
			dgCol.MappingName = "Surname";
			dgCol.HeaderText = "Surname";
			dgCol.Width = maxDataGridCellWidth;
			mapping.GridColumnStyles.Add(dgCol);

			// Forename
			dgCol = new DataGridTextBoxColumn();
			dgCol.MappingName = "Forename";
			dgCol.HeaderText = "Forename";
			dgCol.Width = maxDataGridCellWidth;
			mapping.GridColumnStyles.Add(dgCol);

			// Year Group
			dgCol = new DataGridTextBoxColumn();
			dgCol.MappingName = "YearGroup";
			dgCol.HeaderText = "Group";
			dgCol.Width = maxDataGridCellWidth;
			mapping.GridColumnStyles.Add(dgCol);

			// Class Group
			dgCol = new DataGridTextBoxColumn();
			dgCol.MappingName = "ClassGroup";
			dgCol.HeaderText = "Sub group";
			dgCol.Width = maxDataGridCellWidth;
			mapping.GridColumnStyles.Add(dgCol);

			// BindStaffGrid runs on every reload, and the collection does not accept a second
			// style with the same mapping name.
			staffDataGrid.TableStyles.Clear();
			staffDataGrid.TableStyles.Add(mapping);
		}

		private void addButton_Click(object sender, System.EventArgs e)
		{
			// An ArrayList sends no change notifications, so the grid is unbound and rebound to
			// show the new row.
			staffDataGrid.DataSource = null;
			myStaff.AddStaff("", "", "", "", "", "", "");
			staffDataGrid.SetDataBinding(myStaff.StaffList, "");
			staffDataGrid.Update();
			staffDataGrid.Refresh();
		}

		private void deleteButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Deleting the only row would empty the list, so a blank is added first. Example:
				// a list of 1 grows to 2, RemoveAt(0) runs, and the blank remains.
				if (staffDataGrid.CurrentRowIndex == 0 && myStaff.StaffList.Count == 1)
				{	// should have one record spare
					addButton_Click(sender, e);
				}

				// Any exception during removal is only logged; the user sees no message.
				int row = staffDataGrid.CurrentRowIndex;
				// Unbound while the list shrinks, as in addButton_Click.
				staffDataGrid.DataSource = null;
				myStaff.StaffList.RemoveAt(row);
				staffDataGrid.SetDataBinding(myStaff.StaffList, "");
				staffDataGrid.Update();
				staffDataGrid.Refresh();
			}
			catch (Exception ex)
			{
				MISSyncCore.LogFile.AddLog(ex);
			}
		}

		private void saveButton_Click(object sender, System.EventArgs e)
		{
			// After saving, the Upload tab opens as the next step.
			myStaff.Save();
			staffTabControl.SelectedIndex = 2;
		}

		private void StaffManager_Load(object sender, System.EventArgs e)
		{
			// A fresh Import, filled by Load inside ShowStaffManager, and the Import tab is shown
			// first.
			myStaff = new MISSyncCore.Staff.Import();
			ShowStaffManager();
			staffTabControl.SelectedIndex = 0;
		}

		private void staffDataGrid_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			DataGrid.HitTestInfo hit = staffDataGrid.HitTest(e.X, e.Y);
			// Row -1 means the click was not on a data row, as on a column header. A column
			// outside 0–4 leaves l and r empty, so nothing swaps but the direction still flips.
			if (hit.Row == -1)
			{
				// sort order
				MISSyncCore.Staff.Import.StaffRecord left, right;
				bool resort = true;
				// An in-place bubble sort with case-insensitive comparison, repeating passes until
				// one makes no swap. Example, descending by surname over [Ali, Cole, Baker]: pass
				// one swaps Cole up, giving [Cole, Ali, Baker], then Baker up, giving [Cole,
				// Baker, Ali]. Pass two swaps nothing.
				while(resort)
				{
					resort = false;
					left = (MISSyncCore.Staff.Import.StaffRecord)myStaff.StaffList[0];

					for(int i = 1; i < myStaff.StaffList.Count; i++)
					{
						right = (MISSyncCore.Staff.Import.StaffRecord)myStaff.StaffList[i];
						string l = "";
						string r = "";

						switch(hit.Column)
						{
							case 0:
								l = left.UID;
								r = right.UID;
								break;
							case 1:
								l = left.Surname;
								r = right.Surname;
								break;
							case 2:
								l = left.Forename;
								r = right.Forename;
								break;
							case 3:
								l = left.YearGroup;
								r = right.YearGroup;
								break;
							case 4:
								l = left.ClassGroup;
								r = right.ClassGroup;
								break;
						}

						bool swap = false;
						if (SortAsc)
							swap = string.Compare(r, l, true) < 0;
						else
							swap = string.Compare(r, l, true) > 0;
						if (swap)
						{
							resort = true;
							myStaff.StaffList.RemoveAt(i);
							myStaff.StaffList.Insert(i-1, right);
						}

						// Re-read from position i, so after a swap left is the item that moved
						// down, not the one just moved up.
						left = (MISSyncCore.Staff.Import.StaffRecord)myStaff.StaffList[i];
					}
				}

				// The next header click sorts the other way. Refresh is needed because the list
				// changed without a notification.
				SortAsc = !SortAsc;
				staffDataGrid.Refresh();
			}
		}
	}
}
