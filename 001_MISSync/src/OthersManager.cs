/*
 * A maximised form with three tabs (Import, Manage, Upload) that loads, edits and sends a list of
 * "other" records kept in the Import object held by myOthers. Import swaps myOthers for a file or
 * web importer, saves it if it has records and rebinds the grid. The Manage grid edits
 * myOthers.OtherList in place, and Save stores it. Upload has a new Import load the stored list
 * and sends it to an XML file or the web service. Every handler reads myOthers, which
 * OthersManager_Load sets first; ShowOthersManager reloads it and rebinds the grid after each
 * import or export.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using MISSyncCore.Configuration;
using MISSyncCore.Pupil;
using MISSyncCore.Others;
using Import = MISSyncCore.Others.Import;
using Export = MISSyncCore.Others.Export;
using ExportToFile = MISSyncCore.Others.ExportToFile;
using ExportToWeb = MISSyncCore.Others.ExportToWeb;

namespace MISSync
{
	/// <summary>
	/// Summary description for OthersManager.
	/// </summary>
	public class OthersManager : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox importGroupBox;
		private System.Windows.Forms.Button importButton;
		private System.Windows.Forms.Label staffImportWarningLabel;
		private System.Windows.Forms.TextBox fileNameTextBox;
		private System.Windows.Forms.Button importFileBrowseButton;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.TabPage manageTabPage;
		private System.Windows.Forms.Button saveButton;
		private System.Windows.Forms.Button deleteButton;
		private System.Windows.Forms.Button addButton;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.RadioButton wsImportRadioButton;
		private System.Windows.Forms.RadioButton importFileRadioButton;
		/// <summary>
		/// The list the grid is bound to. Import and export replace this object, so the grid must
		/// be rebound afterwards through ShowOthersManager.
		/// </summary>
		private Import myOthers;
		private System.Windows.Forms.DataGrid editDataGrid;
		private System.Windows.Forms.TabPage importTabPage;
		private System.Windows.Forms.TabPage uploadTabPage;
		/// <summary>
		/// Built once in the constructor and handed to every web export as its ExportResults.
		/// </summary>
		private MISSyncCore.Feedback feedback;
		/// <summary>
		/// Starts false, so the first header click sorts descending; each click flips it.
		/// </summary>
		private bool SortAsc;
		private System.Windows.Forms.GroupBox exportGroupBox;
		private System.Windows.Forms.Button exportButton;
		private System.Windows.Forms.RadioButton exportWebRadioButton;
		private System.Windows.Forms.RadioButton exportFileRadioButton;
		private System.Windows.Forms.Label label12;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        public OthersManager()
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
				if(components != null)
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OthersManager));
            this.tabControl = new System.Windows.Forms.TabControl();
            this.importTabPage = new System.Windows.Forms.TabPage();
            this.importGroupBox = new System.Windows.Forms.GroupBox();
            this.importButton = new System.Windows.Forms.Button();
            this.wsImportRadioButton = new System.Windows.Forms.RadioButton();
            this.staffImportWarningLabel = new System.Windows.Forms.Label();
            this.importFileRadioButton = new System.Windows.Forms.RadioButton();
            this.fileNameTextBox = new System.Windows.Forms.TextBox();
            this.importFileBrowseButton = new System.Windows.Forms.Button();
            this.label11 = new System.Windows.Forms.Label();
            this.manageTabPage = new System.Windows.Forms.TabPage();
            this.saveButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.addButton = new System.Windows.Forms.Button();
            this.editDataGrid = new System.Windows.Forms.DataGrid();
            this.uploadTabPage = new System.Windows.Forms.TabPage();
            this.exportGroupBox = new System.Windows.Forms.GroupBox();
            this.exportButton = new System.Windows.Forms.Button();
            this.exportWebRadioButton = new System.Windows.Forms.RadioButton();
            this.exportFileRadioButton = new System.Windows.Forms.RadioButton();
            this.label12 = new System.Windows.Forms.Label();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.tabControl.SuspendLayout();
            this.importTabPage.SuspendLayout();
            this.importGroupBox.SuspendLayout();
            this.manageTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.editDataGrid)).BeginInit();
            this.uploadTabPage.SuspendLayout();
            this.exportGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.importTabPage);
            this.tabControl.Controls.Add(this.manageTabPage);
            this.tabControl.Controls.Add(this.uploadTabPage);
            this.tabControl.Location = new System.Drawing.Point(8, 8);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(656, 240);
            this.tabControl.TabIndex = 1;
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
            this.importGroupBox.Controls.Add(this.wsImportRadioButton);
            this.importGroupBox.Controls.Add(this.staffImportWarningLabel);
            this.importGroupBox.Controls.Add(this.importFileRadioButton);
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
            // wsImportRadioButton
            // 
            this.wsImportRadioButton.Checked = true;
            this.wsImportRadioButton.Location = new System.Drawing.Point(80, 112);
            this.wsImportRadioButton.Name = "wsImportRadioButton";
            this.wsImportRadioButton.Size = new System.Drawing.Size(128, 24);
            this.wsImportRadioButton.TabIndex = 23;
            this.wsImportRadioButton.TabStop = true;
            this.wsImportRadioButton.Text = "AltaNix web site";
            // 
            // staffImportWarningLabel
            // 
            this.staffImportWarningLabel.Location = new System.Drawing.Point(16, 24);
            this.staffImportWarningLabel.Name = "staffImportWarningLabel";
            this.staffImportWarningLabel.Size = new System.Drawing.Size(272, 23);
            this.staffImportWarningLabel.TabIndex = 22;
            this.staffImportWarningLabel.Text = "Importing a file will replace any \'others\' currently stored.";
            // 
            // importFileRadioButton
            // 
            this.importFileRadioButton.Location = new System.Drawing.Point(80, 88);
            this.importFileRadioButton.Name = "importFileRadioButton";
            this.importFileRadioButton.TabIndex = 21;
            this.importFileRadioButton.Text = "File";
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
            this.manageTabPage.Controls.Add(this.editDataGrid);
            this.manageTabPage.Location = new System.Drawing.Point(4, 22);
            this.manageTabPage.Name = "manageTabPage";
            this.manageTabPage.Size = new System.Drawing.Size(648, 214);
            this.manageTabPage.TabIndex = 1;
            this.manageTabPage.Text = "Manage";
            this.manageTabPage.Visible = false;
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
            this.deleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.deleteButton.Location = new System.Drawing.Point(560, 160);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.TabIndex = 2;
            this.deleteButton.Text = "Delete";
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // addButton
            // 
            this.addButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.addButton.Location = new System.Drawing.Point(472, 160);
            this.addButton.Name = "addButton";
            this.addButton.TabIndex = 1;
            this.addButton.Text = "Add";
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // editDataGrid
            // 
            this.editDataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.editDataGrid.DataMember = "";
            this.editDataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.editDataGrid.Location = new System.Drawing.Point(8, 8);
            this.editDataGrid.Name = "editDataGrid";
            this.editDataGrid.Size = new System.Drawing.Size(632, 144);
            this.editDataGrid.TabIndex = 0;
            this.editDataGrid.MouseUp += new System.Windows.Forms.MouseEventHandler(this.editDataGrid_MouseUp);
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
            this.exportGroupBox.Controls.Add(this.exportWebRadioButton);
            this.exportGroupBox.Controls.Add(this.exportFileRadioButton);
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
            // exportWebRadioButton
            // 
            this.exportWebRadioButton.Checked = true;
            this.exportWebRadioButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.exportWebRadioButton.Location = new System.Drawing.Point(80, 72);
            this.exportWebRadioButton.Name = "exportWebRadioButton";
            this.exportWebRadioButton.Size = new System.Drawing.Size(128, 24);
            this.exportWebRadioButton.TabIndex = 13;
            this.exportWebRadioButton.TabStop = true;
            this.exportWebRadioButton.Text = "AltaNix Web Site";
            // 
            // exportFileRadioButton
            // 
            this.exportFileRadioButton.Location = new System.Drawing.Point(80, 48);
            this.exportFileRadioButton.Name = "exportFileRadioButton";
            this.exportFileRadioButton.TabIndex = 12;
            this.exportFileRadioButton.Text = "File";
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(16, 48);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(56, 23);
            this.label12.TabIndex = 11;
            this.label12.Text = "Export to";
            // 
            // OthersManager
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(672, 254);
            this.Controls.Add(this.tabControl);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "OthersManager";
            this.Text = "Others manager";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.OthersManager_Load);
            this.tabControl.ResumeLayout(false);
            this.importTabPage.ResumeLayout(false);
            this.importGroupBox.ResumeLayout(false);
            this.manageTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.editDataGrid)).EndInit();
            this.uploadTabPage.ResumeLayout(false);
            this.exportGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		private void importFileBrowseButton_Click(object sender, System.EventArgs e)
		{
			// Use an Excel filter if Access has been installed
			string		xlsxOption	= (MISSyncCore.ODBCHelper.MachineHasAce() ? ";*.xlsx" : string.Empty);

			// With ACE present the filter becomes "Excel template|*.xls;*.xlsx", otherwise "Excel
			// template|*.xls".
			openFileDialog.DefaultExt = ".xls";
			openFileDialog.Filter = string.Format("Excel template|*.xls{0}", xlsxOption);

			// Cancel leaves the text box as it was; the path can also be typed by hand.
			if (openFileDialog.ShowDialog() != DialogResult.Cancel)
			{
				this.fileNameTextBox.Text = openFileDialog.FileName;
			}
		}

		/// <summary>
		/// Replaces the stored others from the chosen source, saves the result and reloads the
		/// grid. Only Excel files are read; a skipped import reports that nothing was imported.
		/// </summary>
		private void importButton_Click(object sender, System.EventArgs e)
		{
			// Both radio buttons sit in one group box and exclude each other, so at most one
			// branch below runs.
			if (this.importFileRadioButton.Checked)
			{
				// An empty path returns with no message and leaves myOthers unchanged.
				if (this.fileNameTextBox.Text == "")
				{
					return;
				}
				// The match must be after position 0, so a name that starts with ".xls" is treated
				// as not being a spreadsheet. A name that fails this test imports nothing.
				if (this.fileNameTextBox.Text.IndexOf(".xls", StringComparison.InvariantCultureIgnoreCase) > 0)
				{
					// SelectWorkSheet may close itself during its Load, with no sheet chosen when
					// the workbook has none or with the only sheet chosen when it has one.
					SelectWorkSheet sws = new SelectWorkSheet(fileNameTextBox.Text);
					sws.ShowDialog(this);
					// Nothing is imported unless a sheet is read below.
					myOthers = new Import();

					// SheetName stays empty when the workbook has no sheets, so nothing is
					// imported.
					if (sws.SheetName != "")
					{
						// myOthers takes the importer only after ImportData returns; an exception
						// from ImportData is not caught here.
						ImportFromFile ims = new ImportFromFile(this.fileNameTextBox.Text, sws.SheetName);
						ims.ImportData();
						myOthers = ims;
					}
					sws.Dispose();
				}
				else
				{
					MessageBox.Show("Nothing to import", "Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}
			if (this.wsImportRadioButton.Checked)
			{
				// A failure in the web import is shown, and myOthers keeps its list.
				try
				{
					this.Cursor = Cursors.WaitCursor;
					ImportFromWeb imw = new ImportFromWeb();
					imw.ImportData();
					// Assigned only after ImportData succeeds, so a failed import leaves the
					// previous object in place.
					myOthers = imw;
				}
				catch (Exception ex)
				{
					MISSyncCore.LogFile.AddLog(ex);
					MessageBox.Show("The import failed: " + ex.Message, "Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				finally
				{
					this.Cursor = Cursors.Default;
				}
			}
			// Save runs only when records arrived, so an empty import does not overwrite the
			// stored list.
			if (myOthers.OtherList.Count > 0)
			{
				myOthers.Save();
				MessageBox.Show("Imported " + myOthers.OtherList.Count + " records", "Import", MessageBoxButtons.OK, MessageBoxIcon.Information);
				ShowOthersManager();
				// Index 1 is the Manage tab, where the imported rows can be checked.
				this.tabControl.SelectedIndex = 1;
			}
			else
			{
				MessageBox.Show("Nothing to import", "Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
				ShowOthersManager();
			}
		}

		private void exportButton_Click(object sender, System.EventArgs e)
		{
			if (this.exportFileRadioButton.Checked)
			{
				this.saveFileDialog.DefaultExt = ".xml";
				this.saveFileDialog.Filter = "XML files (*.xml)|*.xml";
				if (this.saveFileDialog.ShowDialog() != DialogResult.Cancel)
				{
					try
					{
						this.Cursor = Cursors.WaitCursor;
						// The exported list comes from a new Import's Load, not from the grid's
						// list in myOthers.
						Import ims = new Import();
						ims.Load();
						Export exf = new ExportToFile(saveFileDialog.FileName, ims.OtherList);
						exf.ExportTo();
						this.Cursor = Cursors.Default;
						MessageBox.Show("File has been saved", "Save", MessageBoxButtons.OK, MessageBoxIcon.Information);
						// Reached only after the export succeeds; the reload at the end of the
						// method then binds this object.
						myOthers = ims;
					}
					catch
					{
						this.Cursor = Cursors.Default;
						MessageBox.Show("File could not be saved", "Save", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					finally
					{
						this.Cursor = Cursors.Default;
					}
				}
			}
			else if (this.exportWebRadioButton.Checked)
			{
				try
				{
					this.Cursor = Cursors.WaitCursor;
					Import ims = new Import();
					ims.Load();
					// Asks for confirmation because uploading an empty list is said to delete
					// every remote record.
					if (ims.OtherList.Count == 0)
					{
						// The wait cursor is cleared first so it does not show over the question.
						this.Cursor = Cursors.Default;
						if (MessageBox.Show("The others list is empty. Uploading it will delete all others and others on file. \n Continue?", 
							"Empty List", 
							MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.No)
						{
							return;
						}
						this.Cursor = Cursors.WaitCursor;
					}
					// Get username for email contact
					webServiceCedentials	ws = Security.GetWebServiceCredentials();
					// The manualEmail from the stored web service credentials goes with the upload
					// as the contact address.
					Export exw = new ExportToWeb(ws.manualEmail, ims.OtherList);
					exw.ExportResults = this.feedback;
					exw.ExportTo();
					// Both outcomes show the exporter's own message; only the icon differs.
					if (!exw.ExportSuccess)
					{
						MessageBox.Show(exw.ExportMessage, "Export", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					else
					{
						MessageBox.Show(exw.ExportMessage, "Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
					myOthers = ims;
				}
				catch (Exception ex)
				{
					MISSyncCore.LogFile.AddLog(ex);
					MessageBox.Show("The upload failed: " + ex.Message, "Export", MessageBoxButtons.OK, MessageBoxIcon.Error);
					// Returning skips the reload and tab switch at the end of the method.
					return;
				}
				finally
				{
					this.Cursor = Cursors.Default;
				}
			}
			// Also reached after a cancelled save dialog, so the grid is reloaded and the Manage
			// tab shown then too.
			ShowOthersManager();
			this.tabControl.SelectedIndex = 1;
		}

		private void ShowOthersManager()
		{
			// Load runs on whatever object myOthers holds at the time, the file or web importer
			// included.
			myOthers.Load();
			if (myOthers.OtherList.Count == 0)
			{
				// A blank record keeps at least one row in the grid to edit.
				myOthers.AddOther("", "", "", "", "");
			}
			BindOthersGrid();
		}

		private void BindOthersGrid()
		{
			this.editDataGrid.DataSource = myOthers.OtherList;

			DataGridTableStyle editGridStyle = new DataGridTableStyle();
			// DataGrid applies this style only when the bound list's type name is ArrayList.
			editGridStyle.MappingName = "ArrayList";
			// All five columns are 100 pixels wide, 500 in total inside the 632-pixel grid.
			int colWidth = 100;
			DataGridTextBoxColumn colStyle = new DataGridTextBoxColumn();
			colStyle.MappingName = "UID";
			colStyle.HeaderText = "UID";
			colStyle.Width = colWidth;
			editGridStyle.GridColumnStyles.Add(colStyle);

			colStyle = new DataGridTextBoxColumn();
			colStyle.MappingName = "Surname";
			colStyle.HeaderText = "Surname";
			colStyle.Width = colWidth;
			editGridStyle.GridColumnStyles.Add(colStyle);

			colStyle = new DataGridTextBoxColumn();
			colStyle.MappingName = "Forename";
			colStyle.HeaderText = "Forename";
			colStyle.Width = colWidth;
			editGridStyle.GridColumnStyles.Add(colStyle);

			// Columns run UID, Surname, Forename, YearGroup, ClassGroup; editDataGrid_MouseUp maps
			// header indexes 0 to 4 in this same order.
			colStyle = new DataGridTextBoxColumn();
			colStyle.MappingName = "YearGroup";
			colStyle.HeaderText = "Group";
			colStyle.Width = colWidth;
			editGridStyle.GridColumnStyles.Add(colStyle);

			colStyle = new DataGridTextBoxColumn();
			colStyle.MappingName = "ClassGroup";
			colStyle.HeaderText = "Sub group";
			colStyle.Width = colWidth;
			editGridStyle.GridColumnStyles.Add(colStyle);

			// Cleared first because each call builds a new style with the same MappingName.
			this.editDataGrid.TableStyles.Clear();
			this.editDataGrid.TableStyles.Add(editGridStyle);
		}

		private void addButton_Click(object sender, System.EventArgs e)
		{
			// ArrayList raises no change events, so the grid is unbound and bound again to show
			// the new row.
			this.editDataGrid.DataSource = null;
			myOthers.OtherList.Add(new Import.OtherRecord());
			this.editDataGrid.SetDataBinding(myOthers.OtherList, "");
			this.editDataGrid.Update();
			this.editDataGrid.Refresh();
		}

		/// <summary>
		/// Removes the current row.
		/// </summary>
		private void deleteButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Deleting the only row first adds a blank one: the count goes 1 to 2, index 0 is
				// removed, and the blank row stays.
				if ((this.editDataGrid.CurrentRowIndex == 0) && (this.myOthers.OtherList.Count == 1))
				{
					addButton_Click(sender, e);
				}
				int i = this.editDataGrid.CurrentRowIndex;
				// Unbound while the list shrinks, as in addButton_Click.
				this.editDataGrid.DataSource = null;
				myOthers.OtherList.RemoveAt(i);
				this.editDataGrid.SetDataBinding(myOthers.OtherList, "");
				this.editDataGrid.Update();
				this.editDataGrid.Refresh();
			}
			catch (Exception exc)
			{
				MISSyncCore.LogFile.AddLog(exc);
			}
		}

		private void saveButton_Click(object sender, System.EventArgs e)
		{
			myOthers.Save();
			// Index 2 is the Upload tab, the next step after saving.
			this.tabControl.SelectedIndex = 2;
		}

		private void OthersManager_Load(object sender, System.EventArgs e)
		{
			// First assignment of myOthers, which every button handler relies on.
			myOthers = new Import();
			ShowOthersManager();
			this.tabControl.SelectedIndex = 0;
		}

		private void editDataGrid_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			DataGrid.HitTestInfo hti = this.editDataGrid.HitTest(e.X, e.Y);
			// Row is -1 for a click outside the data rows, such as on a column header; a header
			// click sorts by that column.
			if (hti.Row == -1)
			{
				// Bubble sort on the bound list: passes repeat until one makes no swap.
				bool sorted = true;
				while (sorted)
				{
					sorted = false;
					Import.OtherRecord r1, r2;
					r1 = (Import.OtherRecord) myOthers.OtherList[0];
					for (int ctr = 1; ctr < myOthers.OtherList.Count; ctr++)
					{
						r2 = (Import.OtherRecord) myOthers.OtherList[ctr];
						string r1Key = "";
						string r2Key = "";
						// A column outside 0 to 4 leaves both keys empty, so nothing moves, but
						// SortAsc still flips.
						switch (hti.Column)
						{
								// uid
							case 0:
								r1Key = r1.UID;
								r2Key = r2.UID;
								break;
								// surname
							case 1:
								r1Key = r1.Surname;
								r2Key = r2.Surname;
								break;
								// forename
							case 2:
								r1Key = r1.Forename;
								r2Key = r2.Forename;
								break;
								// group
							case 3:
								r1Key = r1.YearGroup;
								r2Key = r2.YearGroup;
								break;
								// sub-group
							case 4:
								r1Key = r1.ClassGroup;
								r2Key = r2.ClassGroup;
								break;
							default:
								break;
						}
						bool swap;
						// are we sorting ascending or descending
						if (this.SortAsc)
						{
							// Ascending, with r1 "Smith" and r2 "Jones": Compare("Jones", "Smith")
							// is below 0, so Jones moves up.
							swap = (String.Compare(r2Key, r1Key, StringComparison.InvariantCultureIgnoreCase)<0);
						}
						else
						{
							swap = (String.Compare(r2Key, r1Key, StringComparison.InvariantCultureIgnoreCase)>0);
						}
						if (swap)
						{
							sorted = true;
							// Removing r2 and inserting it at ctr-1 swaps the two neighbours.
							myOthers.OtherList.RemoveAt(ctr);
							myOthers.OtherList.Insert(ctr-1, r2);
						}
						// After a swap this is the old r1 again, so the same value keeps moving
						// along the pass.
						r1 = (Import.OtherRecord) myOthers.OtherList[ctr];
					}
				}
				this.SortAsc = !this.SortAsc;
				// Refresh is enough because the same ArrayList was reordered in place.
				this.editDataGrid.Refresh();
			}
		}
	}
}
