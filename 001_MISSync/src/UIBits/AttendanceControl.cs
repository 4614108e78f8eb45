/*
 * Windows Forms user control that loads one week of diner meal attendance from two importers,
 * merges them, shows the merge in a grid whose meal cells change on click, and uploads the result.
 * Each load button calls getSimsData or getPpData, which fill misData or altaNixData and then call
 * DisplayData. DisplayData merges both imports into mergedData, sorts it and flattens it into
 * FlatDataForGrid rows in ds, which is bound to the grid in the same row order. A click on a meal
 * cell cycles its value in ds and copies it into mergedData, setting the unsaved-changes flag.
 * uploadButton_Click sends mergedData against the originalData baseline and then makes the merge
 * the new baseline, while ResetForm, run when the class filter changes, asks before discarding
 * edits and clears everything.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Attendance = MISSyncCore.Attendance;


namespace MISSync.UIBits
{
	/// <summary>
	/// Summary description for AttendanceControl.
	/// </summary>

	public class AttendanceControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Set to true by a grid edit and cleared by a successful upload or by ResetForm;
		/// AskToAbandonChanges prompts only while it is true.
		/// </summary>
		private bool Changes = false;

		// The next buttons get displayed depending on who is using the system
		private bool simsEnabled = true;				// Allows SIMS buttons to be enabled after testing if SIMS is available on the current client
		private System.Windows.Forms.Button uploadButton;
		private System.Windows.Forms.Button getPpButton;
		private System.Windows.Forms.Button getSimsButtom;

		private bool SortAsc = false;					// false=&gt;Desc/true=&gt;Asc


		/// <summary>
		/// Filled by getPpData; null after ResetForm until DisplayData replaces it with an empty
		/// import.
		/// </summary>
		private Attendance.Import altaNixData;
		/// <summary>
		/// Filled by getSimsData; handled the same way as altaNixData when cleared.
		/// </summary>
		private Attendance.Import misData;
		/// <summary>
		/// Merge of both imports; row i matches row i of ds, grid edits are written here, and this
		/// is what gets uploaded.
		/// </summary>
		private System.Collections.ArrayList mergedData = new System.Collections.ArrayList();
		/// <summary>
		/// Deep-copied baseline from getPpData, replaced after each successful upload and null
		/// after ResetForm.
		/// </summary>
		private System.Collections.ArrayList originalData;
		private System.Windows.Forms.TabControl importTabControl;
		private System.Windows.Forms.TabPage attendanceTabPage;
		private System.Windows.Forms.TabPage messagesTabPage;
		private System.Windows.Forms.DataGrid attendanceGrid;
		private System.Windows.Forms.ListBox importResultsListBox;
		private System.Windows.Forms.Label dateLabel;
		private System.Windows.Forms.Button dateDownButton;
		private System.Windows.Forms.Button dateUpButton;
		private System.Windows.Forms.ComboBox filterComboBox;
		private System.Windows.Forms.ProgressBar uploadProgressBar;
		private System.Windows.Forms.Label feedbackLabel;
		private System.ComponentModel.Container components = null;

		private Attendance.DinerTypes myDinerType;
		/// <summary>
		/// Flat rows bound to attendanceGrid, rebuilt from mergedData on every DisplayData call.
		/// </summary>
		private ArrayList ds;

		/// <summary>
		/// Monday of the week being loaded, set in AttendanceControl_Load and stepped by seven days
		/// with the arrow buttons.
		/// </summary>
		private DateTime workingWeek;

		// Handle Tab changed events
		public event TabChangedEventHandler TabChanged;
		/// <summary>
		/// Setting the diner type shows the class filter and getSimsButtom only for Pupil; each is
		/// enabled exactly when visible, and getSimsButtom also needs simsEnabled, so DisableSIMS
		/// keeps it off. The filter list is loaded only when the filter is shown. The type also
		/// picks the meal mapping used by FindMealName, the cell cycling and
		/// updateMergeListWithNewGridData.
		/// </summary>
		public Attendance.DinerTypes MyDinerType
		{
			get { return myDinerType; }
			set
			{
				myDinerType = value;

				if (value == Attendance.DinerTypes.Pupil)
				{
					filterComboBox.Visible = true;
					getSimsButtom.Visible = true;
				}
				else
				{
					filterComboBox.Visible = false;
					getSimsButtom.Visible = false;
				}

				filterComboBox.Enabled = filterComboBox.Visible;
				getSimsButtom.Enabled = getSimsButtom.Visible && simsEnabled;

				if (filterComboBox.Visible)
				{
					filterComboBox.DataSource = MISSyncCore.Attendance.Utils.GetClassFilterList();
				}
			}
		}


		public AttendanceControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.uploadButton = new System.Windows.Forms.Button();
            this.getPpButton = new System.Windows.Forms.Button();
            this.getSimsButtom = new System.Windows.Forms.Button();
            this.importTabControl = new System.Windows.Forms.TabControl();
            this.attendanceTabPage = new System.Windows.Forms.TabPage();
            this.attendanceGrid = new System.Windows.Forms.DataGrid();
            this.messagesTabPage = new System.Windows.Forms.TabPage();
            this.importResultsListBox = new System.Windows.Forms.ListBox();
            this.dateLabel = new System.Windows.Forms.Label();
            this.dateDownButton = new System.Windows.Forms.Button();
            this.dateUpButton = new System.Windows.Forms.Button();
            this.filterComboBox = new System.Windows.Forms.ComboBox();
            this.uploadProgressBar = new System.Windows.Forms.ProgressBar();
            this.feedbackLabel = new System.Windows.Forms.Label();
            this.importTabControl.SuspendLayout();
            this.attendanceTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.attendanceGrid)).BeginInit();
            this.messagesTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // uploadButton
            // 
            this.uploadButton.Location = new System.Drawing.Point(552, 16);
            this.uploadButton.Name = "uploadButton";
            this.uploadButton.Size = new System.Drawing.Size(96, 40);
            this.uploadButton.TabIndex = 1;
            this.uploadButton.Text = "Upload";
            this.uploadButton.Click += new System.EventHandler(this.uploadButton_Click);
            // 
            // getPpButton
            // 
            this.getPpButton.Location = new System.Drawing.Point(400, 16);
            this.getPpButton.Name = "getPpButton";
            this.getPpButton.Size = new System.Drawing.Size(120, 40);
            this.getPpButton.TabIndex = 22;
            this.getPpButton.Text = "Get AltaNix attendance";
            this.getPpButton.Click += new System.EventHandler(this.getPpButton_Click);
            // 
            // getSimsButtom
            // 
            this.getSimsButtom.Location = new System.Drawing.Point(264, 16);
            this.getSimsButtom.Name = "getSimsButtom";
            this.getSimsButtom.Size = new System.Drawing.Size(120, 40);
            this.getSimsButtom.TabIndex = 21;
            this.getSimsButtom.Text = "Get SIMS attendance";
            this.getSimsButtom.Click += new System.EventHandler(this.getSimsButtom_Click);
            // 
            // importTabControl
            // 
            this.importTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.importTabControl.Controls.Add(this.attendanceTabPage);
            this.importTabControl.Controls.Add(this.messagesTabPage);
            this.importTabControl.Location = new System.Drawing.Point(8, 104);
            this.importTabControl.Name = "importTabControl";
            this.importTabControl.SelectedIndex = 0;
            this.importTabControl.Size = new System.Drawing.Size(656, 224);
            this.importTabControl.TabIndex = 23;
            this.importTabControl.SelectedIndexChanged += new System.EventHandler(this.importTabControl_SelectedIndexChanged);
            // 
            // attendanceTabPage
            // 
            this.attendanceTabPage.Controls.Add(this.attendanceGrid);
            this.attendanceTabPage.Location = new System.Drawing.Point(4, 22);
            this.attendanceTabPage.Name = "attendanceTabPage";
            this.attendanceTabPage.Size = new System.Drawing.Size(648, 198);
            this.attendanceTabPage.TabIndex = 0;
            this.attendanceTabPage.Text = "Attendance";
            // 
            // attendanceGrid
            // 
            this.attendanceGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.attendanceGrid.DataMember = "";
            this.attendanceGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.attendanceGrid.Location = new System.Drawing.Point(0, 0);
            this.attendanceGrid.Name = "attendanceGrid";
            this.attendanceGrid.ReadOnly = true;
            this.attendanceGrid.Size = new System.Drawing.Size(648, 200);
            this.attendanceGrid.TabIndex = 1;
            this.attendanceGrid.MouseUp += new System.Windows.Forms.MouseEventHandler(this.attendanceGrid_MouseUp);
            // 
            // messagesTabPage
            // 
            this.messagesTabPage.Controls.Add(this.importResultsListBox);
            this.messagesTabPage.Location = new System.Drawing.Point(4, 22);
            this.messagesTabPage.Name = "messagesTabPage";
            this.messagesTabPage.Size = new System.Drawing.Size(648, 198);
            this.messagesTabPage.TabIndex = 1;
            this.messagesTabPage.Text = "Messages";
            // 
            // importResultsListBox
            // 
            this.importResultsListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.importResultsListBox.Location = new System.Drawing.Point(0, 0);
            this.importResultsListBox.Name = "importResultsListBox";
            this.importResultsListBox.Size = new System.Drawing.Size(648, 186);
            this.importResultsListBox.TabIndex = 0;
            // 
            // dateLabel
            // 
            this.dateLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dateLabel.Location = new System.Drawing.Point(40, 8);
            this.dateLabel.Name = "dateLabel";
            this.dateLabel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.dateLabel.Size = new System.Drawing.Size(104, 23);
            this.dateLabel.TabIndex = 24;
            this.dateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // dateDownButton
            // 
            this.dateDownButton.Location = new System.Drawing.Point(16, 8);
            this.dateDownButton.Name = "dateDownButton";
            this.dateDownButton.Size = new System.Drawing.Size(24, 23);
            this.dateDownButton.TabIndex = 25;
            this.dateDownButton.Text = "<";
            this.dateDownButton.Click += new System.EventHandler(this.dateDownButton_Click);
            // 
            // dateUpButton
            // 
            this.dateUpButton.Location = new System.Drawing.Point(144, 8);
            this.dateUpButton.Name = "dateUpButton";
            this.dateUpButton.Size = new System.Drawing.Size(24, 23);
            this.dateUpButton.TabIndex = 26;
            this.dateUpButton.Text = ">";
            this.dateUpButton.Click += new System.EventHandler(this.dateUpButton_Click);
            // 
            // filterComboBox
            // 
            this.filterComboBox.Location = new System.Drawing.Point(16, 40);
            this.filterComboBox.Name = "filterComboBox";
            this.filterComboBox.Size = new System.Drawing.Size(152, 21);
            this.filterComboBox.TabIndex = 27;
            this.filterComboBox.Text = "All";
            this.filterComboBox.SelectedIndexChanged += new System.EventHandler(this.filterComboBox_SelectedIndexChanged);
            // 
            // uploadProgressBar
            // 
            this.uploadProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uploadProgressBar.Location = new System.Drawing.Point(8, 72);
            this.uploadProgressBar.Name = "uploadProgressBar";
            this.uploadProgressBar.Size = new System.Drawing.Size(656, 23);
            this.uploadProgressBar.TabIndex = 28;
            this.uploadProgressBar.Visible = false;
            // 
            // feedbackLabel
            // 
            this.feedbackLabel.Location = new System.Drawing.Point(168, 40);
            this.feedbackLabel.Name = "feedbackLabel";
            this.feedbackLabel.Size = new System.Drawing.Size(80, 23);
            this.feedbackLabel.TabIndex = 29;
            this.feedbackLabel.Text = "Upload completed.  Please check messages for any feedback.";
            this.feedbackLabel.Visible = false;
            // 
            // AttendanceControl
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.feedbackLabel);
            this.Controls.Add(this.uploadProgressBar);
            this.Controls.Add(this.filterComboBox);
            this.Controls.Add(this.dateUpButton);
            this.Controls.Add(this.dateDownButton);
            this.Controls.Add(this.dateLabel);
            this.Controls.Add(this.importTabControl);
            this.Controls.Add(this.getPpButton);
            this.Controls.Add(this.getSimsButtom);
            this.Controls.Add(this.uploadButton);
            this.Name = "AttendanceControl";
            this.Size = new System.Drawing.Size(672, 336);
            this.Resize += new System.EventHandler(this.AttendanceControl_Resize);
            this.Load += new System.EventHandler(this.AttendanceControl_Load);
            this.importTabControl.ResumeLayout(false);
            this.attendanceTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.attendanceGrid)).EndInit();
            this.messagesTabPage.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		public void AttendanceControl_Resize(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Lays feedbackLabel exactly over the progress bar so the two share one slot, then sets
		/// workingWeek to the Monday of the current week.
		/// </summary>
		private void AttendanceControl_Load(object sender, System.EventArgs e)
		{
			feedbackLabel.Left = uploadProgressBar.Left;
			feedbackLabel.Top = uploadProgressBar.Top;
			feedbackLabel.Width = uploadProgressBar.Width;
			feedbackLabel.Height = uploadProgressBar.Height;
			feedbackLabel.Anchor = uploadProgressBar.Anchor;

			// dayNum counts days since Monday and Sunday maps to 6, so a Sunday goes back to the
			// Monday six days earlier. Example: on a Wednesday dayNum is 2 and workingWeek lands
			// two days back.
			int dayNum = 0;
			DateTime today = DateTime.Now;
			switch (today.DayOfWeek) 
			{
				case DayOfWeek.Monday:
					dayNum = 0;
					break;
				case DayOfWeek.Tuesday:
					dayNum = 1;
					break;
				case DayOfWeek.Wednesday:
					dayNum = 2;
					break;
				case DayOfWeek.Thursday:
					dayNum = 3;
					break;
				case DayOfWeek.Friday:
					dayNum = 4;
					break;
				case DayOfWeek.Saturday:
					dayNum = 5;
					break;
				case DayOfWeek.Sunday:
				default :
					dayNum = 6;
					break;
			} 
			// Only the date is shifted, so workingWeek keeps the current time of day.
			workingWeek = DateTime.Now.AddDays(-dayNum);
			dateLabel.Text = workingWeek.ToString("dd MMM yyyy");
		}

		/// <summary>
		/// Tests a connection with the stored credentials before loading. Only loginSuccessful, or
		/// bad credentials that the user then corrects in SimsUserNameRequester, reach the load;
		/// every other result writes messages to the Messages tab (index 1) and returns without
		/// touching the buttons.
		/// </summary>
		private void getSimsButtom_Click(object sender, System.EventArgs e)
		{
			// Test if SIMS is available...
			MISSyncCore.Configuration.simsCredentials simsUserCredentials = MISSyncCore.Configuration.Sims.GetSimsCredentials();
			MISSyncCore.Configuration.simsConnectionTestResults error = MISSyncCore.Configuration.Sims.TestSimsConnection(simsUserCredentials.username, simsUserCredentials.password, simsUserCredentials.installationPath, simsUserCredentials.useTrustedLogin, simsUserCredentials.serverName, simsUserCredentials.databaseName);
			switch (error)
			{
				case MISSyncCore.Configuration.simsConnectionTestResults.badUsernameOrPassword:
				{
					// After a successful update the load goes ahead without testing the connection
					// again.
					SimsUserNameRequester requestCredentials = new SimsUserNameRequester();
					requestCredentials.ShowDialog();
					if (!requestCredentials.SuccessfulUpdate)
					{
						importTabControl.SelectedIndex = 1;
						importResultsListBox.Items.Add("Unable to connect the SIMS with the current settings");
						importResultsListBox.Items.Add("Please update your details in the settings screen.");
						return;
					}
					break;
				}
				case MISSyncCore.Configuration.simsConnectionTestResults.loginSuccessful:
					break;
				case MISSyncCore.Configuration.simsConnectionTestResults.badSimsPath:
				{
					importTabControl.SelectedIndex = 1;
					importResultsListBox.Items.Add("Unable to locate SIMS");
					importResultsListBox.Items.Add("Please update the SIMS path in the settings screen.");
					return;
				}
				case MISSyncCore.Configuration.simsConnectionTestResults.trustedAuthenticationNotAccepted:
				{
					importTabControl.SelectedIndex = 1;
					importResultsListBox.Items.Add("Unable connect to SIMS with your trusted login.");
					return;
				}
				case MISSyncCore.Configuration.simsConnectionTestResults.unknownFailure:
				default:
				{
					importTabControl.SelectedIndex = 1;
					importResultsListBox.Items.Add("A serious error occoured while connecting to SIMS.");
					importResultsListBox.Items.Add("MIS:Sync will continue to run, however you should check your SIMS user permissions and anything else that might cause SIMS to crash.");
					return;
				}
			}

			// Move on if we don't need details or if credentials were updated...
			try
			{
				feedbackLabel.Visible = false;
				Cursor = Cursors.WaitCursor;
				uploadProgressBar.Visible = true;
				// The loaders count up to 100; an upload may have left the range at its record count.
				uploadProgressBar.Maximum = 100;
				uploadProgressBar.Value = 0;

				// Once one source is loaded, the other button switches to its Merge caption, and
				// this button and the week arrows stay disabled until ResetForm, so both imports
				// refer to the same workingWeek.
				if (getPpButton.Enabled) { getPpButton.Text = "Merge AltaNix attendance"; }
				getSimsButtom.Enabled = false;
				dateUpButton.Enabled = false;
				dateDownButton.Enabled = false;

				getSimsData();
			}
			catch (Exception ex)
			{
				// Errors escaping getSimsData, such as from DisplayData, are logged and shown; the
				// finally block hides the bar and restores the cursor either way.
				MISSyncCore.LogFile.AddLog(ex);
				importTabControl.SelectedIndex = 1;
				importResultsListBox.Items.Add(ex.Message);
			}
			finally
			{
				Cursor = Cursors.Default;
				uploadProgressBar.Visible = false;
			}
		}

		/// <summary>
		/// Same flow as getSimsButtom_Click without the connection test; getPpData has no try
		/// block, so any import failure is handled here.
		/// </summary>
		private void getPpButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				feedbackLabel.Visible = false;
				Cursor = Cursors.WaitCursor;
				uploadProgressBar.Visible = true;
				// The loaders count up to 100; an upload may have left the range at its record count.
				uploadProgressBar.Maximum = 100;
				uploadProgressBar.Value = 0;

				if (getSimsButtom.Enabled) { getSimsButtom.Text = "Merge SIMS attendance"; }
				getPpButton.Enabled = false;
				dateUpButton.Enabled = false;
				dateDownButton.Enabled = false;

				getPpData();
			}
			catch (Exception ex)
			{
				MISSyncCore.LogFile.AddLog(ex);
				importTabControl.SelectedIndex = 1;
				importResultsListBox.Items.Add(ex.Message);
			}
			finally
			{
				Cursor = Cursors.Default;
				uploadProgressBar.Visible = false;
			}
		}

		/// <summary>
		/// Calls ExportTo repeatedly until NumberUploaded reaches NumberOfRecordsToUpload, with the
		/// progress bar range set to that record count.
		/// </summary>
		private void uploadButton_Click(object sender, System.EventArgs e)
		{
			MISSyncCore.Attendance.ExportToWeb uploader = new MISSyncCore.Attendance.ExportToWeb(originalData, mergedData);

			uploadProgressBar.Visible = true;
			uploadProgressBar.Minimum = 0;
			uploadProgressBar.Maximum = uploader.NumberOfRecordsToUpload;
			uploadProgressBar.Value = uploader.NumberUploaded;

			// If NumberUploaded already equals the total, the loop body never runs and the success
			// path follows at once.
			while (uploader.NumberUploaded < uploader.NumberOfRecordsToUpload)
			{
				try
				{
					uploader.ExportTo();
				}
				catch (Exception ex)
				{
					// A failure ends the upload immediately and leaves originalData and Changes as
					// they were, so the edits still count as unsaved.
					MISSyncCore.LogFile.AddLog(ex);
					importResultsListBox.Items.Add("Upload was aborted due to an error.");

					// The label says the upload completed, so it is hidden.
					uploadProgressBar.Visible = false;
					feedbackLabel.Visible = false;
					return;
				}

				// Feedback from each ExportTo call goes both to the Messages list and to the log
				// as warnings.
				if ((uploader.FeedbackMessages!= null) && (uploader.FeedbackMessages.Length > 0))
				{
					foreach (String feedback in uploader.FeedbackMessages)
					{
						importResultsListBox.Items.Add(feedback);
						MISSyncCore.LogFile.AddLog(feedback, MISSyncCore.LogFile.LogLevel.Warning);
					}
				}

				uploadProgressBar.Value = uploader.NumberUploaded;
			}

			// The uploaded merge becomes the new baseline as a deep copy, so later grid edits do
			// not alter it.
			originalData = MISSyncCore.Attendance.Utils.DeepCopyDinerAttendance(mergedData);
			Changes = false;
			uploadProgressBar.Visible = false;
			feedbackLabel.Visible = true;
		}

		/// <summary>
		/// Handles two kinds of click: a column header re-sorts the grid, and a cell in a meal
		/// column steps that day to the next meal type.
		/// </summary>
		private void attendanceGrid_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			System.Windows.Forms.DataGrid.HitTestInfo HitTest = attendanceGrid.HitTest(e.X,e.Y);	
			// A click on the column header re-sorts by that column, then flips the direction for
			// the next click.
			if (HitTest.Type == System.Windows.Forms.DataGrid.HitTestType.ColumnHeader) 
			{
				// Clicked on the header; an upload may have left the range at its record count.
				uploadProgressBar.Maximum = 100;
				uploadProgressBar.Value = 0;
				// DisplayData adds 50 to the bar, which stays within the reset Maximum of 100.
				DisplayData(HitTest.Column);
				SortAsc = !SortAsc;				// Invert sort order for next time
			}

			// Clicked on a meal time?
			if ((HitTest.Row > -1) && (HitTest.Column > 2))
			{
				// Build list of the sorts of meals they can 2
				ArrayList mealTypes = new ArrayList();
				// Columns 0 to 2 are Name, Year and Class, so only 3 to 7 are meal days; a header
				// hit has Row -1 and skips this block. The cycle starts with No meal, then each
				// configured type whose ID is above zero, in the order below.
				mealTypes.Add("No meal");

				// Any diner type other than Pupil or Staff leaves only No meal in the list, so
				// clicks leave the cell at No meal.
				if (myDinerType == Attendance.DinerTypes.Pupil)
				{
					MISSyncCore.Configuration.AttendanceMapping myMealMapping = MISSyncCore.Configuration.Attendance.GetAttendanceMapping();

					if (myMealMapping.homeID > 0) mealTypes.Add(myMealMapping.homeName);
					if (myMealMapping.absentID > 0) mealTypes.Add(myMealMapping.absentName);
					if (myMealMapping.cashCafeteriaID > 0) mealTypes.Add(myMealMapping.cashCafeteriaName);
					if (myMealMapping.otherSchoolID > 0) mealTypes.Add(myMealMapping.otherSchoolName);
					if (myMealMapping.packedLunchID > 0) mealTypes.Add(myMealMapping.packedLunchName);
					if (myMealMapping.schoolMealID > 0) mealTypes.Add(myMealMapping.schoolMealName);
				}
				else if (myDinerType == Attendance.DinerTypes.Staff)
				{
					MISSyncCore.Configuration.StaffAttendanceMapping	myMealMapping = MISSyncCore.Configuration.Attendance.GetStaffMealTypeMapping();

					if (myMealMapping.staffMealID > 0) mealTypes.Add(myMealMapping.staffMealName);
					if (myMealMapping.staffFreeMealID > 0) mealTypes.Add(myMealMapping.staffFreeMealName);
				}

				// FlatDataForGrid is a struct, so grid is an unboxed copy and the change reaches
				// ds only through the write-back below.
				FlatDataForGrid grid = (FlatDataForGrid)(ds[HitTest.Row]);
				// Get the column that we clicked on
				string currentMeal = "";
				switch (HitTest.Column)
				{
					case 3:
						currentMeal = grid.Mo;
						break;
					case 4:
						currentMeal = grid.Tu;
						break;
					case 5:
						currentMeal = grid.We;
						break;
					case 6:
						currentMeal = grid.Th;
						break;
					case 7:
						currentMeal = grid.Fr;
						break;
					default :
						currentMeal = "No meal";
						break;
				}

				// Loop through the list find where we currently are, and move to the next one

				int currentMealNum = 0;
				// If the current value appears twice, the last position wins; if it is absent,
				// such as the error text from FindMealName, flipTo stays 0 and the next value is
				// the first configured type.
				int flipTo			 = 0;

				foreach (String mealflip in mealTypes)
				{
					if (currentMeal == mealflip)
					{
						flipTo = currentMealNum;
					}
					currentMealNum++;
				}

				// Example: with No meal, Home and School meal, a cell showing School meal is at 2,
				// moves to 3, equals Count and wraps to 0, No meal.
				flipTo += 1;
				if (flipTo == mealTypes.Count)
				{
					flipTo = 0;
				}

				string newMealType = (string)mealTypes[flipTo];

				switch (HitTest.Column)
				{
					case 3:
						grid.Mo = newMealType;
						break;
					case 4:
						grid.Tu = newMealType;
						break;
					case 5:
						grid.We = newMealType;
						break;
					case 6:
						grid.Th = newMealType;
						break;
					case 7:
						grid.Fr = newMealType;
						break;

				}

				// Boxes the edited copy back into ds; the meal setter has also set that day's
				// confidence to 100.
				ds[HitTest.Row] = grid;

				// Moving the current cell and refreshing makes the grid redraw the new value; the
				// same row and column are then written into mergedData, which works because
				// DisplayData builds ds from mergedData in order.
				attendanceGrid.CurrentCell = new DataGridCell(HitTest.Row,0);
				attendanceGrid.Refresh();

				// Now find the meal in the result set and update it..
				updateMergeListWithNewGridData(HitTest.Row, HitTest.Column, newMealType);
				// Makes AskToAbandonChanges prompt before this edit can be thrown away.
				Changes = true;
			}
		}


		/// <summary>
		/// Changes only the date used by the next load, since the arrows are disabled once a source
		/// is loaded.
		/// </summary>
		private void dateUpButton_Click(object sender, System.EventArgs e)
		{
			workingWeek = workingWeek.AddDays(7);
			dateLabel.Text = workingWeek.ToString("dd MMM yyyy");
		}

		private void dateDownButton_Click(object sender, System.EventArgs e)
		{
			workingWeek = workingWeek.AddDays(-7);
			dateLabel.Text = workingWeek.ToString("dd MMM yyyy");
		}

		/// <summary>
		/// A new class filter discards all loaded data through ResetForm, which first asks about
		/// unsaved edits.
		/// </summary>
		private void filterComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ResetForm();
		}

		/// <summary>
		/// Loads misData for workingWeek and the selected class filter, lists its messages and ends
		/// with DisplayData unless it returns early. Failures inside are only logged, so a failed
		/// load still redraws the grid from whatever imports remain.
		/// </summary>
		public void getSimsData()
		{
			try
			{
				dateUpButton.Enabled = false;
				dateDownButton.Enabled = false;

				if (myDinerType == Attendance.DinerTypes.NotSet) return;

				uploadProgressBar.Value += 33;
				misData = new Attendance.ImportSims(myDinerType, workingWeek, filterComboBox.SelectedItem.ToString());
				if (misData == null) return;
				uploadProgressBar.Value += 17;

				// ImportData runs at most twice: only the report-not-found error triggers a second
				// attempt, after the stored report version is reset to 0, the report is rebuilt
				// and a fresh importer is created.
				bool tryAgain = true;
				int failCount = 0;

				while (tryAgain)
				{
					try
					{
						tryAgain = false;				// never try again, unless the attendance report has updated...
						misData.ImportData();
					}
					catch (ApplicationException appEx)
					{
						// Quick fix to try and update the version number of the attendance report.
						// This is because neither SIMS or MIS:Sync report this so there is
						// no way to know which report we are dealing with at runtime
						// for this particular feature
						string appExMessage = appEx.Message;
						if ((appExMessage.IndexOf("Report '") >= 0) && ((appExMessage.IndexOf("' not found.") > 0)))
						{
							MISSyncCore.Configuration.Sims.SaveAttendanceReportVersionToConfig(0);
							MISSyncCore.Configuration.Sims.UpdateSimsAttendanceReport();
							misData = new Attendance.ImportSims(myDinerType, workingWeek, filterComboBox.SelectedItem.ToString());

							// failCount is 0 on the first such error, so one retry is allowed; a
							// second identical error ends the loop with the fresh importer's
							// messages.
							tryAgain = (failCount == 0);
							failCount += 1;
						}
						else
						{
							// Other ApplicationException messages end the loop quietly and the
							// import messages are still listed.
							tryAgain = false;
						}
					}
					catch (Exception)
					{
						// Any other exception goes to the outer catch, which logs it, skips the
						// message listing and still redraws.
						tryAgain = false;
						throw;
					}
				}

				foreach (string msg in misData.ImportMessages)
				{
					importResultsListBox.Items.Add(msg);
					MISSyncCore.LogFile.AddLog(msg, MISSyncCore.LogFile.LogLevel.Warning);
				}
			}
			catch (Exception ex)
			{
				MISSyncCore.LogFile.AddLog(ex);
			}

			DisplayData(-1);
		}

		/// <summary>
		/// Loads altaNixData for workingWeek, using the filter All when nothing is selected, lists
		/// its messages and sets originalData before redrawing. Exceptions reach getPpButton_Click,
		/// and DisplayData is then skipped.
		/// </summary>
		public void getPpData()
		{
			if (myDinerType == Attendance.DinerTypes.NotSet) return;
			uploadProgressBar.Value += 25;

			string pFilter = "All";
			if (filterComboBox.SelectedItem != null) pFilter = filterComboBox.SelectedItem.ToString();

			altaNixData = new Attendance.ImportAltaNix(myDinerType, workingWeek, pFilter);
			if (altaNixData == null) return;
			altaNixData.ImportData();
			uploadProgressBar.Value += 20;

			foreach(string diag in altaNixData.ImportMessages)
			{
				importResultsListBox.Items.Add(diag);
				MISSyncCore.LogFile.AddLog(diag, MISSyncCore.LogFile.LogLevel.Warning);
			}

			// The baseline is a deep copy of the AltaNix records, so later grid edits do not
			// alter it.
			originalData = MISSyncCore.Attendance.Utils.DeepCopyDinerAttendance(altaNixData.ImportedRecords);
			uploadProgressBar.Value += 5;

			DisplayData(-1);
		}

		/// <summary>
		/// Turns a meal ID into its configured display name for the current diner type; checks run
		/// in the order shown, so if two types share an ID the first wins. Unmatched IDs and a
		/// NotSet diner type give the text error.
		/// </summary>
		private string FindMealName(int id)
		{
			if (myDinerType == Attendance.DinerTypes.Pupil)
			{
				MISSyncCore.Configuration.AttendanceMapping	mapping = MISSyncCore.Configuration.Attendance.GetAttendanceMapping();
				if (id == mapping.absentID) return mapping.absentName;
				if (id == mapping.cashCafeteriaID) return mapping.cashCafeteriaName;
				if (id == mapping.homeID) return mapping.homeName;
				if (id == mapping.otherSchoolID) return mapping.otherSchoolName;
				if (id == mapping.packedLunchID) return mapping.packedLunchName;
				if (id == mapping.schoolMealID) return mapping.schoolMealName;
				return "error";
			}
			else if (myDinerType == Attendance.DinerTypes.Staff)
			{
				MISSyncCore.Configuration.StaffAttendanceMapping	mapping = MISSyncCore.Configuration.Attendance.GetStaffMealTypeMapping();
				if (id == mapping.staffMealID) return mapping.staffMealName;
				if (id == mapping.staffFreeMealID) return mapping.staffFreeMealName;
				return "error";
			}

			return "error";
		}


		/// <summary>
		/// With -1 it merges both imports afresh, otherwise it re-sorts the current merge by that
		/// grid column; either way it then flattens mergedData into ds and rebinds the grid.
		/// </summary>
		private void DisplayData(int sortByColumnNumber)
		{
			// Stays empty on a re-sort because MergeLists is not called.
			ArrayList	Errors = new ArrayList();

			// Replace with null objects becuase the user has cleared all the data.
			if (altaNixData == null) altaNixData = new Attendance.ImportFile("", Attendance.DinerTypes.NotSet);
			// Empty NotSet imports replace any source that is not loaded or was cleared, so
			// MergeLists always receives two record lists.
			if (misData == null) misData = new Attendance.ImportFile("", Attendance.DinerTypes.NotSet);

			// The merge result is rebuilt from both imports on every redraw except a re-sort, which
			// keeps the grid edits held in mergedData.
			if (sortByColumnNumber == -1)
				mergedData = Attendance.Merge.MergeLists(altaNixData.ImportedRecords, misData.ImportedRecords, ref Errors);

			foreach (string Error in Errors)
			{
				importResultsListBox.Items.Add(Error);
				MISSyncCore.LogFile.AddLog(Error, MISSyncCore.LogFile.LogLevel.Warning);
			}

			// Progress steps add up to 100 with the loaders: 33 + 17 from SIMS, or 25 + 20 + 5
			// from AltaNix, plus 25 + 5 + 15 + 5 here.
			uploadProgressBar.Value += 25;
			// A -1 column falls to SortByColumn's default case, so a fresh merge is also sorted by
			// SortBy in the current direction.
			mergedData = SortByColumn(mergedData, sortByColumnNumber);
			uploadProgressBar.Value += 5;

			ds = new ArrayList();

			FlatDataForGrid	flatGridRow;

			// Each diner needs at least five MealEvents, indexed 0 to 4 for Monday to Friday.
			foreach (Attendance.DinerAttendance diner in mergedData)
			{
				flatGridRow = new FlatDataForGrid();

				// A diner without a name is shown by its DinerID.
				if (diner.DinerName == null || diner.DinerName == "")
				{
					flatGridRow.Name = diner.DinerID.ToString();
				}
				else
				{
					flatGridRow.Name = diner.DinerName;
				}

				flatGridRow.YG = (diner.DinerYearGroup != null) ? diner.DinerYearGroup : "";
				flatGridRow.RG = (diner.DinerRegistrationGroup != null) ? diner.DinerRegistrationGroup : "";

				Attendance.AttendanceRecord record;
				record = (Attendance.AttendanceRecord)diner.MealEvents[0];
				// The meal string is set before its confidence because the string setter resets
				// confidence to 100; the next line restores the record's own value.
				flatGridRow.Mo = record.Attended ? FindMealName(record.MealType) : "No meal";
				flatGridRow.MoConf = record.ConfidenceLevelOfOurSelectedResult;

				record = (Attendance.AttendanceRecord)diner.MealEvents[1];
				flatGridRow.Tu = record.Attended ? FindMealName(record.MealType) : "No meal";
				flatGridRow.TuConf = record.ConfidenceLevelOfOurSelectedResult;

				record = (Attendance.AttendanceRecord)diner.MealEvents[2];
				flatGridRow.We = record.Attended ? FindMealName(record.MealType) : "No meal";
				flatGridRow.WeConf = record.ConfidenceLevelOfOurSelectedResult;

				record = (Attendance.AttendanceRecord)diner.MealEvents[3];
				flatGridRow.Th = record.Attended ? FindMealName(record.MealType) : "No meal";
				flatGridRow.ThConf = record.ConfidenceLevelOfOurSelectedResult;

				record = (Attendance.AttendanceRecord)diner.MealEvents[4];
				flatGridRow.Fr = record.Attended ? FindMealName(record.MealType) : "No meal";
				flatGridRow.FrConf = record.ConfidenceLevelOfOurSelectedResult;

				ds.Add(flatGridRow);
			}
			uploadProgressBar.Value += 15;
         
			// The grid reads FlatDataForGrid properties by name; the style's MappingName ArrayList
			// is how a DataGrid matches a table style to a bound ArrayList.
			attendanceGrid.DataSource = ds;
			DataGridTableStyle attendanceGridStyle = new DataGridTableStyle();
			attendanceGridStyle.MappingName = "ArrayList";
			int colWidth = 100;

			DataGridStyle colStyle;
			// This column order, Name, Year, Class, then Monday to Friday, is the numbering
			// attendanceGrid_MouseUp, SortByColumn and updateMergeListWithNewGridData rely on, so
			// they must change with it.
			colStyle = new DataGridStyle(ds);
			colStyle.MappingName = "Name";
			colStyle.HeaderText = "Name";
			colStyle.Width = colWidth;
			attendanceGridStyle.GridColumnStyles.Add(colStyle);
			colStyle = new DataGridStyle(ds);
			colStyle.MappingName = "YG";
			colStyle.HeaderText = "Year";
			colStyle.Width = colWidth;
			attendanceGridStyle.GridColumnStyles.Add(colStyle);
			colStyle = new DataGridStyle(ds);
			colStyle.MappingName = "RG";
			colStyle.HeaderText = "Class";
			colStyle.Width = colWidth;
			attendanceGridStyle.GridColumnStyles.Add(colStyle);
            colStyle = new DataGridStyle(ds);
            colStyle.MappingName = "Mo";
            colStyle.HeaderText = "Monday";
			colStyle.Width = colWidth;
			attendanceGridStyle.GridColumnStyles.Add(colStyle);
            colStyle = new DataGridStyle(ds);
            colStyle.MappingName = "Tu";
            colStyle.HeaderText = "Tuesday";
			colStyle.Width = colWidth;
			attendanceGridStyle.GridColumnStyles.Add(colStyle);
            colStyle = new DataGridStyle(ds);
            colStyle.MappingName = "We";
            colStyle.HeaderText = "Wednesday";
			colStyle.Width = colWidth;
			attendanceGridStyle.GridColumnStyles.Add(colStyle);
            colStyle = new DataGridStyle(ds);
            colStyle.MappingName = "Th";
            colStyle.HeaderText = "Thursday";
			colStyle.Width = colWidth;
			attendanceGridStyle.GridColumnStyles.Add(colStyle);
            colStyle = new DataGridStyle(ds);
            colStyle.MappingName = "Fr";
            colStyle.HeaderText = "Friday";
			colStyle.Width = colWidth;
			attendanceGridStyle.GridColumnStyles.Add(colStyle);
			// Clearing first replaces the previous redraw's style instead of adding a second one.
			attendanceGrid.TableStyles.Clear();
			attendanceGrid.TableStyles.Add(attendanceGridStyle);
			uploadProgressBar.Value += 5;
		}

		/// <summary>
		/// One grid row as string properties the DataGrid can bind, plus a per-day confidence that
		/// has no column. Setting a day's meal also sets that day's confidence to 100, so assign
		/// the meal before the confidence.
		/// </summary>
		public struct FlatDataForGrid
		{
			private string name;
			private string yearGroup;
			private string regGroup;
			private string mo;
			private string tu;
			private string we;
			private string th;
			private string fr;
			private double moConf;
			private double tuConf;
			private double weConf;
			private double thConf;
			private double frConf;

			public String Name
			{
				get { return name; }
				set { name = value; }
			}

			public String YG
			{
				get { return yearGroup; }
				set { yearGroup = value; }
			}

			public String RG
			{
				get { return regGroup; }
				set { regGroup = value; }
			}

			public String Mo
			{
				get { return mo; }
				set { mo = value; moConf=100.0;}
			}

			public String Tu
			{
				get { return tu; }
				set { tu = value; tuConf=100.0;}
			}

			public String We
			{
				get { return we; }
				set { we = value; weConf=100.0;}
			}

			public String Th
			{
				get { return th; }
				set { th = value; thConf=100.0;}
			}

			public String Fr
			{
				get { return fr; }
				set { fr = value; frConf=100.0;}
			}

			public double MoConf
			{
				get { return moConf; }
				set { moConf = value; }
			}

			public double TuConf
			{
				get { return tuConf; }
				set { tuConf = value; }
			}

			public double WeConf
			{
				get { return weConf; }
				set { weConf = value; }
			}

			public double ThConf
			{
				get { return thConf; }
				set { thConf = value; }
			}

			public double FrConf
			{
				get { return frConf; }
				set { frConf = value; }
			}
		}

		/// <summary>
		/// Maps the chosen display name back to a meal ID and writes it into the matching
		/// MealEvents entry of mergedData. The checks do not stop at a match, so if two types share
		/// a name the last wins; a name matching nothing maps to 0.
		/// </summary>
		private void updateMergeListWithNewGridData(int row, int col, string newValue)
		{
			// Convert string in grid to SQL meal type
			int newMealCodeInSql = 0;
			if (myDinerType == Attendance.DinerTypes.Pupil)
			{
				MISSyncCore.Configuration.AttendanceMapping	mapping = MISSyncCore.Configuration.Attendance.GetAttendanceMapping();
				if (newValue == "No meal") newMealCodeInSql = 0;
				if (newValue == mapping.homeName) newMealCodeInSql = mapping.homeID;
				if (newValue == mapping.absentName) newMealCodeInSql = mapping.absentID;
				if (newValue == mapping.cashCafeteriaName) newMealCodeInSql = mapping.cashCafeteriaID;
				if (newValue == mapping.otherSchoolName) newMealCodeInSql = mapping.otherSchoolID;
				if (newValue == mapping.packedLunchName) newMealCodeInSql = mapping.packedLunchID;
				if (newValue == mapping.schoolMealName) newMealCodeInSql = mapping.schoolMealID;
			}
			else if (myDinerType == Attendance.DinerTypes.Staff)
			{
				MISSyncCore.Configuration.StaffAttendanceMapping mapping = MISSyncCore.Configuration.Attendance.GetStaffMealTypeMapping();
				if (newValue == "No meal") newMealCodeInSql = 0;
				if (newValue == mapping.staffMealName) newMealCodeInSql = mapping.staffMealID;
				if (newValue == mapping.staffFreeMealName) newMealCodeInSql = mapping.staffFreeMealID;
			}
			Attendance.DinerAttendance diner = (Attendance.DinerAttendance)mergedData[row];
			// Grid column 3 is Monday, so col-3 gives the MealEvents index 0 to 4.
			Attendance.AttendanceRecord record = (Attendance.AttendanceRecord)diner.MealEvents[col-3];
			// A code of 0 marks the meal not attended and keeps the old MealType; both branches
			// set the selected-result confidence to 100.
			if (newMealCodeInSql == 0)
			{
				// We are marking a persons SIMS even as not attended...
				record.Attended = false;
				record.AttendenceConfidenceLevel = 20;
				record.ConfidenceLevelOfOurSelectedResult= 100.0;
			}
			else
			{
				record.Attended = true;
				record.AttendenceConfidenceLevel = 20;
				record.ConfidenceLevelOfOurSelectedResult= 100.0;
				record.MealType = newMealCodeInSql;
			}
			// The record and diner are stored back into their lists so the change holds even if
			// those types are value types.
			diner.MealEvents[col-3] = record;
			mergedData[row] = diner;
		}


		/// <summary>
		/// Returns true when there are no unsaved edits; otherwise shows AttendanceNotUploadConfirm
		/// and returns its Ok, letting callers such as ResetForm keep the data when the user
		/// declines.
		/// </summary>
		public bool AskToAbandonChanges()
		{
			if (Changes)
			{
				AttendanceNotUploadConfirm warning = new AttendanceNotUploadConfirm();
				warning.ShowDialog();

				return warning.Ok;
			}

			return true;
		}

		/// <summary>
		/// Clears both imports, the merge and the baseline, and returns buttons, captions, week
		/// arrows and progress bar to their starting state, unless the user keeps unsaved edits.
		/// </summary>
		private void ResetForm()
		{
			if (AskToAbandonChanges() == false) return;			// Optionally abandon merged attendance changes.
			Changes = false;
		
			feedbackLabel.Visible = false;
			misData = null;
			altaNixData = null;
			mergedData = new ArrayList();
			originalData = null;

			getPpButton.Enabled = true;
			// simsEnabled keeps getSimsButtom off after DisableSIMS.
			getSimsButtom.Enabled = simsEnabled;

			getPpButton.Text = "Get AltaNix attendance";
			getSimsButtom.Text = "Get SIMS attendance";
			dateUpButton.Enabled = true;
			dateDownButton.Enabled = true;

			uploadProgressBar.Value = 0;
			uploadProgressBar.Minimum = 0;
			uploadProgressBar.Maximum = 100;

			// With both imports null, DisplayData replaces them with empty imports and draws an
			// empty grid.
			DisplayData(-1);
		}

		/// <summary>
		/// The flag persists, so ResetForm and the MyDinerType setter leave getSimsButtom disabled
		/// afterwards.
		/// </summary>
		public void DisableSIMS()
		{
			simsEnabled = false;
			getSimsButtom.Enabled = false;
		}

		/// <summary>
		/// Sorts the list in place by bubble passes and returns the same list; column 0 and any
		/// unlisted column use SortBy, 1 the year group, 2 the registration group. The parameter
		/// and local Changes hide the fields of the same names.
		/// </summary>
		private ArrayList SortByColumn(ArrayList mergedData, int column)
		{
			// Null or empty lists come back unchanged.
			if (mergedData == null || mergedData.Count == 0)
			{
				return mergedData;
			}

			// bubble sort - will work faster with fewer records in list

			bool Changes = true;
			Attendance.DinerAttendance aRec1, aRec2;

			// Passes repeat until one finishes without a swap.
			while (Changes)
			{
				Changes = false;
				aRec1 = (Attendance.DinerAttendance)mergedData[0];

				for (int i = 1; i < mergedData.Count; i++)
				{                    
					aRec2 = (Attendance.DinerAttendance)mergedData[i];
					string v1 = "";
					string v2 = "";

					switch (column)
					{
						case 0:
							v1 = aRec2.SortBy;
							v2 = aRec1.SortBy;
							break;
						case 1:
							v2 = aRec1.DinerYearGroup;
							v1 = aRec2.DinerYearGroup;
							break;
						case 2:
							v2 = aRec1.DinerRegistrationGroup;
							v1 = aRec2.DinerRegistrationGroup;
							break;
						default :
							v2 = aRec1.SortBy;
							v1 = aRec2.SortBy;
							break;
					}

					bool swap = false;
					// v1 is the later item and v2 the earlier, compared case-insensitively, with
					// null sorting below any text. Example with SortAsc false: for b then a,
					// Compare(a, b) is below zero, so a moves ahead, giving A to Z; with SortAsc
					// true the order becomes Z to A.
					if (SortAsc == false)
					{
						swap = (String.Compare(v1,v2,true) < 0);
					}
					else
					{
						swap = (String.Compare(v1,v2,true) > 0);
					}

					if (swap)
					{
						Changes = true;
						// Moving the later item back one place leaves the earlier item at i, so
						// aRec1 below is still the item carried forward.
						mergedData.RemoveAt(i);					// Delete
						mergedData.Insert(i - 1, aRec2);			// Insert before aFirstRange
					}
					aRec1 = (Attendance.DinerAttendance)mergedData[i];
				}
			}
			return mergedData;
		}

		/// <summary>
		/// Raises TabChanged with a null sender; copying the handler first avoids a race if the
		/// last subscriber detaches between the check and the call.
		/// </summary>
		public void OnTabChanged(TabChangedEventArgs e)
		{
			TabChangedEventHandler handler = TabChanged;
			if (handler != null)
			{
				handler(null,e);
			}
		}

		/// <summary>
		/// Forwards every tab switch, including those made in code when errors select the Messages
		/// tab.
		/// </summary>
		private void importTabControl_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			TabChangedEventArgs newTab = new TabChangedEventArgs(importTabControl.SelectedIndex);
			OnTabChanged(newTab);
		}
	}
}
