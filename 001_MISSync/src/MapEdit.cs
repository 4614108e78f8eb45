/*
 * Builds a named column mapping from an example import file onto a fixed list of pupil fields,
 * using two panels that occupy the same spot on the form. The first panel collects the file path,
 * the mapping name, the file type and CSV or XML settings. okButton_Click checks these, creates a
 * new Configuration.Mapping in the mapping field, reads the file's column headings through the
 * import classes and switches to the edit panel. There the user pairs a target field with a file
 * column through one of five typed group boxes; AddMappedFieldToList stores the pair on the
 * mapping and unmapButton_Click undoes it. Save replaces any stored mapping of the same name, and
 * both Save and Cancel reset the form through CleanUpAndShowPreMap. Every edit-panel handler
 * relies on mapping having been set by a successful Ok, so that panel is only reached after that
 * call.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LogFile = MISSyncCore.LogFile;
using Configuration = MISSyncCore.Configuration;
using Mappings = MISSyncCore.Configuration.Mappings;
using importType = MISSyncCore.Configuration.importType;
using MappedField = MISSyncCore.Configuration.MappedField;
using ImportODBCCSV = MISSyncCore.Pupil.ImportODBCCSV;
using ImportXMLFile = MISSyncCore.Pupil.ImportXMLFile;

namespace MISSync
{
    public class MapEdit : Form
    {
        #region Local variables

        private GroupBox mapInfoGroupBox;
        private GroupBox mappingEditGroupBox;
        private TextBox xmlOuterTagNameText;
        private TextBox xmlRecordTagNameText;
        private TextBox mapNameText;
        private RadioButton csvOption; // Indicates whether the file selected is a CSV file
        private TextBox exampleFileText; // Name of the csv file to open
        private Label xmlRecordTagNameLabel;
        private Label xmlOuterTagNameLabel;
        private NumericUpDown lineNumberUpDown; // Line number the column names are on
        private Label label1;
        private Label optionsLabel;
        private Button okButton;
        private Label mapNameLabel;
        private ComboBox separatorSelection; // The characters to extracting the column names from the 1st line of the CSV file
        private Label separatorLabel;
        private RadioButton xmlOption; // File is an XML file
        private RadioButton otherOption;
        private RadioButton excelOption; // The file is an Excel spreadsheet
        private Label fileNameLabel;
        private Button exampleFileButton;
        private Button unmapButton;
        private Label mappedFieldsLabel;
        private Label TypeSelectionLabel;
        private Label fileFieldsLabel;
        private Label altaNixFieldsLabel;
        private ComboBox typeSelection;
        private GroupBox textGroupBox;
        private TextBox textDisplayNameTextbox;
        private Label textDisplayNameLabel;
        private NumericUpDown maxFieldSizeNumeric;
        private Label maxFieldSizeLabel;
        private CheckBox replaceAmpCheckBox;
        private Button textMapButton;
        private CheckBox textRequiredCheckBox;
        private Button cancelButton;
        private ListBox mappedFieldsList; // Mapped columns
        private Button saveButton;
        private ListBox fileFieldsList;
        private ListBox altaNixFieldsList;
        private GroupBox genderGroupBox;
        private TextBox genderDisplayNameTextbox;
        private Label genderDisplayNameLabel;
        private TextBox femaleText;
        private TextBox maleText;
        private Label label2;
        private Label label3;
        private Button genderMapButton;
        private CheckBox genderRequiredCheckbox;
        private GroupBox yesNoGroupBox;
        private TextBox yesnoDisplayNameTextbox;
        private Label yesnoDisplayNameLabel;
        private TextBox noText;
        private TextBox yesText;
        private Label noLabel;
        private Label yesLabel;
        private Button yesNoMapButton;
        private CheckBox yesNoRequiredCheckBox;
        private GroupBox dateGroupBox;
        private TextBox dateDisplayNameTextbox;
        private Label dateDisplayNameLabel;
        private TextBox dateFormatText;
        private Label dateFormatLabel;
        private Label dateFormatExampleLabel;
        private Button dateMapButton;
        private CheckBox dateRequiredCheckBox;
        private GroupBox keyGroupBox;
        private TextBox keyDisplayNameTextbox;
        private Label keyDisplayNameLabel;
        private TextBox padWithText;
        private Label padWithLabel;
        private NumericUpDown padFieldSize;
        private Label keyMinFieldSizeLabel;
        private Button keyMapButton;
        private CheckBox keyRequiredCheckBox;
        private OpenFileDialog openFileDialog;
        /// <summary>
        /// The required designer variable.
        /// </summary>
        private Container components;
        /// <summary>
        /// Built afresh by each successful okButton_Click and then filled in field by field by the
        /// map and unmap handlers; saveButton_Click persists it. CleanUpAndShowPreMap does not
        /// reset it, so it keeps the last edit until the next Ok replaces it.
        /// </summary>
        private Configuration.Mapping mapping;
        /// <summary>
        /// Path of the example file, taken from exampleFileText in okButton_Click and passed to the
        /// importer that reads the column headings.
        /// </summary>
        private string fileName;
        #endregion

        public MapEdit()
        {
            // Required for Windows Form Designer support
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The null check lets disposal run whether or not a designer container was ever
            // created for this form.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MapEdit));
            this.mapInfoGroupBox = new System.Windows.Forms.GroupBox();
            this.xmlOuterTagNameText = new System.Windows.Forms.TextBox();
            this.xmlRecordTagNameText = new System.Windows.Forms.TextBox();
            this.mapNameText = new System.Windows.Forms.TextBox();
            this.csvOption = new System.Windows.Forms.RadioButton();
            this.exampleFileText = new System.Windows.Forms.TextBox();
            this.xmlRecordTagNameLabel = new System.Windows.Forms.Label();
            this.xmlOuterTagNameLabel = new System.Windows.Forms.Label();
            this.lineNumberUpDown = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.optionsLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.mapNameLabel = new System.Windows.Forms.Label();
            this.separatorSelection = new System.Windows.Forms.ComboBox();
            this.separatorLabel = new System.Windows.Forms.Label();
            this.xmlOption = new System.Windows.Forms.RadioButton();
            this.otherOption = new System.Windows.Forms.RadioButton();
            this.excelOption = new System.Windows.Forms.RadioButton();
            this.fileNameLabel = new System.Windows.Forms.Label();
            this.exampleFileButton = new System.Windows.Forms.Button();
            this.mappingEditGroupBox = new System.Windows.Forms.GroupBox();
            this.genderGroupBox = new System.Windows.Forms.GroupBox();
            this.genderDisplayNameTextbox = new System.Windows.Forms.TextBox();
            this.genderDisplayNameLabel = new System.Windows.Forms.Label();
            this.femaleText = new System.Windows.Forms.TextBox();
            this.maleText = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.genderMapButton = new System.Windows.Forms.Button();
            this.genderRequiredCheckbox = new System.Windows.Forms.CheckBox();
            this.yesNoGroupBox = new System.Windows.Forms.GroupBox();
            this.yesnoDisplayNameTextbox = new System.Windows.Forms.TextBox();
            this.yesnoDisplayNameLabel = new System.Windows.Forms.Label();
            this.noText = new System.Windows.Forms.TextBox();
            this.yesText = new System.Windows.Forms.TextBox();
            this.noLabel = new System.Windows.Forms.Label();
            this.yesLabel = new System.Windows.Forms.Label();
            this.yesNoMapButton = new System.Windows.Forms.Button();
            this.yesNoRequiredCheckBox = new System.Windows.Forms.CheckBox();
            this.dateGroupBox = new System.Windows.Forms.GroupBox();
            this.dateDisplayNameTextbox = new System.Windows.Forms.TextBox();
            this.dateDisplayNameLabel = new System.Windows.Forms.Label();
            this.dateFormatText = new System.Windows.Forms.TextBox();
            this.dateFormatLabel = new System.Windows.Forms.Label();
            this.dateFormatExampleLabel = new System.Windows.Forms.Label();
            this.dateMapButton = new System.Windows.Forms.Button();
            this.dateRequiredCheckBox = new System.Windows.Forms.CheckBox();
            this.keyGroupBox = new System.Windows.Forms.GroupBox();
            this.keyDisplayNameTextbox = new System.Windows.Forms.TextBox();
            this.keyDisplayNameLabel = new System.Windows.Forms.Label();
            this.padWithText = new System.Windows.Forms.TextBox();
            this.padWithLabel = new System.Windows.Forms.Label();
            this.padFieldSize = new System.Windows.Forms.NumericUpDown();
            this.keyMinFieldSizeLabel = new System.Windows.Forms.Label();
            this.keyMapButton = new System.Windows.Forms.Button();
            this.keyRequiredCheckBox = new System.Windows.Forms.CheckBox();
            this.unmapButton = new System.Windows.Forms.Button();
            this.mappedFieldsLabel = new System.Windows.Forms.Label();
            this.TypeSelectionLabel = new System.Windows.Forms.Label();
            this.fileFieldsLabel = new System.Windows.Forms.Label();
            this.altaNixFieldsLabel = new System.Windows.Forms.Label();
            this.typeSelection = new System.Windows.Forms.ComboBox();
            this.textGroupBox = new System.Windows.Forms.GroupBox();
            this.textDisplayNameTextbox = new System.Windows.Forms.TextBox();
            this.textDisplayNameLabel = new System.Windows.Forms.Label();
            this.maxFieldSizeNumeric = new System.Windows.Forms.NumericUpDown();
            this.maxFieldSizeLabel = new System.Windows.Forms.Label();
            this.replaceAmpCheckBox = new System.Windows.Forms.CheckBox();
            this.textMapButton = new System.Windows.Forms.Button();
            this.textRequiredCheckBox = new System.Windows.Forms.CheckBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.mappedFieldsList = new System.Windows.Forms.ListBox();
            this.saveButton = new System.Windows.Forms.Button();
            this.fileFieldsList = new System.Windows.Forms.ListBox();
            this.altaNixFieldsList = new System.Windows.Forms.ListBox();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.mapInfoGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lineNumberUpDown)).BeginInit();
            this.mappingEditGroupBox.SuspendLayout();
            this.genderGroupBox.SuspendLayout();
            this.yesNoGroupBox.SuspendLayout();
            this.dateGroupBox.SuspendLayout();
            this.keyGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.padFieldSize)).BeginInit();
            this.textGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.maxFieldSizeNumeric)).BeginInit();
            this.SuspendLayout();
            // 
            // mapInfoGroupBox
            // 
            this.mapInfoGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mapInfoGroupBox.Controls.Add(this.xmlOuterTagNameText);
            this.mapInfoGroupBox.Controls.Add(this.xmlRecordTagNameText);
            this.mapInfoGroupBox.Controls.Add(this.mapNameText);
            this.mapInfoGroupBox.Controls.Add(this.csvOption);
            this.mapInfoGroupBox.Controls.Add(this.exampleFileText);
            this.mapInfoGroupBox.Controls.Add(this.xmlRecordTagNameLabel);
            this.mapInfoGroupBox.Controls.Add(this.xmlOuterTagNameLabel);
            this.mapInfoGroupBox.Controls.Add(this.lineNumberUpDown);
            this.mapInfoGroupBox.Controls.Add(this.label1);
            this.mapInfoGroupBox.Controls.Add(this.optionsLabel);
            this.mapInfoGroupBox.Controls.Add(this.okButton);
            this.mapInfoGroupBox.Controls.Add(this.mapNameLabel);
            this.mapInfoGroupBox.Controls.Add(this.separatorSelection);
            this.mapInfoGroupBox.Controls.Add(this.separatorLabel);
            this.mapInfoGroupBox.Controls.Add(this.xmlOption);
            this.mapInfoGroupBox.Controls.Add(this.otherOption);
            this.mapInfoGroupBox.Controls.Add(this.excelOption);
            this.mapInfoGroupBox.Controls.Add(this.fileNameLabel);
            this.mapInfoGroupBox.Controls.Add(this.exampleFileButton);
            this.mapInfoGroupBox.Location = new System.Drawing.Point(8, 8);
            this.mapInfoGroupBox.Name = "mapInfoGroupBox";
            this.mapInfoGroupBox.Size = new System.Drawing.Size(384, 376);
            this.mapInfoGroupBox.TabIndex = 0;
            this.mapInfoGroupBox.TabStop = false;
            this.mapInfoGroupBox.Text = "Map info";
            // 
            // xmlOuterTagNameText
            // 
            this.xmlOuterTagNameText.Location = new System.Drawing.Point(128, 240);
            this.xmlOuterTagNameText.Name = "xmlOuterTagNameText";
            this.xmlOuterTagNameText.TabIndex = 50;
            this.xmlOuterTagNameText.Text = "SuperStarReport";
            this.xmlOuterTagNameText.Visible = false;
            // 
            // xmlRecordTagNameText
            // 
            this.xmlRecordTagNameText.Location = new System.Drawing.Point(128, 264);
            this.xmlRecordTagNameText.Name = "xmlRecordTagNameText";
            this.xmlRecordTagNameText.TabIndex = 52;
            this.xmlRecordTagNameText.Text = "Record";
            this.xmlRecordTagNameText.Visible = false;
            // 
            // mapNameText
            // 
            this.mapNameText.Location = new System.Drawing.Point(104, 208);
            this.mapNameText.Name = "mapNameText";
            this.mapNameText.TabIndex = 43;
            this.mapNameText.Text = "";
            // 
            // csvOption
            // 
            this.csvOption.Checked = true;
            this.csvOption.Location = new System.Drawing.Point(24, 72);
            this.csvOption.Name = "csvOption";
            this.csvOption.TabIndex = 44;
            this.csvOption.TabStop = true;
            this.csvOption.Text = "CSV";
            this.csvOption.CheckedChanged += new System.EventHandler(this.csvOption_CheckedChanged);
            // 
            // exampleFileText
            // 
            this.exampleFileText.Location = new System.Drawing.Point(112, 16);
            this.exampleFileText.Name = "exampleFileText";
            this.exampleFileText.Size = new System.Drawing.Size(224, 20);
            this.exampleFileText.TabIndex = 39;
            this.exampleFileText.Text = "";
            // 
            // xmlRecordTagNameLabel
            // 
            this.xmlRecordTagNameLabel.Location = new System.Drawing.Point(8, 264);
            this.xmlRecordTagNameLabel.Name = "xmlRecordTagNameLabel";
            this.xmlRecordTagNameLabel.TabIndex = 58;
            this.xmlRecordTagNameLabel.Text = "Record tag name";
            this.xmlRecordTagNameLabel.Visible = false;
            // 
            // xmlOuterTagNameLabel
            // 
            this.xmlOuterTagNameLabel.Location = new System.Drawing.Point(8, 240);
            this.xmlOuterTagNameLabel.Name = "xmlOuterTagNameLabel";
            this.xmlOuterTagNameLabel.TabIndex = 57;
            this.xmlOuterTagNameLabel.Text = "Outer tag name";
            this.xmlOuterTagNameLabel.Visible = false;
            // 
            // lineNumberUpDown
            // 
            this.lineNumberUpDown.Location = new System.Drawing.Point(104, 176);
            this.lineNumberUpDown.Maximum = new System.Decimal(new int[] {
            10,
            0,
            0,
            0});
            this.lineNumberUpDown.Minimum = new System.Decimal(new int[] {
            1,
            0,
            0,
            0});
            this.lineNumberUpDown.Name = "lineNumberUpDown";
            this.lineNumberUpDown.Size = new System.Drawing.Size(104, 20);
            this.lineNumberUpDown.TabIndex = 41;
            this.lineNumberUpDown.Value = new System.Decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 176);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 23);
            this.label1.TabIndex = 56;
            this.label1.Text = "Header on line";
            // 
            // optionsLabel
            // 
            this.optionsLabel.Location = new System.Drawing.Point(8, 48);
            this.optionsLabel.Name = "optionsLabel";
            this.optionsLabel.TabIndex = 54;
            this.optionsLabel.Text = "Select file type";
            // 
            // okButton
            // 
            this.okButton.BackColor = System.Drawing.SystemColors.Control;
            this.okButton.Location = new System.Drawing.Point(144, 336);
            this.okButton.Name = "okButton";
            this.okButton.TabIndex = 53;
            this.okButton.Text = "Ok";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // mapNameLabel
            // 
            this.mapNameLabel.Location = new System.Drawing.Point(8, 208);
            this.mapNameLabel.Name = "mapNameLabel";
            this.mapNameLabel.Size = new System.Drawing.Size(96, 23);
            this.mapNameLabel.TabIndex = 51;
            this.mapNameLabel.Text = "Name of mapping";
            // 
            // separatorSelection
            // 
            this.separatorSelection.Location = new System.Drawing.Point(112, 256);
            this.separatorSelection.Name = "separatorSelection";
            this.separatorSelection.Size = new System.Drawing.Size(121, 21);
            this.separatorSelection.TabIndex = 49;
            this.separatorSelection.Text = "Comma";
            // 
            // separatorLabel
            // 
            this.separatorLabel.Location = new System.Drawing.Point(8, 256);
            this.separatorLabel.Name = "separatorLabel";
            this.separatorLabel.Size = new System.Drawing.Size(64, 23);
            this.separatorLabel.TabIndex = 47;
            this.separatorLabel.Text = "Separator";
            // 
            // xmlOption
            // 
            this.xmlOption.Location = new System.Drawing.Point(24, 96);
            this.xmlOption.Name = "xmlOption";
            this.xmlOption.TabIndex = 46;
            this.xmlOption.Text = "XML";
            this.xmlOption.CheckedChanged += new System.EventHandler(this.xmlOption_CheckedChanged);
            // 
            // otherOption
            // 
            this.otherOption.Enabled = false;
            this.otherOption.Location = new System.Drawing.Point(24, 144);
            this.otherOption.Name = "otherOption";
            this.otherOption.TabIndex = 48;
            this.otherOption.Text = "Other";
            this.otherOption.Visible = false;
            this.otherOption.CheckedChanged += new System.EventHandler(this.otherOption_CheckedChanged);
            // 
            // excelOption
            // 
            this.excelOption.Enabled = false;
            this.excelOption.Location = new System.Drawing.Point(24, 120);
            this.excelOption.Name = "excelOption";
            this.excelOption.TabIndex = 45;
            this.excelOption.Text = "Excel (.xls)";
            this.excelOption.Visible = false;
            this.excelOption.CheckedChanged += new System.EventHandler(this.excelOption_CheckedChanged);
            // 
            // fileNameLabel
            // 
            this.fileNameLabel.Location = new System.Drawing.Point(8, 16);
            this.fileNameLabel.Name = "fileNameLabel";
            this.fileNameLabel.TabIndex = 42;
            this.fileNameLabel.Text = "Example file";
            // 
            // exampleFileButton
            // 
            this.exampleFileButton.BackColor = System.Drawing.SystemColors.Control;
            this.exampleFileButton.Location = new System.Drawing.Point(344, 16);
            this.exampleFileButton.Name = "exampleFileButton";
            this.exampleFileButton.Size = new System.Drawing.Size(24, 23);
            this.exampleFileButton.TabIndex = 40;
            this.exampleFileButton.Text = "...";
            this.exampleFileButton.Click += new System.EventHandler(this.exampleFileButton_Click);
            // 
            // mappingEditGroupBox
            // 
            this.mappingEditGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mappingEditGroupBox.Controls.Add(this.genderGroupBox);
            this.mappingEditGroupBox.Controls.Add(this.yesNoGroupBox);
            this.mappingEditGroupBox.Controls.Add(this.dateGroupBox);
            this.mappingEditGroupBox.Controls.Add(this.keyGroupBox);
            this.mappingEditGroupBox.Controls.Add(this.unmapButton);
            this.mappingEditGroupBox.Controls.Add(this.mappedFieldsLabel);
            this.mappingEditGroupBox.Controls.Add(this.TypeSelectionLabel);
            this.mappingEditGroupBox.Controls.Add(this.fileFieldsLabel);
            this.mappingEditGroupBox.Controls.Add(this.altaNixFieldsLabel);
            this.mappingEditGroupBox.Controls.Add(this.typeSelection);
            this.mappingEditGroupBox.Controls.Add(this.textGroupBox);
            this.mappingEditGroupBox.Controls.Add(this.cancelButton);
            this.mappingEditGroupBox.Controls.Add(this.mappedFieldsList);
            this.mappingEditGroupBox.Controls.Add(this.saveButton);
            this.mappingEditGroupBox.Controls.Add(this.fileFieldsList);
            this.mappingEditGroupBox.Controls.Add(this.altaNixFieldsList);
            this.mappingEditGroupBox.Location = new System.Drawing.Point(400, 8);
            this.mappingEditGroupBox.Name = "mappingEditGroupBox";
            this.mappingEditGroupBox.Size = new System.Drawing.Size(976, 568);
            this.mappingEditGroupBox.TabIndex = 1;
            this.mappingEditGroupBox.TabStop = false;
            this.mappingEditGroupBox.Text = "Mapping edit";
            // 
            // genderGroupBox
            // 
            this.genderGroupBox.Controls.Add(this.genderDisplayNameTextbox);
            this.genderGroupBox.Controls.Add(this.genderDisplayNameLabel);
            this.genderGroupBox.Controls.Add(this.femaleText);
            this.genderGroupBox.Controls.Add(this.maleText);
            this.genderGroupBox.Controls.Add(this.label2);
            this.genderGroupBox.Controls.Add(this.label3);
            this.genderGroupBox.Controls.Add(this.genderMapButton);
            this.genderGroupBox.Controls.Add(this.genderRequiredCheckbox);
            this.genderGroupBox.Location = new System.Drawing.Point(768, 336);
            this.genderGroupBox.Name = "genderGroupBox";
            this.genderGroupBox.Size = new System.Drawing.Size(200, 224);
            this.genderGroupBox.TabIndex = 35;
            this.genderGroupBox.TabStop = false;
            this.genderGroupBox.Text = "Gender";
            // 
            // genderDisplayNameTextbox
            // 
            this.genderDisplayNameTextbox.Location = new System.Drawing.Point(88, 24);
            this.genderDisplayNameTextbox.Name = "genderDisplayNameTextbox";
            this.genderDisplayNameTextbox.TabIndex = 18;
            this.genderDisplayNameTextbox.Text = "";
            // 
            // genderDisplayNameLabel
            // 
            this.genderDisplayNameLabel.Location = new System.Drawing.Point(8, 24);
            this.genderDisplayNameLabel.Name = "genderDisplayNameLabel";
            this.genderDisplayNameLabel.Size = new System.Drawing.Size(80, 23);
            this.genderDisplayNameLabel.TabIndex = 17;
            this.genderDisplayNameLabel.Text = "Display name";
            // 
            // femaleText
            // 
            this.femaleText.Location = new System.Drawing.Point(64, 120);
            this.femaleText.Name = "femaleText";
            this.femaleText.TabIndex = 15;
            this.femaleText.Text = "";
            // 
            // maleText
            // 
            this.maleText.Location = new System.Drawing.Point(64, 88);
            this.maleText.Name = "maleText";
            this.maleText.TabIndex = 14;
            this.maleText.Text = "";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 120);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 23);
            this.label2.TabIndex = 4;
            this.label2.Text = "Female = ";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 88);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(40, 23);
            this.label3.TabIndex = 3;
            this.label3.Text = "Male = ";
            // 
            // genderMapButton
            // 
            this.genderMapButton.BackColor = System.Drawing.SystemColors.Control;
            this.genderMapButton.Location = new System.Drawing.Point(56, 184);
            this.genderMapButton.Name = "genderMapButton";
            this.genderMapButton.TabIndex = 16;
            this.genderMapButton.Text = "Map";
            this.genderMapButton.Click += new System.EventHandler(this.genderMapButton_Click);
            // 
            // genderRequiredCheckbox
            // 
            this.genderRequiredCheckbox.Location = new System.Drawing.Point(8, 56);
            this.genderRequiredCheckbox.Name = "genderRequiredCheckbox";
            this.genderRequiredCheckbox.TabIndex = 13;
            this.genderRequiredCheckbox.Text = "Required";
            // 
            // yesNoGroupBox
            // 
            this.yesNoGroupBox.Controls.Add(this.yesnoDisplayNameTextbox);
            this.yesNoGroupBox.Controls.Add(this.yesnoDisplayNameLabel);
            this.yesNoGroupBox.Controls.Add(this.noText);
            this.yesNoGroupBox.Controls.Add(this.yesText);
            this.yesNoGroupBox.Controls.Add(this.noLabel);
            this.yesNoGroupBox.Controls.Add(this.yesLabel);
            this.yesNoGroupBox.Controls.Add(this.yesNoMapButton);
            this.yesNoGroupBox.Controls.Add(this.yesNoRequiredCheckBox);
            this.yesNoGroupBox.Location = new System.Drawing.Point(544, 336);
            this.yesNoGroupBox.Name = "yesNoGroupBox";
            this.yesNoGroupBox.Size = new System.Drawing.Size(200, 224);
            this.yesNoGroupBox.TabIndex = 34;
            this.yesNoGroupBox.TabStop = false;
            this.yesNoGroupBox.Text = "Yes/No";
            // 
            // yesnoDisplayNameTextbox
            // 
            this.yesnoDisplayNameTextbox.Location = new System.Drawing.Point(88, 24);
            this.yesnoDisplayNameTextbox.Name = "yesnoDisplayNameTextbox";
            this.yesnoDisplayNameTextbox.TabIndex = 18;
            this.yesnoDisplayNameTextbox.Text = "";
            // 
            // yesnoDisplayNameLabel
            // 
            this.yesnoDisplayNameLabel.Location = new System.Drawing.Point(8, 24);
            this.yesnoDisplayNameLabel.Name = "yesnoDisplayNameLabel";
            this.yesnoDisplayNameLabel.Size = new System.Drawing.Size(80, 23);
            this.yesnoDisplayNameLabel.TabIndex = 17;
            this.yesnoDisplayNameLabel.Text = "Display name";
            // 
            // noText
            // 
            this.noText.Location = new System.Drawing.Point(48, 120);
            this.noText.Name = "noText";
            this.noText.TabIndex = 15;
            this.noText.Text = "";
            // 
            // yesText
            // 
            this.yesText.Location = new System.Drawing.Point(48, 88);
            this.yesText.Name = "yesText";
            this.yesText.TabIndex = 14;
            this.yesText.Text = "";
            // 
            // noLabel
            // 
            this.noLabel.Location = new System.Drawing.Point(8, 120);
            this.noLabel.Name = "noLabel";
            this.noLabel.Size = new System.Drawing.Size(40, 23);
            this.noLabel.TabIndex = 4;
            this.noLabel.Text = "No = ";
            // 
            // yesLabel
            // 
            this.yesLabel.Location = new System.Drawing.Point(8, 88);
            this.yesLabel.Name = "yesLabel";
            this.yesLabel.Size = new System.Drawing.Size(40, 23);
            this.yesLabel.TabIndex = 3;
            this.yesLabel.Text = "Yes = ";
            // 
            // yesNoMapButton
            // 
            this.yesNoMapButton.BackColor = System.Drawing.SystemColors.Control;
            this.yesNoMapButton.Location = new System.Drawing.Point(64, 184);
            this.yesNoMapButton.Name = "yesNoMapButton";
            this.yesNoMapButton.TabIndex = 16;
            this.yesNoMapButton.Text = "Map";
            this.yesNoMapButton.Click += new System.EventHandler(this.yesNoMapButton_Click);
            // 
            // yesNoRequiredCheckBox
            // 
            this.yesNoRequiredCheckBox.Location = new System.Drawing.Point(8, 56);
            this.yesNoRequiredCheckBox.Name = "yesNoRequiredCheckBox";
            this.yesNoRequiredCheckBox.TabIndex = 13;
            this.yesNoRequiredCheckBox.Text = "Required";
            // 
            // dateGroupBox
            // 
            this.dateGroupBox.Controls.Add(this.dateDisplayNameTextbox);
            this.dateGroupBox.Controls.Add(this.dateDisplayNameLabel);
            this.dateGroupBox.Controls.Add(this.dateFormatText);
            this.dateGroupBox.Controls.Add(this.dateFormatLabel);
            this.dateGroupBox.Controls.Add(this.dateFormatExampleLabel);
            this.dateGroupBox.Controls.Add(this.dateMapButton);
            this.dateGroupBox.Controls.Add(this.dateRequiredCheckBox);
            this.dateGroupBox.Location = new System.Drawing.Point(768, 104);
            this.dateGroupBox.Name = "dateGroupBox";
            this.dateGroupBox.Size = new System.Drawing.Size(200, 224);
            this.dateGroupBox.TabIndex = 33;
            this.dateGroupBox.TabStop = false;
            this.dateGroupBox.Text = "Date";
            // 
            // dateDisplayNameTextbox
            // 
            this.dateDisplayNameTextbox.Location = new System.Drawing.Point(88, 24);
            this.dateDisplayNameTextbox.Name = "dateDisplayNameTextbox";
            this.dateDisplayNameTextbox.TabIndex = 14;
            this.dateDisplayNameTextbox.Text = "";
            // 
            // dateDisplayNameLabel
            // 
            this.dateDisplayNameLabel.Location = new System.Drawing.Point(8, 24);
            this.dateDisplayNameLabel.Name = "dateDisplayNameLabel";
            this.dateDisplayNameLabel.Size = new System.Drawing.Size(80, 23);
            this.dateDisplayNameLabel.TabIndex = 13;
            this.dateDisplayNameLabel.Text = "Display name";
            // 
            // dateFormatText
            // 
            this.dateFormatText.Location = new System.Drawing.Point(8, 112);
            this.dateFormatText.Name = "dateFormatText";
            this.dateFormatText.TabIndex = 11;
            this.dateFormatText.Text = "";
            // 
            // dateFormatLabel
            // 
            this.dateFormatLabel.Location = new System.Drawing.Point(8, 88);
            this.dateFormatLabel.Name = "dateFormatLabel";
            this.dateFormatLabel.TabIndex = 4;
            this.dateFormatLabel.Text = "Date format";
            // 
            // dateFormatExampleLabel
            // 
            this.dateFormatExampleLabel.Location = new System.Drawing.Point(8, 136);
            this.dateFormatExampleLabel.Name = "dateFormatExampleLabel";
            this.dateFormatExampleLabel.Size = new System.Drawing.Size(184, 40);
            this.dateFormatExampleLabel.TabIndex = 3;
            this.dateFormatExampleLabel.Text = "Example dd/MM/yyyy or dd-MM-yy";
            // 
            // dateMapButton
            // 
            this.dateMapButton.BackColor = System.Drawing.SystemColors.Control;
            this.dateMapButton.Location = new System.Drawing.Point(56, 184);
            this.dateMapButton.Name = "dateMapButton";
            this.dateMapButton.TabIndex = 12;
            this.dateMapButton.Text = "Map";
            this.dateMapButton.Click += new System.EventHandler(this.dateMapButton_Click);
            // 
            // dateRequiredCheckBox
            // 
            this.dateRequiredCheckBox.Location = new System.Drawing.Point(8, 56);
            this.dateRequiredCheckBox.Name = "dateRequiredCheckBox";
            this.dateRequiredCheckBox.TabIndex = 10;
            this.dateRequiredCheckBox.Text = "Required";
            // 
            // keyGroupBox
            // 
            this.keyGroupBox.Controls.Add(this.keyDisplayNameTextbox);
            this.keyGroupBox.Controls.Add(this.keyDisplayNameLabel);
            this.keyGroupBox.Controls.Add(this.padWithText);
            this.keyGroupBox.Controls.Add(this.padWithLabel);
            this.keyGroupBox.Controls.Add(this.padFieldSize);
            this.keyGroupBox.Controls.Add(this.keyMinFieldSizeLabel);
            this.keyGroupBox.Controls.Add(this.keyMapButton);
            this.keyGroupBox.Controls.Add(this.keyRequiredCheckBox);
            this.keyGroupBox.Location = new System.Drawing.Point(544, 104);
            this.keyGroupBox.Name = "keyGroupBox";
            this.keyGroupBox.Size = new System.Drawing.Size(200, 224);
            this.keyGroupBox.TabIndex = 32;
            this.keyGroupBox.TabStop = false;
            this.keyGroupBox.Text = "Key";
            // 
            // keyDisplayNameTextbox
            // 
            this.keyDisplayNameTextbox.Location = new System.Drawing.Point(88, 24);
            this.keyDisplayNameTextbox.Name = "keyDisplayNameTextbox";
            this.keyDisplayNameTextbox.TabIndex = 11;
            this.keyDisplayNameTextbox.Text = "";
            // 
            // keyDisplayNameLabel
            // 
            this.keyDisplayNameLabel.Location = new System.Drawing.Point(8, 24);
            this.keyDisplayNameLabel.Name = "keyDisplayNameLabel";
            this.keyDisplayNameLabel.Size = new System.Drawing.Size(80, 23);
            this.keyDisplayNameLabel.TabIndex = 10;
            this.keyDisplayNameLabel.Text = "Display name";
            // 
            // padWithText
            // 
            this.padWithText.Location = new System.Drawing.Point(80, 120);
            this.padWithText.MaxLength = 1;
            this.padWithText.Name = "padWithText";
            this.padWithText.Size = new System.Drawing.Size(48, 20);
            this.padWithText.TabIndex = 8;
            this.padWithText.Text = "0";
            // 
            // padWithLabel
            // 
            this.padWithLabel.Location = new System.Drawing.Point(8, 120);
            this.padWithLabel.Name = "padWithLabel";
            this.padWithLabel.Size = new System.Drawing.Size(64, 23);
            this.padWithLabel.TabIndex = 6;
            this.padWithLabel.Text = "Pad with";
            // 
            // padFieldSize
            // 
            this.padFieldSize.Location = new System.Drawing.Point(80, 96);
            this.padFieldSize.Minimum = new System.Decimal(new int[] {
            1,
            0,
            0,
            0});
            this.padFieldSize.Name = "padFieldSize";
            this.padFieldSize.Size = new System.Drawing.Size(48, 20);
            this.padFieldSize.TabIndex = 7;
            this.padFieldSize.Value = new System.Decimal(new int[] {
            6,
            0,
            0,
            0});
            // 
            // keyMinFieldSizeLabel
            // 
            this.keyMinFieldSizeLabel.Location = new System.Drawing.Point(8, 96);
            this.keyMinFieldSizeLabel.Name = "keyMinFieldSizeLabel";
            this.keyMinFieldSizeLabel.Size = new System.Drawing.Size(72, 23);
            this.keyMinFieldSizeLabel.TabIndex = 3;
            this.keyMinFieldSizeLabel.Text = "Min field size";
            // 
            // keyMapButton
            // 
            this.keyMapButton.BackColor = System.Drawing.SystemColors.Control;
            this.keyMapButton.Location = new System.Drawing.Point(56, 184);
            this.keyMapButton.Name = "keyMapButton";
            this.keyMapButton.TabIndex = 9;
            this.keyMapButton.Text = "Map";
            this.keyMapButton.Click += new System.EventHandler(this.keyMapButton_Click);
            // 
            // keyRequiredCheckBox
            // 
            this.keyRequiredCheckBox.Location = new System.Drawing.Point(8, 56);
            this.keyRequiredCheckBox.Name = "keyRequiredCheckBox";
            this.keyRequiredCheckBox.TabIndex = 6;
            this.keyRequiredCheckBox.Text = "Required";
            // 
            // unmapButton
            // 
            this.unmapButton.BackColor = System.Drawing.SystemColors.Control;
            this.unmapButton.Location = new System.Drawing.Point(496, 400);
            this.unmapButton.Name = "unmapButton";
            this.unmapButton.Size = new System.Drawing.Size(24, 23);
            this.unmapButton.TabIndex = 31;
            this.unmapButton.Text = "X";
            this.unmapButton.Click += new System.EventHandler(this.unmapButton_Click);
            // 
            // mappedFieldsLabel
            // 
            this.mappedFieldsLabel.Location = new System.Drawing.Point(24, 344);
            this.mappedFieldsLabel.Name = "mappedFieldsLabel";
            this.mappedFieldsLabel.TabIndex = 28;
            this.mappedFieldsLabel.Text = "Mapped fields";
            // 
            // TypeSelectionLabel
            // 
            this.TypeSelectionLabel.Location = new System.Drawing.Point(328, 16);
            this.TypeSelectionLabel.Name = "TypeSelectionLabel";
            this.TypeSelectionLabel.TabIndex = 27;
            this.TypeSelectionLabel.Text = "Field type";
            // 
            // fileFieldsLabel
            // 
            this.fileFieldsLabel.Location = new System.Drawing.Point(160, 16);
            this.fileFieldsLabel.Name = "fileFieldsLabel";
            this.fileFieldsLabel.TabIndex = 26;
            this.fileFieldsLabel.Text = "File fields";
            // 
            // altaNixFieldsLabel
            // 
            this.altaNixFieldsLabel.Location = new System.Drawing.Point(32, 16);
            this.altaNixFieldsLabel.Name = "altaNixFieldsLabel";
            this.altaNixFieldsLabel.TabIndex = 25;
            this.altaNixFieldsLabel.Text = "AltaNix fields";
            // 
            // typeSelection
            // 
            this.typeSelection.Location = new System.Drawing.Point(368, 41);
            this.typeSelection.Name = "typeSelection";
            this.typeSelection.Size = new System.Drawing.Size(121, 21);
            this.typeSelection.TabIndex = 22;
            this.typeSelection.SelectedIndexChanged += new System.EventHandler(this.typeSelection_SelectedIndexChanged);
            // 
            // textGroupBox
            // 
            this.textGroupBox.Controls.Add(this.textDisplayNameTextbox);
            this.textGroupBox.Controls.Add(this.textDisplayNameLabel);
            this.textGroupBox.Controls.Add(this.maxFieldSizeNumeric);
            this.textGroupBox.Controls.Add(this.maxFieldSizeLabel);
            this.textGroupBox.Controls.Add(this.replaceAmpCheckBox);
            this.textGroupBox.Controls.Add(this.textMapButton);
            this.textGroupBox.Controls.Add(this.textRequiredCheckBox);
            this.textGroupBox.Location = new System.Drawing.Point(328, 104);
            this.textGroupBox.Name = "textGroupBox";
            this.textGroupBox.Size = new System.Drawing.Size(200, 224);
            this.textGroupBox.TabIndex = 24;
            this.textGroupBox.TabStop = false;
            this.textGroupBox.Text = "Text";
            // 
            // textDisplayNameTextbox
            // 
            this.textDisplayNameTextbox.Location = new System.Drawing.Point(88, 24);
            this.textDisplayNameTextbox.Name = "textDisplayNameTextbox";
            this.textDisplayNameTextbox.TabIndex = 9;
            this.textDisplayNameTextbox.Text = "";
            // 
            // textDisplayNameLabel
            // 
            this.textDisplayNameLabel.Location = new System.Drawing.Point(8, 24);
            this.textDisplayNameLabel.Name = "textDisplayNameLabel";
            this.textDisplayNameLabel.Size = new System.Drawing.Size(80, 23);
            this.textDisplayNameLabel.TabIndex = 8;
            this.textDisplayNameLabel.Text = "Display name";
            // 
            // maxFieldSizeNumeric
            // 
            this.maxFieldSizeNumeric.Location = new System.Drawing.Point(88, 128);
            this.maxFieldSizeNumeric.Maximum = new System.Decimal(new int[] {
            400,
            0,
            0,
            0});
            this.maxFieldSizeNumeric.Name = "maxFieldSizeNumeric";
            this.maxFieldSizeNumeric.Size = new System.Drawing.Size(48, 20);
            this.maxFieldSizeNumeric.TabIndex = 7;
            // 
            // maxFieldSizeLabel
            // 
            this.maxFieldSizeLabel.Location = new System.Drawing.Point(8, 128);
            this.maxFieldSizeLabel.Name = "maxFieldSizeLabel";
            this.maxFieldSizeLabel.Size = new System.Drawing.Size(80, 23);
            this.maxFieldSizeLabel.TabIndex = 6;
            this.maxFieldSizeLabel.Text = "Max field size";
            // 
            // replaceAmpCheckBox
            // 
            this.replaceAmpCheckBox.Location = new System.Drawing.Point(8, 88);
            this.replaceAmpCheckBox.Name = "replaceAmpCheckBox";
            this.replaceAmpCheckBox.Size = new System.Drawing.Size(128, 24);
            this.replaceAmpCheckBox.TabIndex = 5;
            this.replaceAmpCheckBox.Text = "Replace && with and";
            // 
            // textMapButton
            // 
            this.textMapButton.BackColor = System.Drawing.SystemColors.Control;
            this.textMapButton.Location = new System.Drawing.Point(56, 184);
            this.textMapButton.Name = "textMapButton";
            this.textMapButton.TabIndex = 1;
            this.textMapButton.Text = "Map";
            this.textMapButton.Click += new System.EventHandler(this.textMapButton_Click);
            // 
            // textRequiredCheckBox
            // 
            this.textRequiredCheckBox.Location = new System.Drawing.Point(8, 56);
            this.textRequiredCheckBox.Name = "textRequiredCheckBox";
            this.textRequiredCheckBox.TabIndex = 4;
            this.textRequiredCheckBox.Text = "Required";
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cancelButton.BackColor = System.Drawing.SystemColors.Control;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(336, 536);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.TabIndex = 30;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // mappedFieldsList
            // 
            this.mappedFieldsList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left))));
            this.mappedFieldsList.Location = new System.Drawing.Point(24, 368);
            this.mappedFieldsList.Name = "mappedFieldsList";
            this.mappedFieldsList.Size = new System.Drawing.Size(464, 147);
            this.mappedFieldsList.TabIndex = 23;
            // 
            // saveButton
            // 
            this.saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.saveButton.BackColor = System.Drawing.SystemColors.Control;
            this.saveButton.Location = new System.Drawing.Point(120, 536);
            this.saveButton.Name = "saveButton";
            this.saveButton.TabIndex = 29;
            this.saveButton.Text = "Save";
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // fileFieldsList
            // 
            this.fileFieldsList.Location = new System.Drawing.Point(160, 48);
            this.fileFieldsList.Name = "fileFieldsList";
            this.fileFieldsList.Size = new System.Drawing.Size(136, 277);
            this.fileFieldsList.TabIndex = 21;
            // 
            // altaNixFieldsList
            // 
            this.altaNixFieldsList.Location = new System.Drawing.Point(24, 48);
            this.altaNixFieldsList.Name = "altaNixFieldsList";
            this.altaNixFieldsList.Size = new System.Drawing.Size(120, 277);
            this.altaNixFieldsList.TabIndex = 20;
            this.altaNixFieldsList.SelectedIndexChanged += new System.EventHandler(this.altaNixFieldsList_SelectedIndexChanged);
            // 
            // MapEdit
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(1400, 582);
            this.Controls.Add(this.mappingEditGroupBox);
            this.Controls.Add(this.mapInfoGroupBox);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MapEdit";
            this.Text = "MapEdit";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.MapEdit_Load);
            this.mapInfoGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lineNumberUpDown)).EndInit();
            this.mappingEditGroupBox.ResumeLayout(false);
            this.genderGroupBox.ResumeLayout(false);
            this.yesNoGroupBox.ResumeLayout(false);
            this.dateGroupBox.ResumeLayout(false);
            this.keyGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.padFieldSize)).EndInit();
            this.textGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.maxFieldSizeNumeric)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Gives both group boxes the same bounds so that they overlay each other, and shows only
        /// the map-info panel. For example, a form 1400 wide and 582 high gives a 1384 by 534 panel
        /// at (8, 8).
        /// </summary>
        private void MapEdit_Load(object sender, EventArgs e)
        {
            mapInfoGroupBox.Top = 8;
            mapInfoGroupBox.Left = 8;
            mapInfoGroupBox.Width = Width - 16;
            mapInfoGroupBox.Height = Height - 48;
            // The edit panel copies the info panel's rectangle, so switching panels in
            // okButton_Click and CleanUpAndShowPreMap only needs to toggle Visible.
            mappingEditGroupBox.Top = mapInfoGroupBox.Top;
            mappingEditGroupBox.Left = mapInfoGroupBox.Left;
            mappingEditGroupBox.Width = mapInfoGroupBox.Width;
            mappingEditGroupBox.Height = mapInfoGroupBox.Height;
            mapInfoGroupBox.Visible = true;
            mappingEditGroupBox.Visible = false;
            // These three strings must match the case labels in okButton_Click exactly. The
            // designer sets the combo's Text to "Comma", so the default passes the check even
            // before the user picks anything.
            separatorSelection.Items.Add("Comma");
            separatorSelection.Items.Add("Tab");
            separatorSelection.Items.Add("Pipe");

            // Fills the target field list and the type combo and stacks the typed group boxes, so
            // the edit panel is ready before the first Ok.
            ClearMapEdit();
        }

        /// <summary>
        /// Checks the first panel, builds the mapping and moves to the edit panel. A failed check
        /// colours the matching label red and returns, so the user stays on the first panel.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            // Labels are reset to black first, so only the checks that fail on this click stay
            // red.
            fileNameLabel.ForeColor = Color.Black;
            mapNameLabel.ForeColor = Color.Black;
            separatorLabel.ForeColor = Color.Black;

            // A new Mapping on every click discards any earlier assignments, and fileFieldsList is
            // refilled below to match it.
            mapping = new Configuration.Mapping();
            fileName = "";
            // The header line is stored for every file type. The designer limits the up-down to 1
            // through 10 with a default of 1.
            mapping.headerLineOn = Convert.ToInt32(lineNumberUpDown.Value);

            if (exampleFileText.Text != "")
                fileName = exampleFileText.Text;
            else
            {
                fileNameLabel.ForeColor = Color.Red;
                return;
            }

            if (mapNameText.Text != null && mapNameText.Text != "")
                mapping.mappingName = mapNameText.Text;
            else
            {
                mapNameLabel.ForeColor = Color.Red;
                return;
            }

            // Load the column names from example files
            if (csvOption.Checked)
            {
                mapping.mappingExt = ".csv";
                mapping.openAs = importType.csv;
                // The switch uses the combo's Text, not its selected index. Typed text that is not
                // exactly one of the three names turns the label red and stops.
                switch (separatorSelection.Text)
                {
                    case "Comma":
                        mapping.mappingColumnSeparator = Convert.ToChar(",");
                        break;
                    case "Tab":
                        // Character code 9 is the tab character.
                        mapping.mappingColumnSeparator = Convert.ToChar(9);
                        break;
                    case "Pipe":
                        mapping.mappingColumnSeparator = Convert.ToChar("|");
                        break;
                    default:
                        separatorLabel.ForeColor = Color.Red;
                        return;
                }
            }

            // An empty tag name here only turns its label red and leaves that tag unset; the
            // method carries on and still switches panels.
            if (xmlOption.Checked)
            {
                mapping.mappingExt = ".xml";
                mapping.openAs = importType.xml;
                if (xmlOuterTagNameText.Text == "")
                    xmlOuterTagNameLabel.ForeColor = Color.Red;
                else
                    mapping.xmlDocTag = xmlOuterTagNameText.Text;

                if (xmlRecordTagNameText.Text == "")
                    xmlRecordTagNameLabel.ForeColor = Color.Red;
                else
                    mapping.xmlRecTag = xmlRecordTagNameText.Text;
            }

            // The designer hides and disables the Excel and Other radio buttons, so these branches
            // run only if code elsewhere enables them.
            if (excelOption.Checked)
            {
                mapping.openAs = importType.xls;
                mapping.mappingExt = ".xls";
            }

            if (otherOption.Checked)
            {
                mapping.openAs = importType.other;
                mapping.mappingExt = ".*";
            }

            mapInfoGroupBox.Visible = false;
            mappingEditGroupBox.Visible = true;
            // Copying Bounds again keeps the two panels lined up even if the info panel was
            // resized after Load.
            mappingEditGroupBox.Bounds = mapInfoGroupBox.Bounds;

            // Starting from an empty list means xls and other, which have no importer case below,
            // leave the file field list empty and the loop simply adds nothing.
            ArrayList columnNames = new ArrayList();
            switch (mapping.openAs)
            {
                case importType.csv:
                    // The importer reads the example file with the mapping built above, so the
                    // separator, extension and header line must all be set before this call.
                    columnNames = new ImportODBCCSV(mapping, fileName, true).GetColumnHeadings();
                    break;
                case importType.xml:
                    columnNames = new ImportXMLFile(mapping, fileName, true).GetColumnHeadings();
                    break;
                case importType.other:
                    break;
            }
            // Clearing first stops columns from an earlier example file from staying in the list.
            fileFieldsList.Items.Clear();

            // Each heading is cast to string, so the importers must return strings or this loop
            // throws InvalidCastException.
            foreach (string str in columnNames)
                fileFieldsList.Items.Add(str);
        }

        // Browse for an exmaple file
        private void exampleFileButton_Click(object sender, EventArgs e)
        {
            // With CheckFileExists set, the dialog only returns paths that exist. Cancelling
            // leaves the path box unchanged.
            openFileDialog.CheckFileExists = true;
            openFileDialog.Filter = "All files (*.*)|*.*";

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                exampleFileText.Text = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// Changing the radio selection raises CheckedChanged on both the button being cleared and
        /// the one being set. That is harmless because SetVisibilityOfControls rebuilds the whole
        /// state from the Checked flags each time.
        /// </summary>
        private void csvOption_CheckedChanged(object sender, EventArgs e)
        {
            SetVisibilityOfControls();
        }

        private void xmlOption_CheckedChanged(object sender, EventArgs e)
        {
            SetVisibilityOfControls();
        }

        private void excelOption_CheckedChanged(object sender, EventArgs e)
        {
            SetVisibilityOfControls();
        }

        private void otherOption_CheckedChanged(object sender, EventArgs e)
        {
            SetVisibilityOfControls();
        }

        /// <summary>
        /// Hides every type-specific control and then shows only the ones for the checked type. For
        /// example, choosing XML shows both tag name rows, hides the separator and disables the
        /// header line number, while CSV does the reverse.
        /// </summary>
        private void SetVisibilityOfControls()
        {
            separatorSelection.Visible = false;
            separatorLabel.Visible = false;
            xmlRecordTagNameText.Visible = false;
            xmlRecordTagNameLabel.Visible = false;
            xmlOuterTagNameText.Visible = false;
            xmlOuterTagNameLabel.Visible = false;
            lineNumberUpDown.Enabled = false;

            if (xmlOption.Checked)
            {
                xmlRecordTagNameText.Visible = true;
                xmlRecordTagNameLabel.Visible = true;
                xmlOuterTagNameText.Visible = true;
                xmlOuterTagNameLabel.Visible = true;
            }
            if (csvOption.Checked)
            {
                lineNumberUpDown.Enabled = true;
                separatorSelection.Visible = true;
                separatorLabel.Visible = true;
            }
        }

        /// <summary>
        /// The text, key, date, yes/no and gender handlers all follow one pattern: they need a
        /// selected file column, copy their group box's inputs into a new MappedField and pass it
        /// to AddMappedFieldToList. That method also needs a selected target field; without one,
        /// the field built here is dropped.
        /// </summary>
        private void textMapButton_Click(object sender, EventArgs e)
        {
            if (fileFieldsList.SelectedItem == null)
                return;

            MappedField newMapping = new MappedField();

            newMapping.displayName = textDisplayNameTextbox.Text;
            // The column name is the text of the selected file field item, which unmapButton_Click
            // later returns to fileFieldsList.
            newMapping.name = fileFieldsList.GetItemText(fileFieldsList.SelectedItem);
            newMapping.required = textRequiredCheckBox.Checked;
            newMapping.replaceAMP = replaceAmpCheckBox.Checked;
            // A value of 0 is the default set for most text fields in
            // altaNixFieldsList_SelectedIndexChanged.
            newMapping.maxFieldSize = Convert.ToInt32(maxFieldSizeNumeric.Value);

            AddMappedFieldToList(newMapping);
        }

        /// <summary>
        /// Copies the padding settings as entered. The designer limits padWithText to one character
        /// (default "0") and padFieldSize to at least 1 (default 6).
        /// </summary>
        private void keyMapButton_Click(object sender, EventArgs e)
        {
            if (fileFieldsList.SelectedItem == null)
                return;

            MappedField newMapping = new MappedField();

            newMapping.displayName = keyDisplayNameTextbox.Text;
            newMapping.name = fileFieldsList.GetItemText(fileFieldsList.SelectedItem);
            newMapping.required = keyRequiredCheckBox.Checked;
            newMapping.padWith = padWithText.Text;
            newMapping.fieldSize = Convert.ToInt32(padFieldSize.Value);

            AddMappedFieldToList(newMapping);

        }

        /// <summary>
        /// The date format string is stored without checking. dateFormatExampleLabel shows the
        /// expected style, such as dd/MM/yyyy.
        /// </summary>
        private void dateMapButton_Click(object sender, EventArgs e)
        {
            if (fileFieldsList.SelectedItem == null)
                return;

            MappedField newMapping = new MappedField();

            newMapping.displayName = dateDisplayNameTextbox.Text;
            newMapping.name = fileFieldsList.GetItemText(fileFieldsList.SelectedItem);
            newMapping.required = dateRequiredCheckBox.Checked;
            newMapping.dateFormat = dateFormatText.Text;

            AddMappedFieldToList(newMapping);

        }

        /// <summary>
        /// noText becomes falseFlag and yesText becomes trueFlag; both are copied as typed, and
        /// empty values are allowed.
        /// </summary>
        private void yesNoMapButton_Click(object sender, EventArgs e)
        {
            if (fileFieldsList.SelectedItem == null)
                return;

            MappedField newMapping = new MappedField();

            newMapping.displayName = yesnoDisplayNameTextbox.Text;
            newMapping.name = fileFieldsList.GetItemText(fileFieldsList.SelectedItem);
            newMapping.required = yesNoRequiredCheckBox.Checked;
            newMapping.falseFlag = noText.Text;
            newMapping.trueFlag = yesText.Text;

            AddMappedFieldToList(newMapping);
        }

        /// <summary>
        /// femaleText becomes femaleFlag and maleText becomes maleFlag, copied as typed.
        /// </summary>
        private void genderMapButton_Click(object sender, EventArgs e)
        {
            if (fileFieldsList.SelectedItem == null)
                return;

            MappedField newMapping = new MappedField();

            newMapping.displayName = genderDisplayNameTextbox.Text;
            newMapping.name = fileFieldsList.GetItemText(fileFieldsList.SelectedItem);
            newMapping.required = genderRequiredCheckbox.Checked;
            newMapping.femaleFlag = femaleText.Text;
            newMapping.maleFlag = maleText.Text;

            AddMappedFieldToList(newMapping);

        }

        /// <summary>
        /// Stores the MappedField on the mapping property named by the selected target field, then
        /// moves the pair out of both source lists. Each target and each column can therefore be
        /// used only once until it is unmapped.
        /// </summary>
        private void AddMappedFieldToList(MappedField newMapping)
        {
            if (altaNixFieldsList.SelectedItem == null)
                return;

            // The case labels must match the strings added in ClearMapEdit. A target name with no
            // case here would still be listed and removed below but would not be stored on the
            // mapping.
            switch (altaNixFieldsList.GetItemText(altaNixFieldsList.SelectedItem))
            {
                case "AdmissionNumber": mapping.ppAdmissionNumber = newMapping; break;
                case "Apartment": mapping.ppApartment = newMapping; break;
                case "ChosenName": mapping.ppChosenName = newMapping; break;
                case "County": mapping.ppCounty = newMapping; break;
                case "DateOfBirth": mapping.ppDateOfBirth = newMapping; break;
                case "Diet": mapping.ppDiet = newMapping; break;
                case "District": mapping.ppDistrict = newMapping; break;
                case "Ethnicity": mapping.ppEthnicity = newMapping; break;
                case "free_meal": mapping.ppfree_meal = newMapping; break;
                case "free_meal_start": mapping.ppfree_meal_start = newMapping; break;
                case "free_meal_end": mapping.ppfree_meal_end = newMapping; break;
                case "Gender": mapping.ppGender = newMapping; break;
                case "group_code": mapping.ppgroup_code = newMapping; break;
                case "group_code1": mapping.ppgroup_code1 = newMapping; break;
                case "HouseName": mapping.ppHouseName = newMapping; break;
                case "HouseNumber": mapping.ppHouseNumber = newMapping; break;
                case "Meal": mapping.ppMeal = newMapping; break;
                case "Postcode": mapping.ppPostcode = newMapping; break;
                case "Recoup": mapping.ppRecoup = newMapping; break;
                case "RegGroup": mapping.ppRegGroup = newMapping; break;
                case "Religion": mapping.ppReligion = newMapping; break;
                case "Salutation": mapping.ppSalutation = newMapping; break;
                case "Street": mapping.ppStreet = newMapping; break;
                case "Surname": mapping.ppSurname = newMapping; break;
                case "Town": mapping.ppTown = newMapping; break;
                case "UPN": mapping.ppUPN = newMapping; break;
                case "ContactEmail": mapping.ppContactEmail = newMapping; break;
                case "ContactMobile": mapping.ppContactMobile = newMapping; break;
                case "FSMTransitionalProtection": mapping.ppFSMTransitionalProtection = newMapping; break;
            }

            // The entry is written as "Target = column", for example "Surname = LastName".
            // unmapButton_Click depends on this layout to recover the target name, so the format
            // must stay in step with its Substring call.
            mappedFieldsList.Items.Add(altaNixFieldsList.GetItemText(altaNixFieldsList.SelectedItem) + " = " + newMapping.name);
            // The target's text has already been read above; removing the item now changes the
            // selection and raises altaNixFieldsList_SelectedIndexChanged.
            altaNixFieldsList.Items.Remove(altaNixFieldsList.SelectedItem);
            // The file column is removed last, and its SelectedItem is still the one used to build
            // newMapping.
            fileFieldsList.Items.Remove(fileFieldsList.SelectedItem);
        }

        /// <summary>
        /// Shows only the group box named by the combo text. All five boxes sit at the same
        /// position (see ClearMapEdit), so showing more than one would make them overlap. Text that
        /// matches no case leaves all five hidden.
        /// </summary>
        private void typeSelection_SelectedIndexChanged(object sender, EventArgs e)
        {
            textGroupBox.Visible = false;
            keyGroupBox.Visible = false;
            dateGroupBox.Visible = false;
            yesNoGroupBox.Visible = false;
            genderGroupBox.Visible = false;
            switch (typeSelection.Text)
            {
                case "Text": textGroupBox.Visible = true; break;
                case "Key": keyGroupBox.Visible = true; break;
                case "Date": dateGroupBox.Visible = true; break;
                case "Yes/No": yesNoGroupBox.Visible = true; break;
                case "Gender": genderGroupBox.Visible = true; break;
            }

        }

        private void altaNixFieldsList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem can be null here after an item is removed. That gives an empty string
            // (mono's GetItemText does not take null), which falls to the default branch.
            string field = altaNixFieldsList.SelectedItem == null ? "" : altaNixFieldsList.GetItemText(altaNixFieldsList.SelectedItem);
            // Fills the display name in all five group boxes before the type is chosen, so
            // whichever box becomes visible already has it.
            SetDisplayNames(field);
            switch (field)
            {
                case "DateOfBirth":
                    // FindString returns the first item that starts with the given text. Setting
                    // SelectedIndex raises typeSelection_SelectedIndexChanged when the index
                    // changes, which shows the matching group box.
                    typeSelection.SelectedIndex = typeSelection.FindString("Date");
                    break;
                case "free_meal":
                    typeSelection.SelectedIndex = typeSelection.FindString("Yes/No");
                    break;
                case "free_meal_start":
                    typeSelection.SelectedIndex = typeSelection.FindString("Date");
                    break;
                case "free_meal_end":
                    typeSelection.SelectedIndex = typeSelection.FindString("Date");
                    break;
                case "AdmissionNumber":
                    typeSelection.SelectedIndex = typeSelection.FindString("Key");
                    break;
                case "Gender":
                    typeSelection.SelectedIndex = typeSelection.FindString("Gender");
                    break;
                case "group_code":
                case "group_code1":
                case "RegGroup":
                case "Ethnicity":
                case "Diet":
                    // These fields get the text box with a maximum size of 400, the top of
                    // maxFieldSizeNumeric's designer range. For example, selecting RegGroup shows
                    // Text, 400 and "Registration group".
                    typeSelection.SelectedIndex = typeSelection.FindString("Text");
                    maxFieldSizeNumeric.Value = 400;
                    break;
                case "FSMTransitionalProtection":
                    typeSelection.SelectedIndex = typeSelection.FindString("Yes/No");
                    break;
                default:
                    // Every other field, including the empty string after a removal, defaults to
                    // Text with a maximum size of 0. Date, key, yes/no and gender picks leave
                    // maxFieldSizeNumeric as it was.
                    typeSelection.SelectedIndex = typeSelection.FindString("Text");
                    maxFieldSizeNumeric.Value = 0;
                    break;
            }
        }

        /// <summary>
        /// Reverses AddMappedFieldToList for the selected entry. It puts the target name and the
        /// stored column name back into their lists, removes the entry and resets the mapping
        /// property to an empty MappedField.
        /// </summary>
        private void unmapButton_Click(object sender, EventArgs e)
        {
            if (mappedFieldsList.SelectedItem == null)
                return;

            // Cuts the text just before the space that precedes "=". For "Surname = LastName",
            // IndexOf gives 8, so Substring(0, 7) yields "Surname". Target names contain no "=",
            // so the first "=" is always the separator.
            string message = mappedFieldsList.GetItemText(mappedFieldsList.SelectedItem).Substring(0, mappedFieldsList.GetItemText(mappedFieldsList.SelectedItem).IndexOf("=") - 1);
            switch (message)
            {
                case "AdmissionNumber":
                    altaNixFieldsList.Items.Add("AdmissionNumber");
                    // The column name must be read from the mapping before the property is reset
                    // on the last line of each case. Restored items are added at the end of their
                    // lists, not back in their earlier places.
                    fileFieldsList.Items.Add(mapping.ppAdmissionNumber.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppAdmissionNumber = new MappedField(); break;

                case "Apartment":
                    altaNixFieldsList.Items.Add("Apartment");
                    fileFieldsList.Items.Add(mapping.ppApartment.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppApartment = new MappedField(); break;

                case "ChosenName":
                    altaNixFieldsList.Items.Add("ChosenName");
                    fileFieldsList.Items.Add(mapping.ppChosenName.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppChosenName = new MappedField(); break;

                case "County":
                    altaNixFieldsList.Items.Add("County");
                    fileFieldsList.Items.Add(mapping.ppCounty.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppCounty = new MappedField(); break;

                case "DateOfBirth":
                    altaNixFieldsList.Items.Add("DateOfBirth");
                    fileFieldsList.Items.Add(mapping.ppDateOfBirth.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppDateOfBirth = new MappedField(); break;

                case "Diet":
                    altaNixFieldsList.Items.Add("Diet");
                    fileFieldsList.Items.Add(mapping.ppDiet.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppDiet = new MappedField(); break;

                case "District":
                    altaNixFieldsList.Items.Add("District");
                    fileFieldsList.Items.Add(mapping.ppDistrict.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppDistrict = new MappedField(); break;

                case "Ethnicity":
                    altaNixFieldsList.Items.Add("Ethnicity");
                    fileFieldsList.Items.Add(mapping.ppEthnicity.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppEthnicity = new MappedField(); break;

                case "free_meal":
                    altaNixFieldsList.Items.Add("free_meal");
                    fileFieldsList.Items.Add(mapping.ppfree_meal.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppfree_meal = new MappedField(); break;

                case "free_meal_start":
                    altaNixFieldsList.Items.Add("free_meal_start");
                    fileFieldsList.Items.Add(mapping.ppfree_meal_start.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppfree_meal_start = new MappedField(); break;

                case "free_meal_end":
                    altaNixFieldsList.Items.Add("free_meal_end");
                    fileFieldsList.Items.Add(mapping.ppfree_meal_end.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppfree_meal_end = new MappedField(); break;

                case "Gender":
                    altaNixFieldsList.Items.Add("Gender");
                    fileFieldsList.Items.Add(mapping.ppGender.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppGender = new MappedField(); break;

                case "group_code":
                    altaNixFieldsList.Items.Add("group_code");
                    fileFieldsList.Items.Add(mapping.ppgroup_code.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppgroup_code = new MappedField(); break;

                case "group_code1":
                    altaNixFieldsList.Items.Add("group_code1");
                    fileFieldsList.Items.Add(mapping.ppgroup_code1.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppgroup_code1 = new MappedField(); break;

                case "HouseName":
                    altaNixFieldsList.Items.Add("HouseName");
                    fileFieldsList.Items.Add(mapping.ppHouseName.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppHouseName = new MappedField(); break;

                case "HouseNumber":
                    altaNixFieldsList.Items.Add("HouseNumber");
                    fileFieldsList.Items.Add(mapping.ppHouseNumber.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppHouseNumber = new MappedField(); break;

                case "Meal":
                    altaNixFieldsList.Items.Add("Meal");
                    fileFieldsList.Items.Add(mapping.ppMeal.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppMeal = new MappedField(); break;

                case "Postcode":
                    altaNixFieldsList.Items.Add("Postcode");
                    fileFieldsList.Items.Add(mapping.ppPostcode.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppPostcode = new MappedField(); break;

                case "Recoup":
                    altaNixFieldsList.Items.Add("Recoup");
                    fileFieldsList.Items.Add(mapping.ppRecoup.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppRecoup = new MappedField(); break;

                case "RegGroup":
                    altaNixFieldsList.Items.Add("RegGroup");
                    fileFieldsList.Items.Add(mapping.ppRegGroup.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppRegGroup = new MappedField(); break;

                case "Religion":
                    altaNixFieldsList.Items.Add("Religion");
                    fileFieldsList.Items.Add(mapping.ppReligion.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppReligion = new MappedField(); break;

                case "Salutation":
                    altaNixFieldsList.Items.Add("Salutation");
                    fileFieldsList.Items.Add(mapping.ppSalutation.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppSalutation = new MappedField(); break;

                case "Street":
                    altaNixFieldsList.Items.Add("Street");
                    fileFieldsList.Items.Add(mapping.ppStreet.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppStreet = new MappedField(); break;

                case "Surname":
                    altaNixFieldsList.Items.Add("Surname");
                    fileFieldsList.Items.Add(mapping.ppSurname.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppSurname = new MappedField(); break;

                case "Town":
                    altaNixFieldsList.Items.Add("Town");
                    fileFieldsList.Items.Add(mapping.ppTown.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppTown = new MappedField(); break;

                case "UPN":
                    altaNixFieldsList.Items.Add("UPN");
                    fileFieldsList.Items.Add(mapping.ppUPN.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppUPN = new MappedField(); break;

                case "ContactEmail":
                    altaNixFieldsList.Items.Add("ContactEmail");
                    fileFieldsList.Items.Add(mapping.ppContactEmail.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppContactEmail = new MappedField(); break;

                case "ContactMobile":
                    altaNixFieldsList.Items.Add("ContactMobile");
                    fileFieldsList.Items.Add(mapping.ppContactMobile.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppContactMobile = new MappedField(); break;

                case "FSMTransitionalProtection":
                    altaNixFieldsList.Items.Add("FSMTransitionalProtection");
                    fileFieldsList.Items.Add(mapping.ppFSMTransitionalProtection.name);
                    mappedFieldsList.Items.Remove(mappedFieldsList.SelectedItem);
                    mapping.ppFSMTransitionalProtection = new MappedField();
                    break;
            }
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            // The mapping with this name is deleted before the save is tried. If SaveNewMapping
            // then throws, the old mapping is already gone, so the user is told and the screen
            // stays open on the mapping edit panel to save again.
            Mappings.DeleteMapping(mapping.mappingName);
            // A successful save resets the form and returns to the first panel; on failure the
            // catch below leaves the edit panel and its entries in place.
            try
            {
                Mappings.SaveNewMapping(mapping);
                CleanUpAndShowPreMap();
            }
            catch (Exception ex)
            {
                // The exception is logged and also shown to the user, with this form as the
                // message box owner.
                LogFile.AddLog(ex);
                MessageBox.Show(this, "The mapping could not be saved: " + ex.Message, "Save", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Discards the current mapping edits without saving. The mapping field is replaced on the
        /// next Ok.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            CleanUpAndShowPreMap();
        }

        /// <summary>
        /// Restores the first panel's text inputs to their designer defaults, including the two XML
        /// tag names. It leaves the file type, separator and header line as they were.
        /// </summary>
        private void CleanUpAndShowPreMap()
        {
            exampleFileText.Text = "";
            mapNameText.Text = "";
            xmlOuterTagNameText.Text = "SuperStarReport";
            xmlRecordTagNameText.Text = "Record";
            // Refills the target field list, so fields that were mapped come back for the next
            // mapping.
            ClearMapEdit();

            mapInfoGroupBox.Visible = true;
            mappingEditGroupBox.Visible = false;

            // fileFieldsList is not cleared here; okButton_Click clears and refills it for the
            // next file.
            mappedFieldsList.Items.Clear();

        }

        /// <summary>
        /// Rebuilds the 29 target field names and the five field types. It also puts all five typed
        /// group boxes at the position and size of the text box so they can take turns in one spot.
        /// </summary>
        private void ClearMapEdit()
        {
            // Both lists are cleared first so that repeated calls do not duplicate items.
            altaNixFieldsList.Items.Clear();
            typeSelection.Items.Clear();
            altaNixFieldsList.Items.Add("AdmissionNumber");
            altaNixFieldsList.Items.Add("Apartment");
            altaNixFieldsList.Items.Add("ChosenName");
            altaNixFieldsList.Items.Add("County");
            altaNixFieldsList.Items.Add("DateOfBirth");
            altaNixFieldsList.Items.Add("Diet");
            altaNixFieldsList.Items.Add("District");
            altaNixFieldsList.Items.Add("Ethnicity");
            altaNixFieldsList.Items.Add("free_meal");
            altaNixFieldsList.Items.Add("free_meal_start");
            altaNixFieldsList.Items.Add("free_meal_end");
            altaNixFieldsList.Items.Add("Gender");
            altaNixFieldsList.Items.Add("group_code");
            altaNixFieldsList.Items.Add("group_code1");
            altaNixFieldsList.Items.Add("HouseName");
            altaNixFieldsList.Items.Add("HouseNumber");
            altaNixFieldsList.Items.Add("Meal");
            altaNixFieldsList.Items.Add("Postcode");
            altaNixFieldsList.Items.Add("Recoup");
            altaNixFieldsList.Items.Add("RegGroup");
            altaNixFieldsList.Items.Add("Religion");
            altaNixFieldsList.Items.Add("Salutation");
            altaNixFieldsList.Items.Add("Street");
            altaNixFieldsList.Items.Add("Surname");
            altaNixFieldsList.Items.Add("Town");
            altaNixFieldsList.Items.Add("UPN");
            altaNixFieldsList.Items.Add("ContactEmail");
            altaNixFieldsList.Items.Add("ContactMobile");
            altaNixFieldsList.Items.Add("FSMTransitionalProtection");

            typeSelection.Items.Add("Text");
            typeSelection.Items.Add("Key");
            typeSelection.Items.Add("Date");
            typeSelection.Items.Add("Yes/No");
            typeSelection.Items.Add("Gender");
            // Choosing index 0 (Text) raises typeSelection_SelectedIndexChanged. The explicit
            // Visible settings below give the same result even if the index was already 0 and no
            // event fired.
            typeSelection.SelectedIndex = 0;

            // The designer places these boxes side by side; this moves them onto the text box so
            // typeSelection_SelectedIndexChanged only has to toggle Visible.
            keyGroupBox.Left = textGroupBox.Left;
            keyGroupBox.Top = textGroupBox.Top;
            dateGroupBox.Left = textGroupBox.Left;
            dateGroupBox.Top = textGroupBox.Top;
            yesNoGroupBox.Left = textGroupBox.Left;
            yesNoGroupBox.Top = textGroupBox.Top;
            genderGroupBox.Left = textGroupBox.Left;
            genderGroupBox.Top = textGroupBox.Top;

            keyGroupBox.Width = textGroupBox.Width;
            keyGroupBox.Height = textGroupBox.Height;
            dateGroupBox.Width = textGroupBox.Width;
            dateGroupBox.Height = textGroupBox.Height;
            yesNoGroupBox.Width = textGroupBox.Width;
            yesNoGroupBox.Height = textGroupBox.Height;
            genderGroupBox.Width = textGroupBox.Width;
            genderGroupBox.Height = textGroupBox.Height;

            textGroupBox.Visible = true;
            keyGroupBox.Visible = false;
            dateGroupBox.Visible = false;
            yesNoGroupBox.Visible = false;
            genderGroupBox.Visible = false;


        }

        /// <summary>
        /// Maps a target field name to a friendly label, falling back to the name itself; for
        /// example "ChosenName" gives "First name". An empty name gives an empty label.
        /// </summary>
        private void SetDisplayNames(string fieldName)
        {

            string displayName = "";
            switch (fieldName)
            {
                case "AdmissionNumber": displayName = "Admission number"; break;
                case "Apartment": displayName = "Apartment"; break;
                case "ChosenName": displayName = "First name"; break;
                case "County": displayName = "County"; break;
                case "DateOfBirth": displayName = "Date of birth"; break;
                case "Diet": displayName = "Diet groups"; break;
                case "District": displayName = "District"; break;
                case "Ethnicity": displayName = "Ethnicity"; break;
                case "free_meal": displayName = "Free meal flag"; break;
                case "free_meal_start": displayName = "Free meal period start"; break;
                case "free_meal_end": displayName = "Free meal period end"; break;
                case "Gender": displayName = "Gender"; break;
                case "group_code": displayName = "Year group"; break;
                case "group_code1": displayName = "Other group"; break;
                case "HouseName": displayName = "House name"; break;
                case "HouseNumber": displayName = "House number"; break;
                case "Meal": displayName = "Meal arrangement"; break;
                case "Postcode": displayName = "Post code"; break;
                case "Recoup": displayName = "Recoupment authority"; break;
                case "RegGroup": displayName = "Registration group"; break;
                case "Religion": displayName = "Religion"; break;
                case "Salutation": displayName = "Salutation"; break;
                case "Street": displayName = "Street address"; break;
                case "Surname": displayName = "Last name"; break;
                case "Town": displayName = "Town"; break;
                case "UPN": displayName = "UPN"; break;
                case "email_address": displayName = "Parent email addresses"; break;
                case "ContactEmail": displayName = "Parent/carer email address"; break;
                case "ContactMobile": displayName = "Parent/carer mobile number"; break;
                case "FSMTransitionalProtection": displayName = "FSM Transitional Protection"; break;
                default: displayName = fieldName; break;
            }

            // The same label is written to all five display name boxes, so switching the type
            // afterwards keeps it.
            textDisplayNameTextbox.Text = displayName;
            keyDisplayNameTextbox.Text = displayName;
            dateDisplayNameTextbox.Text = displayName;
            genderDisplayNameTextbox.Text = displayName;
            yesnoDisplayNameTextbox.Text = displayName;
        }
    }
}
