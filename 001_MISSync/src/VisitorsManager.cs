/*
 * Provides a tabbed window for loading a visitor list from a spreadsheet or a web service, editing
 * it in a grid, saving it, and sending it to a file or the web. The field myVisitors holds the
 * working list that every handler reads or replaces. Import and export each end by calling
 * ShowVisitorManager, which reloads the list and rebinds the grid. The grid is bound straight to
 * an ArrayList, so adding or deleting rows unbinds and rebinds it to show the new row count.
 * Clicking a column header sorts the list in place, and each click reverses the direction of the
 * next one.
 */
namespace MISSync
{
  using System;
  using System.Drawing;
  using System.Collections;
  using System.ComponentModel;
  using System.Windows.Forms;
  using System.Configuration;

  /// <summary>
  /// Import visitor process
  /// Load the list from web or file
  /// Edit records and save changes
  /// When webservice importing - upload changes
  /// </summary>
  public class VisitorsManager : System.Windows.Forms.Form
  {
    private System.Windows.Forms.GroupBox importGroupBox;
    private System.Windows.Forms.Button importButton;
    private System.Windows.Forms.RadioButton wsImportRadioButton;
    private System.Windows.Forms.Label importWarningLabel;
    private System.Windows.Forms.RadioButton importFileRadioButton;
    private System.Windows.Forms.TextBox fileNameTextBox;
    private System.Windows.Forms.Button importFileBrowseButton;
    private System.Windows.Forms.Label label11;
    private System.Windows.Forms.TabPage manageTabPage;
    private System.Windows.Forms.Button saveButton;
    private System.Windows.Forms.Button deleteButton;
    private System.Windows.Forms.Button addButton;
    private System.Windows.Forms.OpenFileDialog openFileDialog;
    private System.Windows.Forms.SaveFileDialog saveFileDialog;
    private System.Windows.Forms.DataGrid editDataGrid;
    private System.Windows.Forms.TabControl tabControl;
    private System.Windows.Forms.TabPage importTabPage;
    private System.Windows.Forms.TabPage uploadTabPage;
    private System.Windows.Forms.GroupBox exportGroupBox;
    private System.Windows.Forms.Button exportButton;
    private System.Windows.Forms.RadioButton exportWebRadioButton;
    private System.Windows.Forms.RadioButton exportFileRadioButton;
    private System.Windows.Forms.Label label12;
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Working visitor list shared by every handler; import and export replace it with a new Import
    /// instance, and the grid is bound to its VisitorList.
    /// </summary>
    private MISSyncCore.Visitors.Import myVisitors;
    /// <summary>
    /// Starts false, so the first header click sorts descending and later clicks alternate.
    /// </summary>
    private bool SortAsc;
    /// <summary>
    /// Passed to the web export as its ExportResults.
    /// </summary>
    private MISSyncCore.Feedback feedback;

    public VisitorsManager()
    {
      InitializeComponent();
      feedback = new MISSyncCore.Feedback();
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }
    private void InitializeComponent()
    {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(VisitorsManager));
      this.tabControl = new System.Windows.Forms.TabControl();
      this.importTabPage = new System.Windows.Forms.TabPage();
      this.importGroupBox = new System.Windows.Forms.GroupBox();
      this.importButton = new System.Windows.Forms.Button();
      this.wsImportRadioButton = new System.Windows.Forms.RadioButton();
      this.importWarningLabel = new System.Windows.Forms.Label();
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
      this.tabControl.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right);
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
      this.importGroupBox.Controls.Add(this.importWarningLabel);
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
      this.importButton.Click += new EventHandler(this.importButton_Click);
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
      // importWarningLabel
      // 
      this.importWarningLabel.Location = new System.Drawing.Point(16, 24);
      this.importWarningLabel.Name = "importWarningLabel";
      this.importWarningLabel.Size = new System.Drawing.Size(272, 32);
      this.importWarningLabel.TabIndex = 22;
      this.importWarningLabel.Text = "Importing a file will replace any visitors currently stored.";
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
      this.importFileBrowseButton.Click += new EventHandler(this.importFileBrowseButton_Click);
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
      this.saveButton.Click += new EventHandler(this.saveButton_Click);
      // 
      // deleteButton
      // 
      this.deleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.deleteButton.Location = new System.Drawing.Point(560, 160);
      this.deleteButton.Name = "deleteButton";
      this.deleteButton.TabIndex = 2;
      this.deleteButton.Text = "Delete";
      this.deleteButton.Click += new EventHandler(this.deleteButton_Click);
      // 
      // addButton
      // 
      this.addButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.addButton.Location = new System.Drawing.Point(472, 160);
      this.addButton.Name = "addButton";
      this.addButton.TabIndex = 1;
      this.addButton.Text = "Add";
      this.addButton.Click += new EventHandler(this.addButton_Click);
      // 
      // editDataGrid
      // 
      this.editDataGrid.Anchor = (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right));
      this.editDataGrid.DataMember = "";
      this.editDataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
      this.editDataGrid.Location = new System.Drawing.Point(8, 8);
      this.editDataGrid.Name = "editDataGrid";
      this.editDataGrid.Size = new System.Drawing.Size(632, 144);
      this.editDataGrid.TabIndex = 0;
      this.editDataGrid.MouseUp += new MouseEventHandler(this.editDataGrid_MouseUp);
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
      this.exportButton.Click += new EventHandler(this.exportButton_Click);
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
      // VisitorsManager
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(672, 254);
      this.Controls.Add(this.tabControl);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "VisitorsManager";
      this.Text = "Visitors manager";
      this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
      this.Load += new EventHandler(this.VisitorsManager_Load);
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

    /// <summary>
    /// Locate a visitor export file
    /// </summary>
    private void importFileBrowseButton_Click(object sender, System.EventArgs e)
    {
      // The ".xlsx" pattern is offered only when MachineHasAce returns true, giving the filter
      // "*.xls;*.xlsx"; otherwise only "*.xls" is listed.
      string viaAccess = MISSyncCore.ODBCHelper.MachineHasAce() ? ";*.xlsx" : string.Empty;

      openFileDialog.DefaultExt = ".xls";
      openFileDialog.Filter = string.Format("Excel template|*.xls{0}", viaAccess);

      // Any result other than Cancel copies the chosen path into the text box, which
      // importButton_Click reads.
      if(openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
      {
        fileNameTextBox.Text = openFileDialog.FileName;
      }
    }
    
    /// <summary>
    /// Import the visitors
    /// Show visitors and switch to Manage tab
    /// </summary>
    private void importButton_Click(object sender, System.EventArgs e)
    {
      if(importFileRadioButton.Checked)
      {
        if(fileNameTextBox.Text == "")
        {
          return;
        }
        // Nothing is imported unless a worksheet is read below.
        myVisitors = new MISSyncCore.Visitors.Import();

        // The test is "greater than zero", so ".xls" must appear after the first character;
        // ".xlsx" paths also match.
        if(fileNameTextBox.Text.IndexOf(".xls", StringComparison.InvariantCultureIgnoreCase) > 0)
        {
          SelectWorkSheet selectWS = new SelectWorkSheet(fileNameTextBox.Text);
          // The modal dialog lets the user pick a worksheet, whose name is read from SheetName
          // after the dialog closes.
          selectWS.ShowDialog(this);
          // An empty SheetName means no sheet was chosen, so nothing is imported.
          if(selectWS.SheetName != "")
          {
            MISSyncCore.Visitors.ImportFromFile xls = new MISSyncCore.Visitors.ImportFromFile(fileNameTextBox.Text,selectWS.SheetName);
            // myVisitors is replaced only after ImportData returns.
            xls.ImportData();
            myVisitors = xls;
          }
          selectWS.Dispose();
        }
      }

      if(wsImportRadioButton.Checked)
      {
        try
        {
          // A failure from the web import is shown, and myVisitors keeps its previous contents.
          this.Cursor = Cursors.WaitCursor;
          MISSyncCore.Visitors.ImportFromWeb importFromWeb = new MISSyncCore.Visitors.ImportFromWeb(); 
          importFromWeb.ImportData();
          // Assigned only after ImportData returns, so a failure leaves the earlier list in place.
          myVisitors = importFromWeb;
        }
        catch (Exception ex)
        {
          MISSyncCore.LogFile.AddLog(ex);
          MessageBox.Show("The import failed: " + ex.Message,"Import",MessageBoxButtons.OK,MessageBoxIcon.Stop);
          // Returning here skips the record count check and the grid reload below; the finally
          // block still restores the cursor.
          return;
        }
        finally
        {
          this.Cursor = Cursors.Default;
        }
      }

      // Records are saved only when the import produced any. Either way ShowVisitorManager reloads
      // through Load, so the grid shows the result of that reload and not the imported list
      // itself.
      if(myVisitors.VisitorList.Count>0)
      {
        myVisitors.Save();
        
        MessageBox.Show("Imported " + myVisitors.VisitorList.Count + " records","Import",MessageBoxButtons.OK,MessageBoxIcon.Information);
        ShowVisitorManager();
        // Index 1 is the Manage tab.
        tabControl.SelectedIndex = 1;
      }
      else
      {
        MessageBox.Show("Nothing to import","Import",MessageBoxButtons.OK,MessageBoxIcon.Stop);
        ShowVisitorManager();
      }
    }
    
    /// <summary>
    /// Export the visitors
    /// </summary>
    private void exportButton_Click(object sender, System.EventArgs e)
    {
      if(exportFileRadioButton.Checked) // Save to XML file
      {
        
        saveFileDialog.DefaultExt = ".xml";
        saveFileDialog.Filter = "XML files (*.xml)|*.xml";

        if (saveFileDialog.ShowDialog() != DialogResult.Cancel)
        {
          MISSyncCore.Visitors.Import exportVis;

          try
          {
            this.Cursor = Cursors.WaitCursor;

            exportVis = new MISSyncCore.Visitors.Import();
            // A fresh instance is loaded here, so the file receives what Load returns rather than
            // any unsaved edits in the grid.
            exportVis.Load();

            MISSyncCore.Visitors.ExportToFile fileExport = new MISSyncCore.Visitors.ExportToFile(saveFileDialog.FileName, exportVis.VisitorList);
            fileExport.ExportTo();
            
            this.Cursor = Cursors.Default;

            MessageBox.Show("File has been saved","Save",MessageBoxButtons.OK,MessageBoxIcon.Information);
            
            // The loaded list replaces myVisitors only after the file was written and the message
            // shown.
            myVisitors = exportVis;
            
          }
          catch 
          {
            this.Cursor = Cursors.Default;
            MessageBox.Show("File could not be saved","Save",MessageBoxButtons.OK,MessageBoxIcon.Stop);      
          }
          finally
          {
            this.Cursor = Cursors.Default;
          }
        }
      }
      else if(exportWebRadioButton.Checked) // Upload to AltaNix
      {
        try
        {
          this.Cursor = Cursors.WaitCursor;

          MISSyncCore.Visitors.Import exportVis;
          exportVis = new MISSyncCore.Visitors.Import();
          exportVis.Load();
          // An empty list needs confirmation. Answering No returns before the upload; the finally
          // block still resets the cursor, but the reload at the end is skipped.
          if(exportVis.VisitorList.Count == 0)
          {
            this.Cursor = Cursors.Default;
            if(MessageBox.Show("The visitor list is empty. Uploading it will delete all visitors and others on file. \n Continue?","Empty List",MessageBoxButtons.YesNo,MessageBoxIcon.Stop) == DialogResult.No)
            {
              return;
            }
            this.Cursor = Cursors.WaitCursor;
          }
          // The manualEmail value from the stored web service credentials is passed along with the
          // loaded list.
          MISSyncCore.Visitors.ExportToWeb webExport = new MISSyncCore.Visitors.ExportToWeb(MISSyncCore.Configuration.Security.GetWebServiceCredentials().manualEmail, exportVis.VisitorList);

          webExport.ExportResults = this.feedback;
          webExport.ExportTo();

          // Display any errors
          if(!webExport.ExportSuccess)
          {
            MessageBox.Show(webExport.ExportMessage,"Export",MessageBoxButtons.OK,MessageBoxIcon.Stop);
          }
          else
          {
            MessageBox.Show(webExport.ExportMessage,"Export",MessageBoxButtons.OK,MessageBoxIcon.Information);
          }
          myVisitors = exportVis;
        }
        catch (Exception ex)
        {
          MISSyncCore.LogFile.AddLog(ex);
          MessageBox.Show("The upload failed: " + ex.Message,"Export",MessageBoxButtons.OK,MessageBoxIcon.Stop);
          // This return skips the reload and tab switch that follow the if/else.
          return;
        }
        finally
        {
          this.Cursor = Cursors.Default;
        }
      }
      // Reload, even after error from adding additional blank rows
      ShowVisitorManager();
      // Both export routes, when they don't return early, finish on the Manage tab.
      tabControl.SelectedIndex = 1;
    }

    /// <summary>
    /// Load the visitors on the manage tab
    /// </summary>
    private void ShowVisitorManager()
    {
      // Load replaces the contents of VisitorList, so unsaved grid edits are discarded.
      myVisitors.Load();

      //AUTOMATICALLY ADD RECORD FOR DISPLAY
      if (myVisitors.VisitorList.Count == 0)
      {
        // A single blank record gives the grid an editable row when nothing is stored. It also
        // means the sort handler has a row to read at index 0.
        myVisitors.AddVisitor("", "", "", "", "");
      }

      //Bind Data to Table
      BindVisitorGrid();
    }

    /// <summary>
    /// DataGrid for viewing/editing visitors
    /// </summary>
    private void BindVisitorGrid()
    {
      editDataGrid.DataSource = myVisitors.VisitorList;

      // Set table style
      DataGridTableStyle tablestyle = new DataGridTableStyle();
      // A DataGrid applies a table style whose MappingName matches the type name of the bound
      // list, here ArrayList; without that match the column styles below are ignored.
      tablestyle.MappingName = "ArrayList";

      int columnWidth = 100;

      // Column MappingNames must match VisitorRecord property names. Columns appear in the order
      // added, and editDataGrid_MouseUp relies on this order: 0 UID, 1 Surname, 2 Forename, 3
      // YearGroup, 4 ClassGroup.
      DataGridTextBoxColumn column = new DataGridTextBoxColumn();
      column.MappingName = "UID";
      column.HeaderText = "UID";
      column.Width = columnWidth;
      tablestyle.GridColumnStyles.Add(column);

      column = new DataGridTextBoxColumn();
      column.MappingName = "Surname";
      column.HeaderText = "Surname";
      column.Width = columnWidth;
      tablestyle.GridColumnStyles.Add(column);

      column = new DataGridTextBoxColumn();
      column.MappingName = "Forename";
      column.HeaderText = "Forename";
      column.Width = columnWidth;
      tablestyle.GridColumnStyles.Add(column);

      column = new DataGridTextBoxColumn();
      column.MappingName = "YearGroup";
      column.HeaderText = "Group";
      column.Width = columnWidth;
      tablestyle.GridColumnStyles.Add(column);

      column = new DataGridTextBoxColumn();
      column.MappingName = "ClassGroup";
      column.HeaderText = "Sub group";
      column.Width = columnWidth;
      tablestyle.GridColumnStyles.Add(column);

      // Clearing first stops repeated binds from adding a second style for the same mapping name.
      editDataGrid.TableStyles.Clear();
      editDataGrid.TableStyles.Add(tablestyle);
    }

    /// <summary>
    /// Add a new visitor
    /// </summary>
    private void addButton_Click(object sender, System.EventArgs e)
    {
      // An ArrayList sends no change notifications, so the grid is unbound and rebound to show the
      // extra row.
      editDataGrid.DataSource = null;
      myVisitors.VisitorList.Add(new MISSyncCore.Visitors.Import.VisitorRecord());
      editDataGrid.SetDataBinding(myVisitors.VisitorList,"");
      editDataGrid.Update();
      editDataGrid.Refresh();
    }

    /// <summary>
    /// Delete the current visitor
    /// </summary>
    private void deleteButton_Click(object sender, System.EventArgs e)
    {
      try
      {
        // Removing the only row would leave the grid empty. A blank row is added first: with one
        // record, the list grows to two and then shrinks back to one blank row.
        if(editDataGrid.CurrentRowIndex == 0 && myVisitors.VisitorList.Count == 1)
        {
          addButton_Click(sender,e);
        }

        int cRow = editDataGrid.CurrentRowIndex;
        // Unbound while the list shrinks, as in addButton_Click.
        editDataGrid.DataSource = null;
        myVisitors.VisitorList.RemoveAt(cRow);
        editDataGrid.SetDataBinding(myVisitors.VisitorList,"");
        editDataGrid.Update();
        editDataGrid.Refresh();
      }
      catch(Exception ex)
      {
        // Exceptions, for example RemoveAt with an out of range row, are only logged; the grid may
        // stay unbound in that case.
        MISSyncCore.LogFile.AddLog(ex);
      }
    }

    /// <summary>
    /// Save the edited list of visitors
    /// Display upload options
    /// </summary>
    private void saveButton_Click(object sender, System.EventArgs e)
    {
      // The edited list is saved and then the Upload tab (index 2) is shown.
      myVisitors.Save();
      tabControl.SelectedIndex = 2;
    }

    /// <summary>
    /// Initialise the form and include the ability to import visitors from a spreadsheet or from AltaNix
    /// If visitors are held in the database then they can be viewed, edited and uploaded
    /// </summary>
    private void VisitorsManager_Load(object sender, System.EventArgs e)
    {
      // Initialise the visitor profile
      myVisitors = new MISSyncCore.Visitors.Import();

      // Display the visitors on the manage tab page
      ShowVisitorManager();

      // Display the import tabpage
      tabControl.SelectedIndex = 0;
    }

    /// <summary>
    /// When column headers are clicked on sort the arraylist on that column
    /// Alternate between ascending and descending
    /// </summary>
    private void editDataGrid_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      // HitTest converts the mouse position to a grid row and column; a Row of -1 marks the column
      // header area.
      DataGrid.HitTestInfo whereIs = this.editDataGrid.HitTest(e.X,e.Y);

      // Check for column header
      if(whereIs.Row == -1)
      {
        // Sort the array list alphabetically by this values using alternating ascending descending
        bool isAltered = true;
        
        // Bubble sort over adjacent pairs: each pass moves out-of-order records one place, and
        // passes repeat until one makes no swap.
        while(isAltered)
        {
          isAltered = false;
          MISSyncCore.Visitors.Import.VisitorRecord recordA,recordB;
            
          // Start at the beginning and compare each row against the previous
          recordA = (MISSyncCore.Visitors.Import.VisitorRecord)myVisitors.VisitorList[0];
          for(int count=1; count < myVisitors.VisitorList.Count; count++)
          {
            // Read in the next row
            recordB = (MISSyncCore.Visitors.Import.VisitorRecord)myVisitors.VisitorList[count];
            
            string valA="";
            string valB="";
            // whereIs.Column follows the order in which BindVisitorGrid adds columns. Any other
            // column leaves both values empty, so they compare equal and nothing moves.
            switch(whereIs.Column)
            {
              case 0:
                valA = recordA.UID;
                valB = recordB.UID;
                break;
              case 1:
                valA = recordA.Surname;
                valB = recordB.Surname;
                break;
              case 2:
                valA = recordA.Forename;
                valB = recordB.Forename;
                break;
              case 3:
                valA = recordA.YearGroup;
                valB = recordB.YearGroup;
                break;
              case 4:
                valA = recordA.ClassGroup;
                valB = recordB.ClassGroup;
                break;
            }

            bool sortStatus = false;
                
            if(SortAsc)
            {
              // With SortAsc true, a smaller later value swaps forward, so the order is ascending.
              // Comparison ignores case. Example for surnames "b","a","c": "a" is less than "b",
              // giving "a","b","c"; the next pass makes no swap and the loop ends.
              sortStatus = string.Compare(valB,valA,true) < 0 ? true : false;
            }
            else
            {
              // With SortAsc false, a larger later value moves forward, giving descending order.
              sortStatus = string.Compare(valB,valA,true) > 0? true : false;
            }

            if(sortStatus)
            {
              isAltered = true;

              myVisitors.VisitorList.RemoveAt(count);
              myVisitors.VisitorList.Insert((count-1),recordB);
            }
            // After a swap, index count holds the former recordA, so the larger (or smaller) value
            // is carried on to be compared with the next row.
            recordA = (MISSyncCore.Visitors.Import.VisitorRecord)myVisitors.VisitorList[count];
          }
        }
        
        // Toggle the sorting
        SortAsc = !SortAsc;
        // The row count is unchanged, so a refresh redraws the reordered list without rebinding.
        editDataGrid.Refresh();
      }
    }

  }
}
