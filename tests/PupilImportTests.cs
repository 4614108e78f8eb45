using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using MISSyncCore.Configuration;
using MISSyncCore;
using MISSyncCore.Pupil;
using Xunit;

namespace MISSync.Tests
{
    public class PupilImportTests : IClassFixture<StandInServer>
    {
        private const string Csv =
            "Adno,Forename,Surname,Year,Reg,FSM,Sex,DOB\r\n" +
            "12,Ann,Smith,Year 3,3A,Y,Girl,2016-04-01\r\n" +
            "345,Bob,\"O'Neil, Jr\",Year 4,4B,N,Boy,2015-09-30\r\n" +
            "678,Cat,,Year 4,4B,N,Girl,2015-01-15\r\n";

        private readonly StandInServer server;
        private readonly string folder;

        public PupilImportTests(StandInServer server)
        {
            this.server = server;
            folder = TestData.NewDataFolder();
            Constants.wsurl = server.Url;
        }

        /// <summary>
        /// The mapping as the program uses it: saved into config.xml and read back.
        /// </summary>
        private static Mapping StoredMapping()
        {
            Mappings.SaveNewMapping(SchoolMapping());
            return Mappings.GetMappingByName("School CSV");
        }

        private static Mapping SchoolMapping()
        {
            Mapping m = new Mapping();
            m.mappingName = "School CSV";
            m.mappingExt = ".csv";
            m.openAs = importType.csv;
            m.mappingColumnSeparator = ',';
            m.headerLineOn = 1;
            m.ppAdmissionNumber.name = "Adno";
            m.ppAdmissionNumber.required = true;
            m.ppAdmissionNumber.padWith = "0";
            m.ppAdmissionNumber.fieldSize = 6;
            m.ppChosenName.name = "Forename";
            m.ppSurname.name = "Surname";
            m.ppSurname.required = true;
            m.ppgroup_code.name = "Year";
            m.ppRegGroup.name = "Reg";
            m.ppfree_meal.name = "FSM";
            m.ppfree_meal.trueFlag = "Y";
            m.ppfree_meal.falseFlag = "N";
            m.ppGender.name = "Sex";
            m.ppGender.maleFlag = "Boy";
            m.ppGender.femaleFlag = "Girl";
            m.ppDateOfBirth.name = "DOB";
            m.ppDateOfBirth.dateFormat = "yyyy-mm-dd";
            return m;
        }

        [Fact]
        public void CreateAMappingFromSampleCsvSavesIntoConfig()
        {
            string sample = TestData.WriteFile(folder, "sample.csv", Csv);
            using (MapEdit edit = new MapEdit())
            {
                edit.Show();
                Ui.Get<TextBox>(edit, "exampleFileText").Text = sample;
                Ui.Get<TextBox>(edit, "mapNameText").Text = "From sample";
                Ui.Get<ComboBox>(edit, "separatorSelection").Text = "Comma";
                Ui.Click(edit, "okButton_Click");
                ListBox fileFields = Ui.Get<ListBox>(edit, "fileFieldsList");
                Assert.Equal(new object[] { "Adno", "Forename", "Surname", "Year", "Reg", "FSM", "Sex", "DOB" }, new System.Collections.ArrayList(fileFields.Items).ToArray());

                ListBox altaNixFields = Ui.Get<ListBox>(edit, "altaNixFieldsList");
                altaNixFields.SelectedItem = "AdmissionNumber";
                fileFields.SelectedItem = "Adno";
                Ui.Get<CheckBox>(edit, "keyRequiredCheckBox").Checked = true;
                Ui.Click(edit, "keyMapButton_Click");
                altaNixFields.SelectedItem = "Gender";
                fileFields.SelectedItem = "Sex";
                Ui.Get<TextBox>(edit, "maleText").Text = "Boy";
                Ui.Get<TextBox>(edit, "femaleText").Text = "Girl";
                Ui.Click(edit, "genderMapButton_Click");
                Ui.Click(edit, "saveButton_Click");
            }

            Mapping saved = Mappings.GetMappingByName("From sample");
            Assert.Equal(importType.csv, saved.openAs);
            Assert.Equal(',', saved.mappingColumnSeparator);
            Assert.Equal("Adno", saved.ppAdmissionNumber.name);
            Assert.True(saved.ppAdmissionNumber.required);
            Assert.Equal(6, saved.ppAdmissionNumber.fieldSize);
            Assert.Equal("Sex", saved.ppGender.name);
            Assert.Equal("Boy", saved.ppGender.maleFlag);
            Assert.Null(saved.ppSurname.name);
        }

        [Fact]
        public void ManualUpdateImportsValidatedRowsAndUploads()
        {
            server.LogIn();
            Security.MisSelection = MisSystems.Other;
            Mappings.SaveNewMapping(SchoolMapping());
            string data = TestData.WriteFile(folder, "pupils.csv", Csv);

            using (MisImport form = new MisImport())
            {
                form.IsPupilImport = true;
                form.Show();
                Ui.Get<TextBox>(form, "inputFileText").Text = data;
                Ui.Get<ComboBox>(form, "mappingSelection").Text = "School CSV";
                Ui.Call(form, "Import");

                SortableBindingList<Import.ppRecord> rows = (SortableBindingList<Import.ppRecord>)Ui.Get<DataGridView>(form, "resultsDataGrid").DataSource;
                Assert.Equal(3, rows.Count);
                Import.ppRecord ann = rows[0];
                Assert.Equal("000012", ann.ppAdmissionNumber);
                Assert.Equal("T", ann.ppfree_meal);
                Assert.Equal("F", ann.ppGender);
                Assert.Equal("2016-04-01", ann.ppDateOfBirth);
                // Free meals with no start date, and a missing required surname, flag the row.
                Assert.True(ann.errorFlag);
                Assert.False(rows[1].errorFlag);
                Assert.Equal("M", rows[1].ppGender);
                Assert.Equal("F", rows[1].ppfree_meal);
                Assert.Equal("O'Neil Jr", rows[1].ppSurname);
                Assert.True(rows[2].errorFlag);

                Ui.Call(form, "Upload");
                Assert.Contains("Succe", Ui.Get<RichTextBox>(form, "cmessagesRichTextBox").Text);
            }
            Assert.Equal(new[] { "All", "3A", "4B", "Year 3", "Year 4" }, MISSyncCore.Attendance.Utils.GetClassFilterList());
        }

        [Fact]
        public void PreAdmissionsGoAsPreregRecords()
        {
            server.LogIn();
            ImportODBCCSV import = new ImportODBCCSV(StoredMapping(), TestData.WriteFile(folder, "pre.csv", Csv), false);
            import.ImportData();
            ExportToWeb export = new ExportToWeb(false, import.ImportedRows, false, import.DataSource);
            Assert.True(export.ExportTo(), export.ExportMessage);
            Assert.True(export.ExportSuccess, export.ExportMessage);

            MISSyncCore.Attendance.ImportAltaNix pre = new MISSyncCore.Attendance.ImportAltaNix(MISSyncCore.Attendance.DinerTypes.Preadmission, DateTime.Today, "All");
            pre.ImportData();
            Assert.Equal(2, pre.ImportedRecords.Count);
        }

        [Fact]
        public void SaveWritesTheUploadDocument()
        {
            ImportODBCCSV import = new ImportODBCCSV(StoredMapping(), TestData.WriteFile(folder, "pupils.csv", Csv), true);
            import.ImportData();
            string output = Path.Combine(folder, "out.xml");
            new ExportToFile(output, import.ImportedRows, true).ExportTo();
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(output);
            Assert.Equal(3, doc.SelectNodes("/SuperStarReport-Enhanced/Record").Count);
            Assert.Equal("000345", doc.SelectSingleNode("/SuperStarReport-Enhanced/Record[Surname=\"O'Neil Jr\"]/AdmissionNumber").InnerText);
        }
    }
}
