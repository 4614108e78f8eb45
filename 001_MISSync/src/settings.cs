/*
 * Presents a maximized tabbed settings window that reads configuration from the static helpers in
 * MISSyncCore (Attendance, Security, Sims, Mappings, Config) when it loads, and writes it back
 * through a Save button on each tab. Options_Load runs seven loaders. Several of them first test
 * Security.MisSelection or Security.ModuleAllowance, and may remove their own tab page from
 * optionsTabControl and return without filling it. The form keeps no state outside its controls,
 * so what a loader shows or hides decides what a save handler later writes. For example,
 * saveMisButton_Click branches on simsLocationTextBox.Visible, and saveExclusionsButton_Click
 * branches on manageContactsExcludeCheckedListBox.Visible. Every Save button confirms with a
 * message box, but only the MIS save catches and logs exceptions.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

using MISSyncCore.SecWS;
using MISSyncCore.Configuration;
using static MISSyncCore.Parents.Import;
using MISSyncCore;

namespace MISSync
{
	/// <summary>
	/// InitializeComponent adds seven tab pages. The loaders called from Options_Load decide which
	/// of them are still present at runtime.
	/// </summary>
	public class Settings : System.Windows.Forms.Form
	{
		#region Forms objects definition
		/// <summary>
		/// Holds every tab page. The loaders find the page to remove by comparing its designer Name
		/// string. If a page's Name is changed, no match is found, tabPageToRemove stays null, and
		/// that page is simply kept.
		/// </summary>
		private System.Windows.Forms.TabControl optionsTabControl;
		private System.Windows.Forms.TabPage simsAttendanceTabPage;
		private System.Windows.Forms.Label mapInstructionsLabel;
		/// <summary>
		/// This box and the other meal combo boxes on the Attendance tab start as unbound boxes
		/// showing "-select-". LoadAttendanceSettings binds them only when it gets a usable list of
		/// meal types.
		/// </summary>
		private System.Windows.Forms.ComboBox ccComboBox;
		private System.Windows.Forms.Label ccLabel;
		private System.Windows.Forms.ComboBox abComboBox;
		private System.Windows.Forms.ComboBox smComboBox;
		private System.Windows.Forms.ComboBox plComboBox;
		private System.Windows.Forms.ComboBox osComboBox;
		private System.Windows.Forms.ComboBox hoComboBox;
		private System.Windows.Forms.Label osLabel;
		private System.Windows.Forms.Label hoLabel;
		private System.Windows.Forms.Label abLabel;
		private System.Windows.Forms.Label plLabel;
		private System.Windows.Forms.Label smLabel;
		/// <summary>
		/// Bound like the pupil meal boxes. saveAttendanceButton_Click saves its value and text
		/// with Attendance.SaveStaffMealTypeMappings, separately from the pupil mappings.
		/// </summary>
		private System.Windows.Forms.ComboBox staffMealComboBox;
		private System.Windows.Forms.ComboBox staffFreeMealComboBox;
		private System.Windows.Forms.Label staffMealLabel;
		private System.Windows.Forms.Label staffFreeMealLabel;
		private System.Windows.Forms.Label mapStaffInstructionsLabel;
		private System.Windows.Forms.Button saveButton;
		private System.Windows.Forms.TabPage connectionsTabPage;
		/// <summary>
		/// Loaded from webCredentials.manualEmail and saved as the third argument of
		/// Security.SaveWSCredentials.
		/// </summary>
		private System.Windows.Forms.CheckBox emailOnManualCheckBox;
		/// <summary>
		/// Loaded from webCredentials.autoEmail and saved as the second argument of
		/// Security.SaveWSCredentials.
		/// </summary>
		private System.Windows.Forms.CheckBox emailOnAutomationCheckBox;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TextBox notificationEmailTextBox;
		private System.Windows.Forms.TabPage misTabPage;
		/// <summary>
		/// Disabled at design time. guilessOperationCheckBox_CheckedChanged enables it only while
		/// the guiless box is ticked.
		/// </summary>
		private System.Windows.Forms.TextBox guilessOperationUserNameTextBox;
		/// <summary>
		/// Its text is passed to the five-argument Security.SaveMisUserNameAndPassword only when
		/// saving with guiless operation ticked.
		/// </summary>
		private System.Windows.Forms.TextBox guilessOperationPasswordTextBox;
		private System.Windows.Forms.Label guilessOperationPasswordLabel;
		private System.Windows.Forms.Label guilessOperationUserNameLabel;
		private System.Windows.Forms.Label guilessOperationInfoLabel;
		/// <summary>
		/// Its Checked state becomes Security.AllowGuilessOperation on save. It is disabled for a
		/// local login.
		/// </summary>
		private System.Windows.Forms.CheckBox guilessOperationCheckBox;
		private System.Windows.Forms.Label misUsernameLabel;
		private System.Windows.Forms.Label misPasswordLabel;
		/// <summary>
		/// Saved as the MIS username by either branch of saveMisButton_Click. LoadMISSettings
		/// blanks and disables it for a local login.
		/// </summary>
		private System.Windows.Forms.TextBox misUsernameTextBox;
		private System.Windows.Forms.TextBox misPasswordTextBox;
		private System.Windows.Forms.Label misInfoLabel;
		private System.Windows.Forms.Button simsLocationButton;
		/// <summary>
		/// LoadMISSettings sets its Visible state. saveMisButton_Click uses that state to choose
		/// between saving the full Sims credentials and saving only a username and password.
		/// </summary>
		private System.Windows.Forms.TextBox simsLocationTextBox;
		/// <summary>
		/// simsLocationButton_Click and changeButton_Click share this dialog. Each sets
		/// ShowNewFolderButton before showing it, because the other handler may have left it set
		/// differently.
		/// </summary>
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.Button saveConnectionsButton;
		private System.Windows.Forms.Button saveMisButton;
		private System.Windows.Forms.TabPage exclusionsTabPage;
		private System.Windows.Forms.Label manageExcludeListInfoLabel;
		/// <summary>
		/// Item text is each field's display name. Saving finds the field for an item by comparing
		/// that text, so the display names work as keys.
		/// </summary>
		private System.Windows.Forms.CheckedListBox manageExcludeListCheckedListBox;
		private System.Windows.Forms.Button saveExclusionsButton;
		private System.Windows.Forms.TabPage mappingsTabPage;
		/// <summary>
		/// Lists the names of deletable mappings. It is filled only when the SIMS bit is absent
		/// from MisSelection.
		/// </summary>
		private System.Windows.Forms.ListBox mappingsListBox;
		private System.Windows.Forms.Button deleteMappingButton;
		/// <summary>
		/// Raises simsTrustedCheckBox_CheckedChanged. Its value is passed to both
		/// SaveSimsCredentials and TestSimsConnection.
		/// </summary>
		private System.Windows.Forms.CheckBox simsTrustedCheckBox;
		private System.Windows.Forms.Label simsLocationLabel;
		private System.Windows.Forms.Label RTFMLabel;
		private System.Windows.Forms.TabPage simsReportTabPage;
		private System.Windows.Forms.Label currentReportVersionLabel;
		private System.Windows.Forms.Label currentReportNameLabel;
		private System.Windows.Forms.Label currentMappingNameLabel;
		private System.Windows.Forms.Button resetSimsReportButton;
		private System.Windows.Forms.Button simsTestButton;
		private System.Windows.Forms.TabPage configLocationTabPage;
		private System.Windows.Forms.Button changeButton;
		private System.Windows.Forms.Label configInfoButton;
		private System.Windows.Forms.Button showLocationButton;
		private System.Windows.Forms.Label configFileLocationLabel;
		private System.Windows.Forms.Label mappingNameInfoLabel;
		private System.Windows.Forms.Label reportNameInfoLabel;
		private System.Windows.Forms.Label reportVersionInfoLabel;
		private System.Windows.Forms.Label parentReportInfoLabel;
		private System.Windows.Forms.Label preadReportInfoLabel;
		private System.Windows.Forms.Label attendanceReportInfoLabel;
		private System.Windows.Forms.Label attendanceReportNameInfoLabel;
		private System.Windows.Forms.Label currentParentReportLabel;
		private System.Windows.Forms.Label currentPreadmissionReportLabel;
		private System.Windows.Forms.Label currentAttendanceReportVersionLabel;
		private System.Windows.Forms.Label currentAttendanceReportLabel;
		/// <summary>
		/// Shown only when MisSelection equals MisSystems.SIMS exactly. The save handler matches
		/// its items by fixed label strings, so the labels in LoadExclusions and
		/// saveExclusionsButton_Click must stay identical.
		/// </summary>
		private System.Windows.Forms.CheckedListBox manageContactsExcludeCheckedListBox;
		private System.Windows.Forms.Button resetAttendanceReportButton;
		private System.Windows.Forms.Label currentPhoneReportLabel;
		private System.Windows.Forms.Label phoneReportInfoLabel;
		/// <summary>
		/// Hidden unless the SIMS bit is set. It is passed as the database name to both
		/// SaveSimsCredentials and TestSimsConnection.
		/// </summary>
		private System.Windows.Forms.TextBox databaseNameTextBox;
		/// <summary>
		/// Hidden unless the SIMS bit is set. It is passed as the server name to both
		/// SaveSimsCredentials and TestSimsConnection.
		/// </summary>
		private System.Windows.Forms.TextBox serverNameTextBox;
		private System.Windows.Forms.Label databaseNameLabel;
		private System.Windows.Forms.Label serverNameLabel;
		private System.Windows.Forms.Label label1;
		#endregion

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Only builds and lays out the controls. No setting is read until the Load event runs
		/// Options_Load.
		/// </summary>
		public Settings()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components is disposed only on an explicit Dispose call, not during finalization.
			// InitializeComponent never assigns components, so the null check normally skips this
			// branch. base.Dispose always runs afterwards and releases the form and its child
			// controls.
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Settings));
			this.optionsTabControl = new System.Windows.Forms.TabControl();
			this.simsAttendanceTabPage = new System.Windows.Forms.TabPage();
			this.RTFMLabel = new System.Windows.Forms.Label();
			this.saveButton = new System.Windows.Forms.Button();
			this.mapStaffInstructionsLabel = new System.Windows.Forms.Label();
			this.staffMealComboBox = new System.Windows.Forms.ComboBox();
			this.staffFreeMealComboBox = new System.Windows.Forms.ComboBox();
			this.staffMealLabel = new System.Windows.Forms.Label();
			this.staffFreeMealLabel = new System.Windows.Forms.Label();
			this.mapInstructionsLabel = new System.Windows.Forms.Label();
			this.ccComboBox = new System.Windows.Forms.ComboBox();
			this.ccLabel = new System.Windows.Forms.Label();
			this.abComboBox = new System.Windows.Forms.ComboBox();
			this.smComboBox = new System.Windows.Forms.ComboBox();
			this.plComboBox = new System.Windows.Forms.ComboBox();
			this.osComboBox = new System.Windows.Forms.ComboBox();
			this.hoComboBox = new System.Windows.Forms.ComboBox();
			this.osLabel = new System.Windows.Forms.Label();
			this.hoLabel = new System.Windows.Forms.Label();
			this.abLabel = new System.Windows.Forms.Label();
			this.plLabel = new System.Windows.Forms.Label();
			this.smLabel = new System.Windows.Forms.Label();
			this.simsReportTabPage = new System.Windows.Forms.TabPage();
			this.currentPhoneReportLabel = new System.Windows.Forms.Label();
			this.phoneReportInfoLabel = new System.Windows.Forms.Label();
			this.resetAttendanceReportButton = new System.Windows.Forms.Button();
			this.currentAttendanceReportLabel = new System.Windows.Forms.Label();
			this.currentAttendanceReportVersionLabel = new System.Windows.Forms.Label();
			this.currentPreadmissionReportLabel = new System.Windows.Forms.Label();
			this.currentParentReportLabel = new System.Windows.Forms.Label();
			this.attendanceReportNameInfoLabel = new System.Windows.Forms.Label();
			this.attendanceReportInfoLabel = new System.Windows.Forms.Label();
			this.preadReportInfoLabel = new System.Windows.Forms.Label();
			this.parentReportInfoLabel = new System.Windows.Forms.Label();
			this.mappingNameInfoLabel = new System.Windows.Forms.Label();
			this.reportNameInfoLabel = new System.Windows.Forms.Label();
			this.reportVersionInfoLabel = new System.Windows.Forms.Label();
			this.resetSimsReportButton = new System.Windows.Forms.Button();
			this.currentMappingNameLabel = new System.Windows.Forms.Label();
			this.currentReportNameLabel = new System.Windows.Forms.Label();
			this.currentReportVersionLabel = new System.Windows.Forms.Label();
			this.misTabPage = new System.Windows.Forms.TabPage();
			this.label1 = new System.Windows.Forms.Label();
			this.databaseNameTextBox = new System.Windows.Forms.TextBox();
			this.serverNameTextBox = new System.Windows.Forms.TextBox();
			this.databaseNameLabel = new System.Windows.Forms.Label();
			this.serverNameLabel = new System.Windows.Forms.Label();
			this.simsTestButton = new System.Windows.Forms.Button();
			this.simsTrustedCheckBox = new System.Windows.Forms.CheckBox();
			this.saveMisButton = new System.Windows.Forms.Button();
			this.simsLocationButton = new System.Windows.Forms.Button();
			this.simsLocationTextBox = new System.Windows.Forms.TextBox();
			this.simsLocationLabel = new System.Windows.Forms.Label();
			this.misInfoLabel = new System.Windows.Forms.Label();
			this.misPasswordTextBox = new System.Windows.Forms.TextBox();
			this.misUsernameTextBox = new System.Windows.Forms.TextBox();
			this.misPasswordLabel = new System.Windows.Forms.Label();
			this.misUsernameLabel = new System.Windows.Forms.Label();
			this.guilessOperationUserNameTextBox = new System.Windows.Forms.TextBox();
			this.guilessOperationPasswordTextBox = new System.Windows.Forms.TextBox();
			this.guilessOperationPasswordLabel = new System.Windows.Forms.Label();
			this.guilessOperationUserNameLabel = new System.Windows.Forms.Label();
			this.guilessOperationInfoLabel = new System.Windows.Forms.Label();
			this.guilessOperationCheckBox = new System.Windows.Forms.CheckBox();
			this.exclusionsTabPage = new System.Windows.Forms.TabPage();
			this.manageContactsExcludeCheckedListBox = new System.Windows.Forms.CheckedListBox();
			this.saveExclusionsButton = new System.Windows.Forms.Button();
			this.manageExcludeListInfoLabel = new System.Windows.Forms.Label();
			this.manageExcludeListCheckedListBox = new System.Windows.Forms.CheckedListBox();
			this.connectionsTabPage = new System.Windows.Forms.TabPage();
			this.saveConnectionsButton = new System.Windows.Forms.Button();
			this.emailOnManualCheckBox = new System.Windows.Forms.CheckBox();
			this.emailOnAutomationCheckBox = new System.Windows.Forms.CheckBox();
			this.label10 = new System.Windows.Forms.Label();
			this.notificationEmailTextBox = new System.Windows.Forms.TextBox();
			this.mappingsTabPage = new System.Windows.Forms.TabPage();
			this.deleteMappingButton = new System.Windows.Forms.Button();
			this.mappingsListBox = new System.Windows.Forms.ListBox();
			this.configLocationTabPage = new System.Windows.Forms.TabPage();
			this.changeButton = new System.Windows.Forms.Button();
			this.configInfoButton = new System.Windows.Forms.Label();
			this.showLocationButton = new System.Windows.Forms.Button();
			this.configFileLocationLabel = new System.Windows.Forms.Label();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.optionsTabControl.SuspendLayout();
			this.simsAttendanceTabPage.SuspendLayout();
			this.simsReportTabPage.SuspendLayout();
			this.misTabPage.SuspendLayout();
			this.exclusionsTabPage.SuspendLayout();
			this.connectionsTabPage.SuspendLayout();
			this.mappingsTabPage.SuspendLayout();
			this.configLocationTabPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// optionsTabControl
			// 
			this.optionsTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.optionsTabControl.Controls.Add(this.simsAttendanceTabPage);
			this.optionsTabControl.Controls.Add(this.simsReportTabPage);
			this.optionsTabControl.Controls.Add(this.misTabPage);
			this.optionsTabControl.Controls.Add(this.exclusionsTabPage);
			this.optionsTabControl.Controls.Add(this.connectionsTabPage);
			this.optionsTabControl.Controls.Add(this.mappingsTabPage);
			this.optionsTabControl.Controls.Add(this.configLocationTabPage);
			this.optionsTabControl.Location = new System.Drawing.Point(8, 8);
			this.optionsTabControl.Name = "optionsTabControl";
			this.optionsTabControl.SelectedIndex = 0;
			this.optionsTabControl.Size = new System.Drawing.Size(800, 403);
			this.optionsTabControl.TabIndex = 0;
			// 
			// simsAttendanceTabPage
			// 
			this.simsAttendanceTabPage.Controls.Add(this.RTFMLabel);
			this.simsAttendanceTabPage.Controls.Add(this.saveButton);
			this.simsAttendanceTabPage.Controls.Add(this.mapStaffInstructionsLabel);
			this.simsAttendanceTabPage.Controls.Add(this.staffMealComboBox);
			this.simsAttendanceTabPage.Controls.Add(this.staffFreeMealComboBox);
			this.simsAttendanceTabPage.Controls.Add(this.staffMealLabel);
			this.simsAttendanceTabPage.Controls.Add(this.staffFreeMealLabel);
			this.simsAttendanceTabPage.Controls.Add(this.mapInstructionsLabel);
			this.simsAttendanceTabPage.Controls.Add(this.ccComboBox);
			this.simsAttendanceTabPage.Controls.Add(this.ccLabel);
			this.simsAttendanceTabPage.Controls.Add(this.abComboBox);
			this.simsAttendanceTabPage.Controls.Add(this.smComboBox);
			this.simsAttendanceTabPage.Controls.Add(this.plComboBox);
			this.simsAttendanceTabPage.Controls.Add(this.osComboBox);
			this.simsAttendanceTabPage.Controls.Add(this.hoComboBox);
			this.simsAttendanceTabPage.Controls.Add(this.osLabel);
			this.simsAttendanceTabPage.Controls.Add(this.hoLabel);
			this.simsAttendanceTabPage.Controls.Add(this.abLabel);
			this.simsAttendanceTabPage.Controls.Add(this.plLabel);
			this.simsAttendanceTabPage.Controls.Add(this.smLabel);
			this.simsAttendanceTabPage.Location = new System.Drawing.Point(4, 22);
			this.simsAttendanceTabPage.Name = "simsAttendanceTabPage";
			this.simsAttendanceTabPage.Size = new System.Drawing.Size(792, 377);
			this.simsAttendanceTabPage.TabIndex = 0;
			this.simsAttendanceTabPage.Text = "Attendance";
			// 
			// RTFMLabel
			// 
			this.RTFMLabel.Location = new System.Drawing.Point(8, 280);
			this.RTFMLabel.Name = "RTFMLabel";
			this.RTFMLabel.Size = new System.Drawing.Size(232, 40);
			this.RTFMLabel.TabIndex = 55;
			this.RTFMLabel.Text = "* Meal type mapping maybe used for menu selection, see the user manual.";
			// 
			// saveButton
			// 
			this.saveButton.Location = new System.Drawing.Point(336, 312);
			this.saveButton.Name = "saveButton";
			this.saveButton.Size = new System.Drawing.Size(75, 23);
			this.saveButton.TabIndex = 54;
			this.saveButton.Text = "Save";
			this.saveButton.Click += new System.EventHandler(this.saveAttendanceButton_Click);
			// 
			// mapStaffInstructionsLabel
			// 
			this.mapStaffInstructionsLabel.Location = new System.Drawing.Point(360, 16);
			this.mapStaffInstructionsLabel.Name = "mapStaffInstructionsLabel";
			this.mapStaffInstructionsLabel.Size = new System.Drawing.Size(224, 48);
			this.mapStaffInstructionsLabel.TabIndex = 53;
			this.mapStaffInstructionsLabel.Text = "Select which meal types should be use as the types of staff meals.";
			// 
			// staffMealComboBox
			// 
			this.staffMealComboBox.Location = new System.Drawing.Point(464, 72);
			this.staffMealComboBox.Name = "staffMealComboBox";
			this.staffMealComboBox.Size = new System.Drawing.Size(121, 21);
			this.staffMealComboBox.TabIndex = 52;
			this.staffMealComboBox.Text = "-select-";
			// 
			// staffFreeMealComboBox
			// 
			this.staffFreeMealComboBox.Location = new System.Drawing.Point(464, 104);
			this.staffFreeMealComboBox.Name = "staffFreeMealComboBox";
			this.staffFreeMealComboBox.Size = new System.Drawing.Size(121, 21);
			this.staffFreeMealComboBox.TabIndex = 51;
			this.staffFreeMealComboBox.Text = "-select-";
			// 
			// staffMealLabel
			// 
			this.staffMealLabel.Location = new System.Drawing.Point(360, 72);
			this.staffMealLabel.Name = "staffMealLabel";
			this.staffMealLabel.Size = new System.Drawing.Size(100, 23);
			this.staffMealLabel.TabIndex = 50;
			this.staffMealLabel.Text = "Staff meal";
			// 
			// staffFreeMealLabel
			// 
			this.staffFreeMealLabel.Location = new System.Drawing.Point(360, 104);
			this.staffFreeMealLabel.Name = "staffFreeMealLabel";
			this.staffFreeMealLabel.Size = new System.Drawing.Size(100, 23);
			this.staffFreeMealLabel.TabIndex = 49;
			this.staffFreeMealLabel.Text = "Staff free meal";
			// 
			// mapInstructionsLabel
			// 
			this.mapInstructionsLabel.Location = new System.Drawing.Point(8, 16);
			this.mapInstructionsLabel.Name = "mapInstructionsLabel";
			this.mapInstructionsLabel.Size = new System.Drawing.Size(232, 48);
			this.mapInstructionsLabel.TabIndex = 48;
			this.mapInstructionsLabel.Text = "Select which mealtype from the AltaNix web site should be assigned to each of " +
    "the meal types below. Leave blank if not used.";
			// 
			// ccComboBox
			// 
			this.ccComboBox.ItemHeight = 13;
			this.ccComboBox.Location = new System.Drawing.Point(120, 232);
			this.ccComboBox.Name = "ccComboBox";
			this.ccComboBox.Size = new System.Drawing.Size(121, 21);
			this.ccComboBox.TabIndex = 47;
			this.ccComboBox.Text = "-select-";
			// 
			// ccLabel
			// 
			this.ccLabel.Location = new System.Drawing.Point(8, 232);
			this.ccLabel.Name = "ccLabel";
			this.ccLabel.Size = new System.Drawing.Size(100, 23);
			this.ccLabel.TabIndex = 46;
			this.ccLabel.Text = "Cash cafeteria";
			// 
			// abComboBox
			// 
			this.abComboBox.ItemHeight = 13;
			this.abComboBox.Location = new System.Drawing.Point(120, 168);
			this.abComboBox.Name = "abComboBox";
			this.abComboBox.Size = new System.Drawing.Size(121, 21);
			this.abComboBox.TabIndex = 45;
			this.abComboBox.Text = "-select-";
			// 
			// smComboBox
			// 
			this.smComboBox.ItemHeight = 13;
			this.smComboBox.Location = new System.Drawing.Point(120, 72);
			this.smComboBox.Name = "smComboBox";
			this.smComboBox.Size = new System.Drawing.Size(121, 21);
			this.smComboBox.TabIndex = 44;
			this.smComboBox.Text = "-select-";
			// 
			// plComboBox
			// 
			this.plComboBox.ItemHeight = 13;
			this.plComboBox.Location = new System.Drawing.Point(120, 104);
			this.plComboBox.Name = "plComboBox";
			this.plComboBox.Size = new System.Drawing.Size(121, 21);
			this.plComboBox.TabIndex = 43;
			this.plComboBox.Text = "-select-";
			// 
			// osComboBox
			// 
			this.osComboBox.ItemHeight = 13;
			this.osComboBox.Location = new System.Drawing.Point(120, 200);
			this.osComboBox.Name = "osComboBox";
			this.osComboBox.Size = new System.Drawing.Size(121, 21);
			this.osComboBox.TabIndex = 42;
			this.osComboBox.Text = "-select-";
			// 
			// hoComboBox
			// 
			this.hoComboBox.ItemHeight = 13;
			this.hoComboBox.Location = new System.Drawing.Point(120, 136);
			this.hoComboBox.Name = "hoComboBox";
			this.hoComboBox.Size = new System.Drawing.Size(121, 21);
			this.hoComboBox.TabIndex = 41;
			this.hoComboBox.Text = "-select-";
			// 
			// osLabel
			// 
			this.osLabel.Location = new System.Drawing.Point(8, 200);
			this.osLabel.Name = "osLabel";
			this.osLabel.Size = new System.Drawing.Size(100, 23);
			this.osLabel.TabIndex = 40;
			this.osLabel.Text = "Other school";
			// 
			// hoLabel
			// 
			this.hoLabel.Location = new System.Drawing.Point(8, 136);
			this.hoLabel.Name = "hoLabel";
			this.hoLabel.Size = new System.Drawing.Size(100, 23);
			this.hoLabel.TabIndex = 39;
			this.hoLabel.Text = "Home (HO)";
			// 
			// abLabel
			// 
			this.abLabel.Location = new System.Drawing.Point(8, 168);
			this.abLabel.Name = "abLabel";
			this.abLabel.Size = new System.Drawing.Size(100, 23);
			this.abLabel.TabIndex = 38;
			this.abLabel.Text = "Absent (AB)";
			// 
			// plLabel
			// 
			this.plLabel.Location = new System.Drawing.Point(8, 104);
			this.plLabel.Name = "plLabel";
			this.plLabel.Size = new System.Drawing.Size(100, 23);
			this.plLabel.TabIndex = 37;
			this.plLabel.Text = "Packed lunch (PL)";
			// 
			// smLabel
			// 
			this.smLabel.Location = new System.Drawing.Point(8, 72);
			this.smLabel.Name = "smLabel";
			this.smLabel.Size = new System.Drawing.Size(100, 23);
			this.smLabel.TabIndex = 36;
			this.smLabel.Text = "School meal (SM)";
			// 
			// simsReportTabPage
			// 
			this.simsReportTabPage.Controls.Add(this.currentPhoneReportLabel);
			this.simsReportTabPage.Controls.Add(this.phoneReportInfoLabel);
			this.simsReportTabPage.Controls.Add(this.resetAttendanceReportButton);
			this.simsReportTabPage.Controls.Add(this.currentAttendanceReportLabel);
			this.simsReportTabPage.Controls.Add(this.currentAttendanceReportVersionLabel);
			this.simsReportTabPage.Controls.Add(this.currentPreadmissionReportLabel);
			this.simsReportTabPage.Controls.Add(this.currentParentReportLabel);
			this.simsReportTabPage.Controls.Add(this.attendanceReportNameInfoLabel);
			this.simsReportTabPage.Controls.Add(this.attendanceReportInfoLabel);
			this.simsReportTabPage.Controls.Add(this.preadReportInfoLabel);
			this.simsReportTabPage.Controls.Add(this.parentReportInfoLabel);
			this.simsReportTabPage.Controls.Add(this.mappingNameInfoLabel);
			this.simsReportTabPage.Controls.Add(this.reportNameInfoLabel);
			this.simsReportTabPage.Controls.Add(this.reportVersionInfoLabel);
			this.simsReportTabPage.Controls.Add(this.resetSimsReportButton);
			this.simsReportTabPage.Controls.Add(this.currentMappingNameLabel);
			this.simsReportTabPage.Controls.Add(this.currentReportNameLabel);
			this.simsReportTabPage.Controls.Add(this.currentReportVersionLabel);
			this.simsReportTabPage.Location = new System.Drawing.Point(4, 22);
			this.simsReportTabPage.Name = "simsReportTabPage";
			this.simsReportTabPage.Size = new System.Drawing.Size(792, 377);
			this.simsReportTabPage.TabIndex = 5;
			this.simsReportTabPage.Text = "SIMS report";
			// 
			// currentPhoneReportLabel
			// 
			this.currentPhoneReportLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.currentPhoneReportLabel.Location = new System.Drawing.Point(200, 168);
			this.currentPhoneReportLabel.Name = "currentPhoneReportLabel";
			this.currentPhoneReportLabel.Size = new System.Drawing.Size(584, 23);
			this.currentPhoneReportLabel.TabIndex = 17;
			// 
			// phoneReportInfoLabel
			// 
			this.phoneReportInfoLabel.Location = new System.Drawing.Point(8, 168);
			this.phoneReportInfoLabel.Name = "phoneReportInfoLabel";
			this.phoneReportInfoLabel.Size = new System.Drawing.Size(192, 23);
			this.phoneReportInfoLabel.TabIndex = 16;
			this.phoneReportInfoLabel.Text = "Current phones report is:";
			// 
			// resetAttendanceReportButton
			// 
			this.resetAttendanceReportButton.Location = new System.Drawing.Point(8, 304);
			this.resetAttendanceReportButton.Name = "resetAttendanceReportButton";
			this.resetAttendanceReportButton.Size = new System.Drawing.Size(75, 23);
			this.resetAttendanceReportButton.TabIndex = 15;
			this.resetAttendanceReportButton.Text = "Reset";
			this.resetAttendanceReportButton.Click += new System.EventHandler(this.resetAttendanceReportButton_Click);
			// 
			// currentAttendanceReportLabel
			// 
			this.currentAttendanceReportLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.currentAttendanceReportLabel.Location = new System.Drawing.Point(200, 280);
			this.currentAttendanceReportLabel.Name = "currentAttendanceReportLabel";
			this.currentAttendanceReportLabel.Size = new System.Drawing.Size(584, 23);
			this.currentAttendanceReportLabel.TabIndex = 14;
			// 
			// currentAttendanceReportVersionLabel
			// 
			this.currentAttendanceReportVersionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.currentAttendanceReportVersionLabel.Location = new System.Drawing.Point(200, 248);
			this.currentAttendanceReportVersionLabel.Name = "currentAttendanceReportVersionLabel";
			this.currentAttendanceReportVersionLabel.Size = new System.Drawing.Size(584, 23);
			this.currentAttendanceReportVersionLabel.TabIndex = 13;
			// 
			// currentPreadmissionReportLabel
			// 
			this.currentPreadmissionReportLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.currentPreadmissionReportLabel.Location = new System.Drawing.Point(200, 136);
			this.currentPreadmissionReportLabel.Name = "currentPreadmissionReportLabel";
			this.currentPreadmissionReportLabel.Size = new System.Drawing.Size(584, 23);
			this.currentPreadmissionReportLabel.TabIndex = 12;
			// 
			// currentParentReportLabel
			// 
			this.currentParentReportLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.currentParentReportLabel.Location = new System.Drawing.Point(200, 104);
			this.currentParentReportLabel.Name = "currentParentReportLabel";
			this.currentParentReportLabel.Size = new System.Drawing.Size(584, 23);
			this.currentParentReportLabel.TabIndex = 11;
			// 
			// attendanceReportNameInfoLabel
			// 
			this.attendanceReportNameInfoLabel.Location = new System.Drawing.Point(8, 280);
			this.attendanceReportNameInfoLabel.Name = "attendanceReportNameInfoLabel";
			this.attendanceReportNameInfoLabel.Size = new System.Drawing.Size(192, 23);
			this.attendanceReportNameInfoLabel.TabIndex = 10;
			this.attendanceReportNameInfoLabel.Text = "Curent attendance report is:";
			// 
			// attendanceReportInfoLabel
			// 
			this.attendanceReportInfoLabel.Location = new System.Drawing.Point(8, 248);
			this.attendanceReportInfoLabel.Name = "attendanceReportInfoLabel";
			this.attendanceReportInfoLabel.Size = new System.Drawing.Size(192, 23);
			this.attendanceReportInfoLabel.TabIndex = 9;
			this.attendanceReportInfoLabel.Text = "Current attendance report version is:";
			// 
			// preadReportInfoLabel
			// 
			this.preadReportInfoLabel.Location = new System.Drawing.Point(8, 136);
			this.preadReportInfoLabel.Name = "preadReportInfoLabel";
			this.preadReportInfoLabel.Size = new System.Drawing.Size(192, 23);
			this.preadReportInfoLabel.TabIndex = 8;
			this.preadReportInfoLabel.Text = "Current preadmission report is:";
			// 
			// parentReportInfoLabel
			// 
			this.parentReportInfoLabel.Location = new System.Drawing.Point(8, 104);
			this.parentReportInfoLabel.Name = "parentReportInfoLabel";
			this.parentReportInfoLabel.Size = new System.Drawing.Size(192, 23);
			this.parentReportInfoLabel.TabIndex = 7;
			this.parentReportInfoLabel.Text = "Current parent report is:";
			// 
			// mappingNameInfoLabel
			// 
			this.mappingNameInfoLabel.Location = new System.Drawing.Point(8, 72);
			this.mappingNameInfoLabel.Name = "mappingNameInfoLabel";
			this.mappingNameInfoLabel.Size = new System.Drawing.Size(192, 23);
			this.mappingNameInfoLabel.TabIndex = 6;
			this.mappingNameInfoLabel.Text = "Current mapping name is:";
			// 
			// reportNameInfoLabel
			// 
			this.reportNameInfoLabel.Location = new System.Drawing.Point(8, 40);
			this.reportNameInfoLabel.Name = "reportNameInfoLabel";
			this.reportNameInfoLabel.Size = new System.Drawing.Size(192, 23);
			this.reportNameInfoLabel.TabIndex = 5;
			this.reportNameInfoLabel.Text = "Current report name is:";
			// 
			// reportVersionInfoLabel
			// 
			this.reportVersionInfoLabel.Location = new System.Drawing.Point(8, 8);
			this.reportVersionInfoLabel.Name = "reportVersionInfoLabel";
			this.reportVersionInfoLabel.Size = new System.Drawing.Size(192, 23);
			this.reportVersionInfoLabel.TabIndex = 4;
			this.reportVersionInfoLabel.Text = "Current report version is: ";
			// 
			// resetSimsReportButton
			// 
			this.resetSimsReportButton.Location = new System.Drawing.Point(8, 192);
			this.resetSimsReportButton.Name = "resetSimsReportButton";
			this.resetSimsReportButton.Size = new System.Drawing.Size(75, 23);
			this.resetSimsReportButton.TabIndex = 3;
			this.resetSimsReportButton.Text = "Reset";
			this.resetSimsReportButton.Click += new System.EventHandler(this.resetSimsReportButton_Click);
			// 
			// currentMappingNameLabel
			// 
			this.currentMappingNameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.currentMappingNameLabel.Location = new System.Drawing.Point(200, 72);
			this.currentMappingNameLabel.Name = "currentMappingNameLabel";
			this.currentMappingNameLabel.Size = new System.Drawing.Size(584, 23);
			this.currentMappingNameLabel.TabIndex = 2;
			// 
			// currentReportNameLabel
			// 
			this.currentReportNameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.currentReportNameLabel.Location = new System.Drawing.Point(200, 40);
			this.currentReportNameLabel.Name = "currentReportNameLabel";
			this.currentReportNameLabel.Size = new System.Drawing.Size(584, 23);
			this.currentReportNameLabel.TabIndex = 1;
			// 
			// currentReportVersionLabel
			// 
			this.currentReportVersionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.currentReportVersionLabel.Location = new System.Drawing.Point(200, 8);
			this.currentReportVersionLabel.Name = "currentReportVersionLabel";
			this.currentReportVersionLabel.Size = new System.Drawing.Size(584, 23);
			this.currentReportVersionLabel.TabIndex = 0;
			// 
			// misTabPage
			// 
			this.misTabPage.Controls.Add(this.label1);
			this.misTabPage.Controls.Add(this.databaseNameTextBox);
			this.misTabPage.Controls.Add(this.serverNameTextBox);
			this.misTabPage.Controls.Add(this.databaseNameLabel);
			this.misTabPage.Controls.Add(this.serverNameLabel);
			this.misTabPage.Controls.Add(this.simsTestButton);
			this.misTabPage.Controls.Add(this.simsTrustedCheckBox);
			this.misTabPage.Controls.Add(this.saveMisButton);
			this.misTabPage.Controls.Add(this.simsLocationButton);
			this.misTabPage.Controls.Add(this.simsLocationTextBox);
			this.misTabPage.Controls.Add(this.simsLocationLabel);
			this.misTabPage.Controls.Add(this.misInfoLabel);
			this.misTabPage.Controls.Add(this.misPasswordTextBox);
			this.misTabPage.Controls.Add(this.misUsernameTextBox);
			this.misTabPage.Controls.Add(this.misPasswordLabel);
			this.misTabPage.Controls.Add(this.misUsernameLabel);
			this.misTabPage.Controls.Add(this.guilessOperationUserNameTextBox);
			this.misTabPage.Controls.Add(this.guilessOperationPasswordTextBox);
			this.misTabPage.Controls.Add(this.guilessOperationPasswordLabel);
			this.misTabPage.Controls.Add(this.guilessOperationUserNameLabel);
			this.misTabPage.Controls.Add(this.guilessOperationInfoLabel);
			this.misTabPage.Controls.Add(this.guilessOperationCheckBox);
			this.misTabPage.Location = new System.Drawing.Point(4, 22);
			this.misTabPage.Name = "misTabPage";
			this.misTabPage.Size = new System.Drawing.Size(792, 377);
			this.misTabPage.TabIndex = 2;
			this.misTabPage.Text = "MIS";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(360, 39);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(414, 13);
			this.label1.TabIndex = 83;
			this.label1.Text = "Please only enter these details if you have more than one sims server, else leave" +
    " blank";
			// 
			// databaseNameTextBox
			// 
			this.databaseNameTextBox.Location = new System.Drawing.Point(464, 96);
			this.databaseNameTextBox.Name = "databaseNameTextBox";
			this.databaseNameTextBox.Size = new System.Drawing.Size(216, 20);
			this.databaseNameTextBox.TabIndex = 82;
			// 
			// serverNameTextBox
			// 
			this.serverNameTextBox.Location = new System.Drawing.Point(464, 64);
			this.serverNameTextBox.Name = "serverNameTextBox";
			this.serverNameTextBox.Size = new System.Drawing.Size(216, 20);
			this.serverNameTextBox.TabIndex = 81;
			// 
			// databaseNameLabel
			// 
			this.databaseNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.databaseNameLabel.Location = new System.Drawing.Point(360, 96);
			this.databaseNameLabel.Name = "databaseNameLabel";
			this.databaseNameLabel.Size = new System.Drawing.Size(100, 23);
			this.databaseNameLabel.TabIndex = 80;
			this.databaseNameLabel.Text = "Database name";
			// 
			// serverNameLabel
			// 
			this.serverNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.serverNameLabel.Location = new System.Drawing.Point(360, 64);
			this.serverNameLabel.Name = "serverNameLabel";
			this.serverNameLabel.Size = new System.Drawing.Size(100, 23);
			this.serverNameLabel.TabIndex = 79;
			this.serverNameLabel.Text = "Server name";
			// 
			// simsTestButton
			// 
			this.simsTestButton.Location = new System.Drawing.Point(120, 184);
			this.simsTestButton.Name = "simsTestButton";
			this.simsTestButton.Size = new System.Drawing.Size(112, 23);
			this.simsTestButton.TabIndex = 78;
			this.simsTestButton.Text = "Test these settings";
			this.simsTestButton.Click += new System.EventHandler(this.simsTestButton_Click);
			// 
			// simsTrustedCheckBox
			// 
			this.simsTrustedCheckBox.Location = new System.Drawing.Point(120, 120);
			this.simsTrustedCheckBox.Name = "simsTrustedCheckBox";
			this.simsTrustedCheckBox.Size = new System.Drawing.Size(216, 32);
			this.simsTrustedCheckBox.TabIndex = 77;
			this.simsTrustedCheckBox.Text = "Use Windows authentication for SIMS.";
			this.simsTrustedCheckBox.CheckedChanged += new System.EventHandler(this.simsTrustedCheckBox_CheckedChanged);
			// 
			// saveMisButton
			// 
			this.saveMisButton.Location = new System.Drawing.Point(240, 184);
			this.saveMisButton.Name = "saveMisButton";
			this.saveMisButton.Size = new System.Drawing.Size(96, 23);
			this.saveMisButton.TabIndex = 75;
			this.saveMisButton.Text = "Save";
			this.saveMisButton.Click += new System.EventHandler(this.saveMisButton_Click);
			// 
			// simsLocationButton
			// 
			this.simsLocationButton.BackColor = System.Drawing.SystemColors.Control;
			this.simsLocationButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.simsLocationButton.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.simsLocationButton.Image = ((System.Drawing.Image)(resources.GetObject("simsLocationButton.Image")));
			this.simsLocationButton.Location = new System.Drawing.Point(304, 152);
			this.simsLocationButton.Name = "simsLocationButton";
			this.simsLocationButton.Size = new System.Drawing.Size(40, 24);
			this.simsLocationButton.TabIndex = 74;
			this.simsLocationButton.UseVisualStyleBackColor = false;
			this.simsLocationButton.Click += new System.EventHandler(this.simsLocationButton_Click);
			// 
			// simsLocationTextBox
			// 
			this.simsLocationTextBox.Location = new System.Drawing.Point(120, 152);
			this.simsLocationTextBox.Name = "simsLocationTextBox";
			this.simsLocationTextBox.Size = new System.Drawing.Size(184, 20);
			this.simsLocationTextBox.TabIndex = 73;
			// 
			// simsLocationLabel
			// 
			this.simsLocationLabel.Location = new System.Drawing.Point(16, 152);
			this.simsLocationLabel.Name = "simsLocationLabel";
			this.simsLocationLabel.Size = new System.Drawing.Size(96, 23);
			this.simsLocationLabel.TabIndex = 72;
			this.simsLocationLabel.Text = "SIMS location";
			// 
			// misInfoLabel
			// 
			this.misInfoLabel.AutoSize = true;
			this.misInfoLabel.Location = new System.Drawing.Point(16, 16);
			this.misInfoLabel.Name = "misInfoLabel";
			this.misInfoLabel.Size = new System.Drawing.Size(473, 13);
			this.misInfoLabel.TabIndex = 71;
			this.misInfoLabel.Text = "For MIS:Sync to be able to connect to your MIS system you will need to provide some" +
    " details below";
			// 
			// misPasswordTextBox
			// 
			this.misPasswordTextBox.Location = new System.Drawing.Point(120, 96);
			this.misPasswordTextBox.Name = "misPasswordTextBox";
			this.misPasswordTextBox.PasswordChar = '*';
			this.misPasswordTextBox.Size = new System.Drawing.Size(216, 20);
			this.misPasswordTextBox.TabIndex = 70;
			// 
			// misUsernameTextBox
			// 
			this.misUsernameTextBox.Location = new System.Drawing.Point(120, 64);
			this.misUsernameTextBox.Name = "misUsernameTextBox";
			this.misUsernameTextBox.Size = new System.Drawing.Size(216, 20);
			this.misUsernameTextBox.TabIndex = 69;
			// 
			// misPasswordLabel
			// 
			this.misPasswordLabel.Location = new System.Drawing.Point(16, 96);
			this.misPasswordLabel.Name = "misPasswordLabel";
			this.misPasswordLabel.Size = new System.Drawing.Size(100, 23);
			this.misPasswordLabel.TabIndex = 68;
			this.misPasswordLabel.Text = "MIS password";
			// 
			// misUsernameLabel
			// 
			this.misUsernameLabel.Location = new System.Drawing.Point(16, 64);
			this.misUsernameLabel.Name = "misUsernameLabel";
			this.misUsernameLabel.Size = new System.Drawing.Size(100, 23);
			this.misUsernameLabel.TabIndex = 67;
			this.misUsernameLabel.Text = "MIS username";
			// 
			// guilessOperationUserNameTextBox
			// 
			this.guilessOperationUserNameTextBox.Enabled = false;
			this.guilessOperationUserNameTextBox.Location = new System.Drawing.Point(136, 280);
			this.guilessOperationUserNameTextBox.Name = "guilessOperationUserNameTextBox";
			this.guilessOperationUserNameTextBox.Size = new System.Drawing.Size(216, 20);
			this.guilessOperationUserNameTextBox.TabIndex = 66;
			// 
			// guilessOperationPasswordTextBox
			// 
			this.guilessOperationPasswordTextBox.Enabled = false;
			this.guilessOperationPasswordTextBox.Location = new System.Drawing.Point(136, 304);
			this.guilessOperationPasswordTextBox.Name = "guilessOperationPasswordTextBox";
			this.guilessOperationPasswordTextBox.PasswordChar = '*';
			this.guilessOperationPasswordTextBox.Size = new System.Drawing.Size(216, 20);
			this.guilessOperationPasswordTextBox.TabIndex = 65;
			// 
			// guilessOperationPasswordLabel
			// 
			this.guilessOperationPasswordLabel.Location = new System.Drawing.Point(32, 304);
			this.guilessOperationPasswordLabel.Name = "guilessOperationPasswordLabel";
			this.guilessOperationPasswordLabel.Size = new System.Drawing.Size(100, 23);
			this.guilessOperationPasswordLabel.TabIndex = 64;
			this.guilessOperationPasswordLabel.Text = "MIS password";
			// 
			// guilessOperationUserNameLabel
			// 
			this.guilessOperationUserNameLabel.Location = new System.Drawing.Point(32, 280);
			this.guilessOperationUserNameLabel.Name = "guilessOperationUserNameLabel";
			this.guilessOperationUserNameLabel.Size = new System.Drawing.Size(100, 23);
			this.guilessOperationUserNameLabel.TabIndex = 63;
			this.guilessOperationUserNameLabel.Text = "MIS username";
			// 
			// guilessOperationInfoLabel
			// 
			this.guilessOperationInfoLabel.Location = new System.Drawing.Point(32, 216);
			this.guilessOperationInfoLabel.Name = "guilessOperationInfoLabel";
			this.guilessOperationInfoLabel.Size = new System.Drawing.Size(432, 48);
			this.guilessOperationInfoLabel.TabIndex = 62;
			this.guilessOperationInfoLabel.Text = resources.GetString("guilessOperationInfoLabel.Text");
			// 
			// guilessOperationCheckBox
			// 
			this.guilessOperationCheckBox.Location = new System.Drawing.Point(16, 216);
			this.guilessOperationCheckBox.Name = "guilessOperationCheckBox";
			this.guilessOperationCheckBox.Size = new System.Drawing.Size(16, 24);
			this.guilessOperationCheckBox.TabIndex = 61;
			this.guilessOperationCheckBox.CheckedChanged += new System.EventHandler(this.guilessOperationCheckBox_CheckedChanged);
			// 
			// exclusionsTabPage
			// 
			this.exclusionsTabPage.Controls.Add(this.manageContactsExcludeCheckedListBox);
			this.exclusionsTabPage.Controls.Add(this.saveExclusionsButton);
			this.exclusionsTabPage.Controls.Add(this.manageExcludeListInfoLabel);
			this.exclusionsTabPage.Controls.Add(this.manageExcludeListCheckedListBox);
			this.exclusionsTabPage.Location = new System.Drawing.Point(4, 22);
			this.exclusionsTabPage.Name = "exclusionsTabPage";
			this.exclusionsTabPage.Size = new System.Drawing.Size(792, 377);
			this.exclusionsTabPage.TabIndex = 3;
			this.exclusionsTabPage.Text = "Exclusions";
			// 
			// manageContactsExcludeCheckedListBox
			// 
			this.manageContactsExcludeCheckedListBox.Location = new System.Drawing.Point(232, 64);
			this.manageContactsExcludeCheckedListBox.Name = "manageContactsExcludeCheckedListBox";
			this.manageContactsExcludeCheckedListBox.Size = new System.Drawing.Size(216, 229);
			this.manageContactsExcludeCheckedListBox.TabIndex = 8;
			// 
			// saveExclusionsButton
			// 
			this.saveExclusionsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.saveExclusionsButton.Location = new System.Drawing.Point(72, 331);
			this.saveExclusionsButton.Name = "saveExclusionsButton";
			this.saveExclusionsButton.Size = new System.Drawing.Size(75, 23);
			this.saveExclusionsButton.TabIndex = 7;
			this.saveExclusionsButton.Text = "Save";
			this.saveExclusionsButton.Click += new System.EventHandler(this.saveExclusionsButton_Click);
			// 
			// manageExcludeListInfoLabel
			// 
			this.manageExcludeListInfoLabel.Location = new System.Drawing.Point(8, 8);
			this.manageExcludeListInfoLabel.Name = "manageExcludeListInfoLabel";
			this.manageExcludeListInfoLabel.Size = new System.Drawing.Size(352, 40);
			this.manageExcludeListInfoLabel.TabIndex = 6;
			this.manageExcludeListInfoLabel.Text = "You may select a the field which you never want to upload to AltaNix.  This sel" +
    "ection will override any field mapping definitions.";
			// 
			// manageExcludeListCheckedListBox
			// 
			this.manageExcludeListCheckedListBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.manageExcludeListCheckedListBox.Location = new System.Drawing.Point(8, 64);
			this.manageExcludeListCheckedListBox.Name = "manageExcludeListCheckedListBox";
			this.manageExcludeListCheckedListBox.Size = new System.Drawing.Size(208, 229);
			this.manageExcludeListCheckedListBox.TabIndex = 5;
			// 
			// connectionsTabPage
			// 
			this.connectionsTabPage.Controls.Add(this.saveConnectionsButton);
			this.connectionsTabPage.Controls.Add(this.emailOnManualCheckBox);
			this.connectionsTabPage.Controls.Add(this.emailOnAutomationCheckBox);
			this.connectionsTabPage.Controls.Add(this.label10);
			this.connectionsTabPage.Controls.Add(this.notificationEmailTextBox);
			this.connectionsTabPage.Location = new System.Drawing.Point(4, 22);
			this.connectionsTabPage.Name = "connectionsTabPage";
			this.connectionsTabPage.Size = new System.Drawing.Size(792, 377);
			this.connectionsTabPage.TabIndex = 1;
			this.connectionsTabPage.Text = "Connections";
			// 
			// saveConnectionsButton
			// 
			this.saveConnectionsButton.Location = new System.Drawing.Point(24, 128);
			this.saveConnectionsButton.Name = "saveConnectionsButton";
			this.saveConnectionsButton.Size = new System.Drawing.Size(96, 23);
			this.saveConnectionsButton.TabIndex = 61;
			this.saveConnectionsButton.Text = "Save";
			this.saveConnectionsButton.Click += new System.EventHandler(this.saveConnectionsButton_Click);
			// 
			// emailOnManualCheckBox
			// 
			this.emailOnManualCheckBox.Location = new System.Drawing.Point(136, 56);
			this.emailOnManualCheckBox.Name = "emailOnManualCheckBox";
			this.emailOnManualCheckBox.Size = new System.Drawing.Size(208, 24);
			this.emailOnManualCheckBox.TabIndex = 50;
			this.emailOnManualCheckBox.Text = "Receive email on manual uploads";
			// 
			// emailOnAutomationCheckBox
			// 
			this.emailOnAutomationCheckBox.Location = new System.Drawing.Point(136, 32);
			this.emailOnAutomationCheckBox.Name = "emailOnAutomationCheckBox";
			this.emailOnAutomationCheckBox.Size = new System.Drawing.Size(208, 24);
			this.emailOnAutomationCheckBox.TabIndex = 49;
			this.emailOnAutomationCheckBox.Text = "Receive email on automatic uploads";
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(16, 8);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(112, 23);
			this.label10.TabIndex = 48;
			this.label10.Text = "Notification email";
			// 
			// notificationEmailTextBox
			// 
			this.notificationEmailTextBox.Location = new System.Drawing.Point(136, 8);
			this.notificationEmailTextBox.Name = "notificationEmailTextBox";
			this.notificationEmailTextBox.Size = new System.Drawing.Size(208, 20);
			this.notificationEmailTextBox.TabIndex = 47;
			// 
			// mappingsTabPage
			// 
			this.mappingsTabPage.Controls.Add(this.deleteMappingButton);
			this.mappingsTabPage.Controls.Add(this.mappingsListBox);
			this.mappingsTabPage.Location = new System.Drawing.Point(4, 22);
			this.mappingsTabPage.Name = "mappingsTabPage";
			this.mappingsTabPage.Size = new System.Drawing.Size(792, 377);
			this.mappingsTabPage.TabIndex = 4;
			this.mappingsTabPage.Text = "Mappings";
			// 
			// deleteMappingButton
			// 
			this.deleteMappingButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.deleteMappingButton.Location = new System.Drawing.Point(356, 347);
			this.deleteMappingButton.Name = "deleteMappingButton";
			this.deleteMappingButton.Size = new System.Drawing.Size(75, 23);
			this.deleteMappingButton.TabIndex = 4;
			this.deleteMappingButton.Text = "Delete";
			this.deleteMappingButton.Click += new System.EventHandler(this.deleteMappingButton_Click);
			// 
			// mappingsListBox
			// 
			this.mappingsListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mappingsListBox.Location = new System.Drawing.Point(16, 16);
			this.mappingsListBox.Name = "mappingsListBox";
			this.mappingsListBox.Size = new System.Drawing.Size(760, 303);
			this.mappingsListBox.TabIndex = 3;
			// 
			// configLocationTabPage
			// 
			this.configLocationTabPage.Controls.Add(this.changeButton);
			this.configLocationTabPage.Controls.Add(this.configInfoButton);
			this.configLocationTabPage.Controls.Add(this.showLocationButton);
			this.configLocationTabPage.Controls.Add(this.configFileLocationLabel);
			this.configLocationTabPage.Location = new System.Drawing.Point(4, 22);
			this.configLocationTabPage.Name = "configLocationTabPage";
			this.configLocationTabPage.Size = new System.Drawing.Size(792, 377);
			this.configLocationTabPage.TabIndex = 6;
			this.configLocationTabPage.Text = "Config location";
			// 
			// changeButton
			// 
			this.changeButton.Location = new System.Drawing.Point(144, 152);
			this.changeButton.Name = "changeButton";
			this.changeButton.Size = new System.Drawing.Size(75, 23);
			this.changeButton.TabIndex = 26;
			this.changeButton.Text = "Change";
			this.changeButton.Click += new System.EventHandler(this.changeButton_Click);
			// 
			// configInfoButton
			// 
			this.configInfoButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.configInfoButton.Location = new System.Drawing.Point(8, 8);
			this.configInfoButton.Name = "configInfoButton";
			this.configInfoButton.Size = new System.Drawing.Size(776, 96);
			this.configInfoButton.TabIndex = 25;
			this.configInfoButton.Text = resources.GetString("configInfoButton.Text");
			// 
			// showLocationButton
			// 
			this.showLocationButton.Location = new System.Drawing.Point(56, 152);
			this.showLocationButton.Name = "showLocationButton";
			this.showLocationButton.Size = new System.Drawing.Size(75, 23);
			this.showLocationButton.TabIndex = 24;
			this.showLocationButton.Text = "Show";
			this.showLocationButton.Click += new System.EventHandler(this.showLocationButton_Click);
			// 
			// configFileLocationLabel
			// 
			this.configFileLocationLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.configFileLocationLabel.Location = new System.Drawing.Point(8, 120);
			this.configFileLocationLabel.Name = "configFileLocationLabel";
			this.configFileLocationLabel.Size = new System.Drawing.Size(776, 24);
			this.configFileLocationLabel.TabIndex = 23;
			// 
			// Settings
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(816, 417);
			this.Controls.Add(this.optionsTabControl);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Settings";
			this.Text = "Settings";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.Options_Load);
			this.optionsTabControl.ResumeLayout(false);
			this.simsAttendanceTabPage.ResumeLayout(false);
			this.simsReportTabPage.ResumeLayout(false);
			this.misTabPage.ResumeLayout(false);
			this.misTabPage.PerformLayout();
			this.exclusionsTabPage.ResumeLayout(false);
			this.connectionsTabPage.ResumeLayout(false);
			this.connectionsTabPage.PerformLayout();
			this.mappingsTabPage.ResumeLayout(false);
			this.configLocationTabPage.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

        #region Main tabs
        /// <summary>
        /// Each loader handles its own tab, and a removal looks a page up by Name. Removals
        /// therefore don't depend on each other, and another order would leave the same set of
        /// tabs. An exception thrown by a loader without its own try block stops the loaders after
        /// it. LoadReports is called again after each report reset.
        /// </summary>
        private void Options_Load(object sender, System.EventArgs e)
		{
			// Can show a warning message box while the rest of the form is still unfilled, when
			// saved meal type IDs don't match the fetched list.
			LoadAttendanceSettings();
			LoadMISSettings();
			LoadConnectionSettings();
			LoadExclusions();
			LoadMappings();
			LoadReports();
			LoadConfigLocation();
		}

		private void saveAttendanceButton_Click(object sender, EventArgs e)
		{
			// For a bound box, SelectedValue is the selected ListItem's Value. With nothing
			// selected, or when the box was never bound, SelectedValue is null and
			// Convert.ToInt32(null) gives 0. Zero is then saved together with whatever Text the
			// box shows, for example "-select-". There is no try block, so a conversion failure
			// leaves this handler uncaught.
			Attendance.SaveMealTypeMappings(Convert.ToInt32(smComboBox.SelectedValue), smComboBox.Text,
				Convert.ToInt32(plComboBox.SelectedValue), plComboBox.Text,
				Convert.ToInt32(hoComboBox.SelectedValue), hoComboBox.Text,
				Convert.ToInt32(abComboBox.SelectedValue), abComboBox.Text,
				Convert.ToInt32(osComboBox.SelectedValue), osComboBox.Text,
				Convert.ToInt32(ccComboBox.SelectedValue), ccComboBox.Text);
			// Runs after the pupil mappings are saved. If the first call throws, the staff
			// mappings are not saved.
			Attendance.SaveStaffMealTypeMappings(Convert.ToInt32(staffMealComboBox.SelectedValue), staffMealComboBox.Text,
				Convert.ToInt32(staffFreeMealComboBox.SelectedValue), staffFreeMealComboBox.Text);
			// Shown once both save calls have returned. No check of their results is made.
			MessageBox.Show("Settings have been saved", "Save", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void saveConnectionsButton_Click(object sender, EventArgs e)
		{
			// Only the notification address and the two email flags are passed. No other
			// Connections tab value is stored.
			Security.SaveWSCredentials(notificationEmailTextBox.Text, emailOnAutomationCheckBox.Checked, emailOnManualCheckBox.Checked);
			MessageBox.Show("Settings have been saved", "Save", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void cancelConnectionsButton_Click(object sender, EventArgs e)
		{
		
		}

		/// <summary>
		/// Saves the MIS tab in one try block. The steps are, in order: MIS credentials, the
		/// guiless flag, then guiless credentials. If any step throws, the error is logged and
		/// reported, but the steps already done stay saved.
		/// </summary>
		private void saveMisButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Visible also reflects the parent chain. Here it reflects only the SIMS selection
				// made in LoadMISSettings, because this button is on the same tab page and that
				// page is showing when it is clicked.
				if (this.simsLocationTextBox.Visible)
				{

                    // An empty path skips validation and is saved as empty.
                    if (this.simsLocationTextBox.Text != "")
                    {
                        // An invalid path only produces a notice. Saving continues with the path
                        // as typed.
                        if (!MISSyncCore.Configuration.Sims.IsSimsValid(this.simsLocationTextBox.Text))
                        {
                            MessageBox.Show("The path to the SIMS folder does not appear to be correct.  \r\n"+
                                "Your SIMS seed file will be rejected without a valid path.", "Save", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
					Sims.SaveSimsCredentials(this.misUsernameTextBox.Text, this.misPasswordTextBox.Text, this.simsLocationTextBox.Text, this.simsTrustedCheckBox.Checked, this.serverNameTextBox.Text, this.databaseNameTextBox.Text);
				}
				else
				{
					// Without the SIMS bit, only the username and password are stored. The trusted
					// flag, path, server and database are not written at all.
					Security.SaveMisUserNameAndPassword(this.misUsernameTextBox.Text, this.misPasswordTextBox.Text);
				}
			
				// Stored before the server lookup below, so the flag is kept even if the lookup
				// throws.
				Security.AllowGuilessOperation = this.guilessOperationCheckBox.Checked;
				if (this.guilessOperationCheckBox.Checked)
				{
					// The two strings start empty and are filled by reference. If username is
					// still empty afterwards, nothing is saved, yet the success message is still
					// shown.
					string username = "";
					string password = "";
					Security.GetGuilessWebsiteUserCredentialsFromServer(ref username, ref password);
					if (username != "")
					{
						// This overload receives the login typed in the guiless boxes together
						// with the username, password and Security.GetOrgId() value from the
						// server. The server pair is then stored by
						// SaveGUILessUserNameAndPassword, which LoadMISSettings reads back.
						Security.SaveMisUserNameAndPassword(this.guilessOperationUserNameTextBox.Text,
							this.guilessOperationPasswordTextBox.Text,
							username, password, Security.GetOrgId());
						Security.SaveGUILessUserNameAndPassword(username, password);
					}
				}
				else
				{
					// Unticking guiless operation stores empty strings. LoadMISSettings treats an
					// empty username or password as nothing stored.
					Security.SaveGUILessUserNameAndPassword("", "");
				}

				MessageBox.Show("Settings have been saved", "Save", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (Exception error)
			{
				// Only the exception is logged. The user gets the generic message below.
				LogFile.AddLog(error);
				MessageBox.Show("Settings could not be saved, check the log file for details", "Save error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Tries automatic detection first. A non-empty result fills the box and returns, and the
		/// folder dialog is never shown.
		/// </summary>
		private void simsLocationButton_Click(object sender, System.EventArgs e)
		{
            string simsPath = Etc.LocateSimsPath();
            // Expects a non-null return. An empty string means no path was found.
            if (simsPath.Length > 0)
            {
                simsLocationTextBox.Text = simsPath;
                return;
            }
            // Starts the dialog at the current text, so Cancel keeps that path as SelectedPath.
            folderBrowserDialog1.SelectedPath = this.simsLocationTextBox.Text;
			this.folderBrowserDialog1.ShowNewFolderButton = false;
			// The dialog result is ignored. After Cancel, the preset SelectedPath is copied back,
			// which normally leaves the box as it was.
			this.folderBrowserDialog1.ShowDialog();
			this.simsLocationTextBox.Text = this.folderBrowserDialog1.SelectedPath;
	
		}

		/// <summary>
		/// CheckedChanged fires only when the value changes. LoadMISSettings therefore enables the
		/// boxes by setting Checked to true. Setting it to false, the default, raises no event, and
		/// the boxes stay disabled as designed.
		/// </summary>
		private void guilessOperationCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			guilessOperationUserNameTextBox.Enabled = this.guilessOperationCheckBox.Checked;
			guilessOperationPasswordTextBox.Enabled = this.guilessOperationCheckBox.Checked;
		}
		#endregion

		#region Exclusions

		/// <summary>
		/// With a non-local login, ticking Windows authentication disables the username and
		/// password boxes. Their text is kept and is still saved. With a local login this handler
		/// changes nothing, so the boxes stay as LoadMISSettings left them: blank and disabled.
		/// </summary>
		private void simsTrustedCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!Security.LoginIsLocal)
			{
				misUsernameTextBox.Enabled = !simsTrustedCheckBox.Checked;
				misPasswordTextBox.Enabled = !simsTrustedCheckBox.Checked;
			}
		}
		#endregion

		/// <summary>
		/// Fills two checked lists in which each item's check state is its exclude flag. The
		/// contact field list is filled only when MisSelection equals MisSystems.SIMS. The field
		/// list comes from a Mapping seeded with default names and display names and then overlaid
		/// with the saved exclusions.
		/// </summary>
		private void LoadExclusions()
		{

			if (Security.MisSelection == MisSystems.SIMS)
			{ 
				// saveExclusionsButton_Click tests this Visible value to decide whether contact
				// exclusions are saved at all.
				manageContactsExcludeCheckedListBox.Visible = true;

				// Supplies one saved flag per contact field. Items.Add(object, bool) turns each
				// flag into the item's initial check state.
				ParentRecordExclusions parentRecordExclusions = Mappings.GetParentRecordExclusions();
				// This label is the key saveExclusionsButton_Click compares against. The same
				// applies to every label below, so any wording change must be made in both places.
				manageContactsExcludeCheckedListBox.Items.Add("Contact's main email", parentRecordExclusions.Email);
				manageContactsExcludeCheckedListBox.Items.Add("Contact's main telephone", parentRecordExclusions.Telephone);
				manageContactsExcludeCheckedListBox.Items.Add("Contact's main mobile number", parentRecordExclusions.Mobile);
				manageContactsExcludeCheckedListBox.Items.Add("Contact's last name", parentRecordExclusions.LastName);
				manageContactsExcludeCheckedListBox.Items.Add("Contact's first name", parentRecordExclusions.FirstName);
				manageContactsExcludeCheckedListBox.Items.Add("Contact's gender", parentRecordExclusions.Gender);
				manageContactsExcludeCheckedListBox.Items.Add("Contact's house number", parentRecordExclusions.HouseNumber);
				manageContactsExcludeCheckedListBox.Items.Add("Contact's street", parentRecordExclusions.Street);
				manageContactsExcludeCheckedListBox.Items.Add("Contact's town", parentRecordExclusions.Town);
				manageContactsExcludeCheckedListBox.Items.Add("Contact's county", parentRecordExclusions.County);
				manageContactsExcludeCheckedListBox.Items.Add("Contact's postcode", parentRecordExclusions.Postcode);
				manageContactsExcludeCheckedListBox.Items.Add("Contact's work email", parentRecordExclusions.WorkEmail);
				manageContactsExcludeCheckedListBox.Items.Add("Contact's salutation", parentRecordExclusions.Salutation);

			}
			else
			{
				manageContactsExcludeCheckedListBox.Visible = false;
			}

			// The display names are filled before GetExclusions because they become the item text,
			// and the save handler matches on that text.
			Mapping mappingsToExclude = new Mapping();
			mappingsToExclude = Mappings.FillMappingNamesWithDefaultNames(mappingsToExclude);
			mappingsToExclude = Mappings.FillMappingNamesWithDefaultDisplayNames(mappingsToExclude);
			mappingsToExclude = Mappings.GetExclusions(mappingsToExclude);

			// LoadExclusions is called once, from Options_Load. This list is cleared before
			// filling, while the contacts list above is only appended to.
			manageExcludeListCheckedListBox.Items.Clear();
			// Twenty-one fields are listed, in this order on screen.
			manageExcludeListCheckedListBox.Items.Add(mappingsToExclude.ppApartment.displayName, mappingsToExclude.ppApartment.excludeFromExport);
			manageExcludeListCheckedListBox.Items.Add(mappingsToExclude.ppChosenName.displayName, mappingsToExclude.ppChosenName.excludeFromExport);
			manageExcludeListCheckedListBox.Items.Add(mappingsToExclude.ppCounty.displayName, mappingsToExclude.ppCounty.excludeFromExport);
			manageExcludeListCheckedListBox.Items.Add(mappingsToExclude.ppDateOfBirth.displayName, mappingsToExclude.ppDateOfBirth.excludeFromExport);
			manageExcludeListCheckedListBox.Items.Add(mappingsToExclude.ppDiet.displayName, mappingsToExclude.ppDiet.excludeFromExport);
			manageExcludeListCheckedListBox.Items.Add(mappingsToExclude.ppDistrict.displayName, mappingsToExclude.ppDistrict.excludeFromExport);
			manageExcludeListCheckedListBox.Items.Add(mappingsToExclude.ppEthnicity.displayName, mappingsToExclude.ppEthnicity.excludeFromExport);
			manageExcludeListCheckedListBox.Items.Add(mappingsToExclude.ppgroup_code1.displayName, mappingsToExclude.ppgroup_code1.excludeFromExport);
			manageExcludeListCheckedListBox.Items.Add(mappingsToExclude.ppHouseName.displayName, mappingsToExclude.ppHouseName.excludeFromExport);
			manageExcludeListCheckedListBox.Items.Add(mappingsToExclude.ppHouseNumber.displayName, mappingsToExclude.ppHouseNumber.excludeFromExport);
			manageExcludeListCheckedListBox.Items.Add(mappingsToExclude.ppMeal.displayName, mappingsToExclude.ppMeal.excludeFromExport);
			manageExcludeListCheckedListBox.Items.Add(mappingsToExclude.ppPostcode.displayName, mappingsToExclude.ppPostcode.excludeFromExport);
			manageExcludeListCheckedListBox.Items.Add(mappingsToExclude.ppRecoup.displayName, mappingsToExclude.ppRecoup.excludeFromExport);
			manageExcludeListCheckedListBox.Items.Add(mappingsToExclude.ppReligion.displayName, mappingsToExclude.ppReligion.excludeFromExport);
			manageExcludeListCheckedListBox.Items.Add(mappingsToExclude.ppSalutation.displayName, mappingsToExclude.ppSalutation.excludeFromExport);
			manageExcludeListCheckedListBox.Items.Add(mappingsToExclude.ppStreet.displayName, mappingsToExclude.ppStreet.excludeFromExport);
			manageExcludeListCheckedListBox.Items.Add(mappingsToExclude.ppSurname.displayName, mappingsToExclude.ppSurname.excludeFromExport);
			manageExcludeListCheckedListBox.Items.Add(mappingsToExclude.ppTown.displayName, mappingsToExclude.ppTown.excludeFromExport);
			manageExcludeListCheckedListBox.Items.Add(mappingsToExclude.ppUPN.displayName, mappingsToExclude.ppUPN.excludeFromExport);
			manageExcludeListCheckedListBox.Items.Add(mappingsToExclude.ppContactEmail.displayName, mappingsToExclude.ppContactEmail.excludeFromExport);
			manageExcludeListCheckedListBox.Items.Add(mappingsToExclude.ppContactMobile.displayName, mappingsToExclude.ppContactMobile.excludeFromExport);


		}

		/// <summary>
		/// Rebuilds both exclusion sets from the check boxes and saves them. Each flag is taken
		/// from the item whose text equals the expected label or display name. A field with no
		/// matching item keeps the value it had before the loop.
		/// </summary>
		private void saveExclusionsButton_Click(object sender, EventArgs e)
		{
			if (manageContactsExcludeCheckedListBox.Visible)
			{

                // Starts from a fresh ParentRecordExclusions, not the saved one. A field with no
                // matching item is therefore saved with whatever a new instance holds.
                ParentRecordExclusions parentRecordExclusions = new ParentRecordExclusions();

                foreach (object item in manageContactsExcludeCheckedListBox.Items)
				{
					// IndexOf returns the first item equal to this text. The contact labels are
					// unique, so that index is the item being visited.
					if ((string)item == "Contact's main email")
						parentRecordExclusions.Email = manageContactsExcludeCheckedListBox.GetItemChecked(manageContactsExcludeCheckedListBox.Items.IndexOf(item));

					if ((string)item == "Contact's main telephone")
						parentRecordExclusions.Telephone = manageContactsExcludeCheckedListBox.GetItemChecked(manageContactsExcludeCheckedListBox.Items.IndexOf(item));

					if ((string)item == "Contact's main mobile number")
						parentRecordExclusions.Mobile = manageContactsExcludeCheckedListBox.GetItemChecked(manageContactsExcludeCheckedListBox.Items.IndexOf(item));

					if ((string)item == "Contact's last name")
						parentRecordExclusions.LastName = manageContactsExcludeCheckedListBox.GetItemChecked(manageContactsExcludeCheckedListBox.Items.IndexOf(item));

					if ((string)item == "Contact's first name")
						parentRecordExclusions.FirstName = manageContactsExcludeCheckedListBox.GetItemChecked(manageContactsExcludeCheckedListBox.Items.IndexOf(item));

					if ((string)item == "Contact's gender")
						parentRecordExclusions.Gender = manageContactsExcludeCheckedListBox.GetItemChecked(manageContactsExcludeCheckedListBox.Items.IndexOf(item));

					if ((string)item == "Contact's house number")
						parentRecordExclusions.HouseNumber = manageContactsExcludeCheckedListBox.GetItemChecked(manageContactsExcludeCheckedListBox.Items.IndexOf(item));

					if ((string)item == "Contact's street")
						parentRecordExclusions.Street = manageContactsExcludeCheckedListBox.GetItemChecked(manageContactsExcludeCheckedListBox.Items.IndexOf(item));

					if ((string)item == "Contact's town")
						parentRecordExclusions.Town = manageContactsExcludeCheckedListBox.GetItemChecked(manageContactsExcludeCheckedListBox.Items.IndexOf(item));

					if ((string)item == "Contact's county")
						parentRecordExclusions.County = manageContactsExcludeCheckedListBox.GetItemChecked(manageContactsExcludeCheckedListBox.Items.IndexOf(item));

					if ((string)item == "Contact's postcode")
						parentRecordExclusions.Postcode = manageContactsExcludeCheckedListBox.GetItemChecked(manageContactsExcludeCheckedListBox.Items.IndexOf(item));

					if ((string)item == "Contact's work email")
						parentRecordExclusions.WorkEmail = manageContactsExcludeCheckedListBox.GetItemChecked(manageContactsExcludeCheckedListBox.Items.IndexOf(item));

					if ((string)item == "Contact's salutation")
						parentRecordExclusions.Salutation = manageContactsExcludeCheckedListBox.GetItemChecked(manageContactsExcludeCheckedListBox.Items.IndexOf(item));
				}
				// Skipped entirely when the contacts list is hidden, so stored contact exclusions
				// stay as they were.
				Mappings.SaveParentRecordExclusions(parentRecordExclusions);
			}
			// The mapping is seeded with the saved flags and with the default display names. The
			// display names must be in place before the loop because they are the match keys.
			Mapping mappingsToExclude = new Mapping();
			mappingsToExclude = Mappings.GetExclusions(mappingsToExclude);
			mappingsToExclude = Mappings.FillMappingNamesWithDefaultNames(mappingsToExclude);
			mappingsToExclude = Mappings.FillMappingNamesWithDefaultDisplayNames(mappingsToExclude);
 	
			// Each item is compared with every field's display name. If two fields shared a
			// display name, both would take that item's check state.
			foreach (object item in manageExcludeListCheckedListBox.Items)
			{
				if ((string)item == mappingsToExclude.ppAdmissionNumber.displayName)
					mappingsToExclude.ppAdmissionNumber.excludeFromExport = manageExcludeListCheckedListBox.GetItemChecked(manageExcludeListCheckedListBox.Items.IndexOf(item));
					
				if ((string)item == mappingsToExclude.ppApartment.displayName)
					mappingsToExclude.ppApartment.excludeFromExport = manageExcludeListCheckedListBox.GetItemChecked(manageExcludeListCheckedListBox.Items.IndexOf(item));

				if ((string)item == mappingsToExclude.ppChosenName.displayName)
					mappingsToExclude.ppChosenName.excludeFromExport = manageExcludeListCheckedListBox.GetItemChecked(manageExcludeListCheckedListBox.Items.IndexOf(item));

				if ((string)item == mappingsToExclude.ppCounty.displayName)
					mappingsToExclude.ppCounty.excludeFromExport = manageExcludeListCheckedListBox.GetItemChecked(manageExcludeListCheckedListBox.Items.IndexOf(item));

				if ((string)item == mappingsToExclude.ppDateOfBirth.displayName)
					mappingsToExclude.ppDateOfBirth.excludeFromExport = manageExcludeListCheckedListBox.GetItemChecked(manageExcludeListCheckedListBox.Items.IndexOf(item));

				if ((string)item == mappingsToExclude.ppDiet.displayName)
					mappingsToExclude.ppDiet.excludeFromExport = manageExcludeListCheckedListBox.GetItemChecked(manageExcludeListCheckedListBox.Items.IndexOf(item));

				if ((string)item == mappingsToExclude.ppDistrict.displayName)
					mappingsToExclude.ppDistrict.excludeFromExport = manageExcludeListCheckedListBox.GetItemChecked(manageExcludeListCheckedListBox.Items.IndexOf(item));

				if ((string)item == mappingsToExclude.ppEthnicity.displayName)
					mappingsToExclude.ppEthnicity.excludeFromExport = manageExcludeListCheckedListBox.GetItemChecked(manageExcludeListCheckedListBox.Items.IndexOf(item));

				if ((string)item == mappingsToExclude.ppgroup_code1.displayName)
					mappingsToExclude.ppgroup_code1.excludeFromExport = manageExcludeListCheckedListBox.GetItemChecked(manageExcludeListCheckedListBox.Items.IndexOf(item));

				if ((string)item == mappingsToExclude.ppHouseName.displayName)
					mappingsToExclude.ppHouseName.excludeFromExport = manageExcludeListCheckedListBox.GetItemChecked(manageExcludeListCheckedListBox.Items.IndexOf(item));

				if ((string)item == mappingsToExclude.ppHouseNumber.displayName)
					mappingsToExclude.ppHouseNumber.excludeFromExport = manageExcludeListCheckedListBox.GetItemChecked(manageExcludeListCheckedListBox.Items.IndexOf(item));

				if ((string)item == mappingsToExclude.ppMeal.displayName)
					mappingsToExclude.ppMeal.excludeFromExport = manageExcludeListCheckedListBox.GetItemChecked(manageExcludeListCheckedListBox.Items.IndexOf(item));

				if ((string)item == mappingsToExclude.ppPostcode.displayName)
					mappingsToExclude.ppPostcode.excludeFromExport = manageExcludeListCheckedListBox.GetItemChecked(manageExcludeListCheckedListBox.Items.IndexOf(item));

				if ((string)item == mappingsToExclude.ppRecoup.displayName)
					mappingsToExclude.ppRecoup.excludeFromExport = manageExcludeListCheckedListBox.GetItemChecked(manageExcludeListCheckedListBox.Items.IndexOf(item));

				if ((string)item == mappingsToExclude.ppReligion.displayName)
					mappingsToExclude.ppReligion.excludeFromExport = manageExcludeListCheckedListBox.GetItemChecked(manageExcludeListCheckedListBox.Items.IndexOf(item));

				if ((string)item == mappingsToExclude.ppSalutation.displayName)
					mappingsToExclude.ppSalutation.excludeFromExport = manageExcludeListCheckedListBox.GetItemChecked(manageExcludeListCheckedListBox.Items.IndexOf(item));

				if ((string)item == mappingsToExclude.ppStreet.displayName)
					mappingsToExclude.ppStreet.excludeFromExport = manageExcludeListCheckedListBox.GetItemChecked(manageExcludeListCheckedListBox.Items.IndexOf(item));

				if ((string)item == mappingsToExclude.ppSurname.displayName)
					mappingsToExclude.ppSurname.excludeFromExport = manageExcludeListCheckedListBox.GetItemChecked(manageExcludeListCheckedListBox.Items.IndexOf(item));

				if ((string)item == mappingsToExclude.ppTown.displayName)
					mappingsToExclude.ppTown.excludeFromExport = manageExcludeListCheckedListBox.GetItemChecked(manageExcludeListCheckedListBox.Items.IndexOf(item));

				if ((string)item == mappingsToExclude.ppUPN.displayName)
					mappingsToExclude.ppUPN.excludeFromExport = manageExcludeListCheckedListBox.GetItemChecked(manageExcludeListCheckedListBox.Items.IndexOf(item));

				if ((string)item == mappingsToExclude.ppContactEmail.displayName)
					mappingsToExclude.ppContactEmail.excludeFromExport = manageExcludeListCheckedListBox.GetItemChecked(manageExcludeListCheckedListBox.Items.IndexOf(item));

				if ((string)item == mappingsToExclude.ppContactMobile.displayName)
					mappingsToExclude.ppContactMobile.excludeFromExport = manageExcludeListCheckedListBox.GetItemChecked(manageExcludeListCheckedListBox.Items.IndexOf(item));
 			}
			// Writes the whole Mapping, including the fields that were not in the list.
			Mappings.SaveExclusions(mappingsToExclude);
			MessageBox.Show("Settings have been saved", "Save", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		#region mappings

		/// <summary>
		/// When the SIMS bit is set, removes the Mappings tab and loads nothing. Otherwise it lists
		/// the stored mapping names, leaving out the one in use and "&lt;new mapping&gt;" so
		/// neither can be deleted here. Any exception is swallowed, and the list stays filled only
		/// as far as it got.
		/// </summary>
		private void LoadMappings()
		{
			try
			{
				// Bitwise test, so any selection that includes the SIMS bit counts.
				if ((Security.MisSelection & MisSystems.SIMS) > 0)
				{
					TabPage tabPageToRemove = null;
					// remove the mappings tab
					foreach (TabPage tP in optionsTabControl.TabPages)
					{
						// Pages are matched by their designer Name. The match is remembered and
						// removed after the loop.
						if (tP.Name == "mappingsTabPage")
							tabPageToRemove = tP;
					}
					if (tabPageToRemove != null)
						optionsTabControl.TabPages.Remove(tabPageToRemove);
					return;
				}

				mappingsListBox.Items.Clear();
				// mappingToUse from the stored credentials names the active mapping to hide.
				simsCredentials savedCredentials = Sims.GetSimsCredentials();
				// remove the currently active mapping from the list
				foreach(string item in Mappings.GetMappings())
				{
					// Exact, case-sensitive comparison. A stored name that differs only in case
					// from the active one is still listed.
					if (item != savedCredentials.mappingToUse && item != "<new mapping>")
						mappingsListBox.Items.Add(item);
				}
			}
			catch
			{}
		}

		/// <summary>
		/// With nothing selected, an empty name is passed on to DeleteMapping.
		/// </summary>
		private void deleteMappingButton_Click(object sender, EventArgs e)
		{
			// delete the selected mapping
			Mappings.DeleteMapping(mappingsListBox.SelectedItem == null ? "" : mappingsListBox.GetItemText(mappingsListBox.SelectedItem));
			// Runs only after DeleteMapping returns. If DeleteMapping throws, nothing catches the
			// exception here, and the entry stays in the list.
			mappingsListBox.Items.Remove(mappingsListBox.SelectedItem);
		}
		#endregion

		#region reporting
		/// <summary>
		/// Clears the stored attendance report name and sets its version to 0. It then calls
		/// Sims.UpdateSimsAttendanceReport and refreshes the labels through LoadReports.
		/// </summary>
		private void resetAttendanceReportButton_Click(object sender, EventArgs e)
		{
			LogFile.AddLog("Resetting Attendance reports.", LogFile.LogLevel.Info);
			Sims.SaveAttendanceReportName("");
			// Both cleared values are saved before the update call runs.
			Sims.SaveAttendanceReportVersionToConfig(0);
			Sims.UpdateSimsAttendanceReport();
			LoadReports();
		}
		
		/// <summary>
		/// Deletes the mapping in use, sets the report version to 0, and clears the four report
		/// names and the mapping name. It then calls UpdateSimsReport and refreshes the labels.
		/// </summary>
		private void resetSimsReportButton_Click(object sender, EventArgs e)
		{
			LogFile.AddLog("Resetting SIMS reports.", LogFile.LogLevel.Info);
			// Must come first: the mapping name is read from stored credentials here, and
			// SaveMappingNameToUse clears it further down.
			Mappings.DeleteMapping(Sims.GetSimsCredentials().mappingToUse);

			Sims.SaveReportVersionToConfig(0);
			Sims.SaveReportName("", "", "", "");
			Sims.SaveMappingNameToUse("");
			Sims.UpdateSimsReport();
			LoadReports();
		}
		
		/// <summary>
		/// Tests the values currently typed on the MIS tab, not the saved ones, and stores nothing.
		/// Each known result has its own message, and any other result gets a generic error box.
		/// </summary>
		private void simsTestButton_Click(object sender, EventArgs e)
		{
			Sims.GetSimsCredentials();

			// Takes the same six inputs, in the same order, as Sims.SaveSimsCredentials in
			// saveMisButton_Click. A setting that passes can therefore be saved unchanged.
			simsConnectionTestResults TestResults = Sims.TestSimsConnection(this.misUsernameTextBox.Text,
				this.misPasswordTextBox.Text, this.simsLocationTextBox.Text, this.simsTrustedCheckBox.Checked,
                serverNameTextBox.Text, databaseNameTextBox.Text);

            switch (TestResults)
            {
                case simsConnectionTestResults.badSimsPath:
                    MessageBox.Show("The SIMS path is not correct.\r\nPlease locate the \"SIMS .NET\" folder.",
                        "Connection test", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    break;
                case simsConnectionTestResults.badUsernameOrPassword:
					MessageBox.Show("The SIMS username or password provided is not correct.",
						"Connection test", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    break;
                case simsConnectionTestResults.trustedAuthenticationNotAccepted:
					MessageBox.Show("SIMS has not allowed you to log in with a trusted connection.",
						"Connection test", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    break;
                case simsConnectionTestResults.loginSuccessful:
					MessageBox.Show("SIMS connection successful.", "Connection test", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;
                // Covers every enum value not listed above.
                default :
                    MessageBox.Show("A serious error occoured while trying to connect to SIMS.",
                        "Connection test", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
            }
		}
		#endregion

		#region Config location

		private void showLocationButton_Click(object sender, EventArgs e)
		{
			// Explorer (xdg-open off Windows) opens the folder that is currently set. A location
			// changed during this session is shown only if the Constants value reflects it.
			Process.Start(Environment.OSVersion.Platform == PlatformID.Win32NT ? "explorer.exe" : "xdg-open", MISSyncCore.Configuration.Constants.AppDataFilesLocation);
		}

		/// <summary>
		/// Saves only on an OK dialog result. The dialog may create a new folder, unlike its use
		/// for the SIMS path.
		/// </summary>
		private void changeButton_Click(object sender, System.EventArgs e)
		{
			this.folderBrowserDialog1.ShowNewFolderButton = true;
			if (this.folderBrowserDialog1.ShowDialog() ==
				System.Windows.Forms.DialogResult.OK)
			{
				try
				{
					MISSyncCore.Configuration.Config.SaveConfigLocationToRegistry(this.folderBrowserDialog1.SelectedPath);
				}
				catch
				{
					MessageBox.Show("Unable to set new config location.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

				}
				finally
				{
					// Runs after success or failure alike. The label shows the new folder only if
					// Constants.AppDataFilesLocation already returns it.
					configFileLocationLabel.Text = "Current config repository is " + MISSyncCore.Configuration.Constants.AppDataFilesLocation;
				}
			}
		}
		#endregion

		#region Load Settings

		/// <summary>
		/// Without the AttendanceImport bit, removes the Attendance tab. Otherwise it sets the
		/// instructions, fetches meal types, binds all eight combo boxes, selects the saved entries
		/// by name, and warns when saved IDs match no fetched item. Exceptions are logged, and the
		/// tab stays as far as it got.
		/// </summary>
		private void LoadAttendanceSettings()
		{
			// ModuleAllowance is a bit set. A zero result for this bit removes the tab and skips
			// all loading.
			if ((Security.ModuleAllowance & ModuleIds.AttendanceImport) == 0)
			{
				TabPage tabPageToRemove = null;
				// remove the Attendance tab
				foreach (TabPage tP in optionsTabControl.TabPages)
				{
					if (tP.Name == "simsAttendanceTabPage")
						tabPageToRemove = tP;
				}
				if (tabPageToRemove != null)
					optionsTabControl.TabPages.Remove(tabPageToRemove);
				return;
			}

			if ((Security.MisSelection & MisSystems.SIMS) > 0)
			{
				this.mapInstructionsLabel.Text = "Select which mealtype from the AltaNix web site should be assigned to each of the SIMS patterns. Leave blank if not used.";
			}
			else
			{
				this.mapInstructionsLabel.Text = "Select which mealtype from the AltaNix web site should be assigned to each of the meal types below. Leave blank if not used.";
			}

			try
			{
				ArrayList items1 = Attendance.GetMealTypesFromAltaNix();


				// Null and empty are handled the same way: nothing is bound, no message is shown,
				// and the boxes keep "-select-".
				if (items1 == null || items1.Count == 0)
				{
					// we fail silently.
				}
				else
				{
					// Only the first element's type is checked. The foreach loops cast every
					// element to ListItem, so a later non-ListItem element throws
					// InvalidCastException, which the catch below logs.
					if ((items1.Count > 0) && (items1[0].GetType() == typeof(string)))
					{
						// error object
					}
					else
					{
						// Each combo box gets its own ArrayList copy. Boxes bound to the same list
						// object share one CurrencyManager in the form's BindingContext, so
						// picking an entry in one would change them all. The ListItem objects
						// themselves are shared.
						ArrayList items = new ArrayList();
	
						foreach (ListItem item in items1)
						{
							items.Add(item);
						}

						abComboBox.DataSource = items;
						// "Text" and "Value" name ListItem members. The Value is what
						// saveAttendanceButton_Click later reads as SelectedValue.
						abComboBox.DisplayMember = "Text";
						abComboBox.ValueMember = "Value";

						items = new ArrayList();

						foreach (ListItem item in items1)
						{
							items.Add(item);
						}

						smComboBox.DataSource = items;
						smComboBox.DisplayMember = "Text";
						smComboBox.ValueMember = "Value";
						items = new ArrayList();

						foreach (ListItem item in items1)
						{
							items.Add(item);
						}

						plComboBox.DataSource = items;
						plComboBox.DisplayMember = "Text";
						plComboBox.ValueMember = "Value";

						items = new ArrayList();

						foreach(ListItem item in items1)
						{
							items.Add(item);
						}

						osComboBox.DataSource = items;
						osComboBox.DisplayMember = "Text";
						osComboBox.ValueMember = "Value";

						items = new ArrayList();

						foreach(ListItem item in items1)
						{
							items.Add(item);
						}

						hoComboBox.DataSource = items;
						hoComboBox.DisplayMember = "Text";
						hoComboBox.ValueMember = "Value";

						items = new ArrayList();

						foreach(ListItem item in items1)
						{
							items.Add(item);
						}

						ccComboBox.DataSource = items;
						ccComboBox.DisplayMember = "Text";
						ccComboBox.ValueMember = "Value";

						items = new ArrayList();

						foreach(ListItem item in items1)
						{
							items.Add(item);
						}

						staffMealComboBox.DataSource = items;
						staffMealComboBox.DisplayMember = "Text";
						staffMealComboBox.ValueMember = "Value";

						items = new ArrayList();

						foreach(ListItem item in items1)
						{
							items.Add(item);
						}

						staffFreeMealComboBox.DataSource = items;
						staffFreeMealComboBox.DisplayMember = "Text";
						staffFreeMealComboBox.ValueMember = "Value";


						AttendanceMapping savedMapping = Attendance.GetAttendanceMapping();
						StaffAttendanceMapping savedStaffMapping = Attendance.GetStaffMealTypeMapping();

						// FindString returns the first item whose text starts with the saved name,
						// ignoring case, or -1 (no selection) when none does. For example, a saved
						// "Lunch" would select "Lunch Special" if that item came first.
						abComboBox.SelectedIndex = abComboBox.FindString(savedMapping.absentName);
						smComboBox.SelectedIndex = smComboBox.FindString(savedMapping.schoolMealName);
						plComboBox.SelectedIndex = plComboBox.FindString(savedMapping.packedLunchName);
						osComboBox.SelectedIndex = osComboBox.FindString(savedMapping.otherSchoolName);
						hoComboBox.SelectedIndex = hoComboBox.FindString(savedMapping.homeName);
						ccComboBox.SelectedIndex = ccComboBox.FindString(savedMapping.cashCafeteriaName);

						staffMealComboBox.SelectedIndex = staffMealComboBox.FindString(savedStaffMapping.staffMealName);
						// The index is looked up in staffMealComboBox. Both boxes hold copies of
						// the same items in the same order, so the index is the same in either.
						staffFreeMealComboBox.SelectedIndex = staffMealComboBox.FindString(savedStaffMapping.staffFreeMealName);

						// look for old values and warn the operator
						bool absentFound = true;
						bool schoolMealFound = true;
						bool packedLunchFound = true;
						bool otherSchoolFound = true;
						bool homeFound = true;
						bool cashCafeteriaFound = true;

						// Each flag starts true and is cleared when any item's Value equals the
						// saved ID as text, or when the saved ID is 0. The warning shows if any
						// flag stays true. For example, absentID 7 against Values "3" and "5"
						// keeps absentFound true and warns. absentID 0 clears the flag on the
						// first item.
						foreach (ListItem item in items1)
						{
							if ((savedMapping.absentID.ToString() == item.Value) || (savedMapping.absentID == 0))
								absentFound = false;
							if ((savedMapping.schoolMealID.ToString() == item.Value) || (savedMapping.schoolMealID == 0))
								schoolMealFound = false;
							if ((savedMapping.packedLunchID.ToString() == item.Value) || (savedMapping.packedLunchID == 0))
								packedLunchFound = false;
							if ((savedMapping.otherSchoolID.ToString() == item.Value) || (savedMapping.otherSchoolID == 0))
								otherSchoolFound = false;
							if ((savedMapping.homeID.ToString() == item.Value) || (savedMapping.homeID == 0))
								homeFound = false;
							if ((savedMapping.cashCafeteriaID.ToString() == item.Value) || (savedMapping.cashCafeteriaID == 0))
								cashCafeteriaFound = false;
						}

						// Non-short-circuit | on bools, which gives the same result as || here.
						if (absentFound | schoolMealFound | packedLunchFound | otherSchoolFound | homeFound | cashCafeteriaFound)
						{
							MessageBox.Show(this, "Some of the meal types have changed and are no longer valid to matching to MIS meal types.", 
								"Warning", MessageBoxButtons.OK, MessageBoxIcon.Question);
						}

					}
				}
			}
			catch(Exception e)
			{
				// Only logs. The user sees no message, and Options_Load goes on to the next
				// loader.
				LogFile.AddLog(e);
			}
		}

		
		/// <summary>
		/// Copies the stored notification address and the two email flags into the Connections tab.
		/// There is no try block, so an exception here stops the later loaders in Options_Load.
		/// </summary>
		private void LoadConnectionSettings()
		{
			webServiceCedentials webCredentials = Security.GetWebServiceCredentials();
			
			notificationEmailTextBox.Text = webCredentials.notifyEmail;
			emailOnAutomationCheckBox.Checked = webCredentials.autoEmail;
			emailOnManualCheckBox.Checked = webCredentials.manualEmail;
		}

		/// <summary>
		/// Removes the MIS tab when the ISAMS or EMS bit is set. Without the SIMS bit, it hides the
		/// Sims-only controls, which also switches saveMisButton_Click to its username-and-password
		/// branch. With the SIMS bit, it retitles the tab "SIMS". It then fills the boxes and
		/// finally locks the credential boxes for a local login.
		/// </summary>
		private void LoadMISSettings()
		{
			// Either bit removes the tab, even when the SIMS bit is set as well.
			if ((Security.MisSelection & MisSystems.ISAMS) > 0 
				| (Security.MisSelection & MisSystems.EMS) > 0 )
			{
				TabPage tabPageToRemove = null;
				// remove the sims tab page
				foreach (TabPage tP in optionsTabControl.TabPages)
				{
					if (tP.Name == "misTabPage")
						tabPageToRemove = tP;
				}
				if (tabPageToRemove != null)
					optionsTabControl.TabPages.Remove(tabPageToRemove);
				return;
			}

			if ((Security.MisSelection & MisSystems.SIMS) == 0)
			{
				simsTrustedCheckBox.Visible = false;
				simsLocationTextBox.Visible = false;
				simsLocationButton.Visible = false;
				simsLocationLabel.Visible = false;
				this.serverNameLabel.Visible = false;
				this.serverNameTextBox.Visible = false;
				this.databaseNameLabel.Visible = false;
				this.databaseNameTextBox.Visible = false;
			}
			else
			{
				misTabPage.Text = "SIMS";
			}

			simsCredentials savedSimsCredentials = Sims.GetSavedSimsCredentials();
			misUsernameTextBox.Text = savedSimsCredentials.username;
			misPasswordTextBox.Text = savedSimsCredentials.password;
			simsLocationTextBox.Text = savedSimsCredentials.installationPath;
			// A change of value raises simsTrustedCheckBox_CheckedChanged, which may disable the
			// username and password boxes filled just above.
			simsTrustedCheckBox.Checked = savedSimsCredentials.useTrustedLogin;
			databaseNameTextBox.Text = savedSimsCredentials.databaseName;
			serverNameTextBox.Text = savedSimsCredentials.serverName;

		    // When this sets true, guilessOperationCheckBox_CheckedChanged enables the two guiless
		    // boxes.
		    guilessOperationCheckBox.Checked = Security.AllowGuilessOperation;

			string guilessUserName = "";
			string guilessPassword = "";
			
			// Both strings are filled by reference. Empty strings mean nothing is stored, which is
			// what saveMisButton_Click writes when guiless operation is off.
			Security.GetGUILessUserNameAndPassword(ref guilessUserName, ref guilessPassword);

			// Both values must be non-empty before the server is asked for the matching MIS login.
			if (guilessUserName != "" && guilessPassword != "")
			{
				MisCredential guil = Security.GetMisUserNameAndPassword(guilessUserName, guilessPassword);

				// Null when the server could not be asked or refused the login (as offline, in a
				// local login); the boxes then stay empty.
				if (guil != null)
				{
					guilessOperationUserNameTextBox.Text = guil.UserName;
					guilessOperationPasswordTextBox.Text = guil.Password;
				}
			}
			// Runs last, so it overrides the saved credentials and the trusted-checkbox handler.
			// For a local login, the MIS boxes are blanked and locked and guiless cannot be
			// toggled. A later save therefore writes empty MIS username and password strings.
			if (Security.LoginIsLocal)
			{
				this.guilessOperationCheckBox.Enabled = false;
				this.misUsernameTextBox.Text = "";
				this.misPasswordTextBox.Text = "";
				this.misUsernameTextBox.Enabled = false;
				this.misPasswordTextBox.Enabled = false;
			}
		}

		/// <summary>
		/// Without the SIMS bit, removes the SIMS report tab. Otherwise it shows the stored mapping
		/// name, report names and report version, plus the attendance report version and name. Both
		/// reset handlers call it again, and after the tab is gone it just returns.
		/// </summary>
		private void LoadReports()
		{
			if ((Security.MisSelection & MisSystems.SIMS) == 0)
			{
				TabPage tabPageToRemove = null;
				// remove the sims tab
				foreach (TabPage tP in optionsTabControl.TabPages)
				{
					if (tP.Name == "simsReportTabPage")
						tabPageToRemove = tP;
				}
				if (tabPageToRemove != null)
					optionsTabControl.TabPages.Remove(tabPageToRemove);
				return;
			}

			simsCredentials savedCredentials = Sims.GetSimsCredentials();
			currentMappingNameLabel.Text = savedCredentials.mappingToUse;
			currentReportNameLabel.Text = savedCredentials.reportName;
			currentReportVersionLabel.Text = savedCredentials.currentReportVersion;
			currentParentReportLabel.Text = savedCredentials.parentReportName;
			currentPreadmissionReportLabel.Text = savedCredentials.preadReportName;
			currentPhoneReportLabel.Text = savedCredentials.phonesReportName;

			// The attendance version is a separate stored value and is shown as its ToString text,
			// so a reset shows "0".
			this.currentAttendanceReportVersionLabel.Text = Sims.GetPupilAttendanceReportVersion().ToString();
			this.currentAttendanceReportLabel.Text = Sims.GetPupilAttendanceReportName();
	
		}

		private void LoadConfigLocation()
		{
			// Uses the same prefix text as the refresh in changeButton_Click, so the two must be
			// kept in step.
			configFileLocationLabel.Text = "Current config repository is " + MISSyncCore.Configuration.Constants.AppDataFilesLocation;
		}
		#endregion
	}
}
