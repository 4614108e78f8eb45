/*
 * Drives pupil imports the way the program does. It builds a mapping in the MapEdit form from a
 * sample CSV, imports and uploads through MisImport on the form's thread and on a worker thread,
 * sends pre-admissions, and saves the upload XML. Every test uses the three-row Csv. All but the
 * mapping-editor test save TestData.SchoolMapping into config.xml and use it by the name School
 * CSV. Tests that upload first log in to the StandInServer fixture, and the constructor gives each
 * test a fresh data folder and the fixture's URL.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MISSyncCore.Configuration;
using MISSyncCore;
using MISSyncCore.Pupil;
using Xunit;

namespace MISSync.Tests
{
    public class PupilImportTests : IClassFixture<StandInServer>
    {
        /// <summary>
        /// Ann has FSM Y. Bob's surname is quoted and holds a comma and an apostrophe. Cat has no
        /// surname. Admission numbers of two and three digits show the zero padding, for example 12
        /// becoming 000012.
        /// </summary>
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
            Mappings.SaveNewMapping(TestData.SchoolMapping());
            return Mappings.GetMappingByName("School CSV");
        }

        [Fact]
        public void CreateAMappingFromSampleCsvSavesIntoConfig()
        {
            string sample = TestData.WriteFile(folder, "sample.csv", Csv);
            // Opened as the program does: in the main window at its first size, over the maximised
            // Home screen.
            using (Form main = new Form { IsMdiContainer = true, Size = new System.Drawing.Size(1008, 500) })
            using (MapEdit edit = new MapEdit { MdiParent = main })
            {
                main.Show();
                new Form { MdiParent = main, WindowState = FormWindowState.Maximized }.Show();
                edit.Show();
                Ui.Get<TextBox>(edit, "exampleFileText").Text = sample;
                Ui.Get<TextBox>(edit, "mapNameText").Text = "From sample";
                // The separator is chosen by its display text, Comma, and is saved as ','.
                Ui.Get<ComboBox>(edit, "separatorSelection").Text = "Comma";
                // OK reads the sample's header line into fileFieldsList, in file order.
                Ui.Click(edit, "okButton_Click");
                // The field panel keeps Save and Cancel in view.
                Assert.Equal(Ui.Get<GroupBox>(edit, "mapInfoGroupBox").Bounds, Ui.Get<GroupBox>(edit, "mappingEditGroupBox").Bounds);
                ListBox fileFields = Ui.Get<ListBox>(edit, "fileFieldsList");
                Assert.Equal(new object[] { "Adno", "Forename", "Surname", "Year", "Reg", "FSM", "Sex", "DOB" }, new System.Collections.ArrayList(fileFields.Items).ToArray());

                ListBox altaNixFields = Ui.Get<ListBox>(edit, "altaNixFieldsList");
                // To map a key field: select the target field and the file column, tick required,
                // then map. The saved field gets the column name, the required flag and a field
                // size of 6.
                altaNixFields.SelectedItem = "AdmissionNumber";
                fileFields.SelectedItem = "Adno";
                Ui.Get<CheckBox>(edit, "keyRequiredCheckBox").Checked = true;
                Ui.Click(edit, "keyMapButton_Click");
                altaNixFields.SelectedItem = "Gender";
                fileFields.SelectedItem = "Sex";
                // Boy and Girl become the mapping's male and female flags for the Sex column.
                Ui.Get<TextBox>(edit, "maleText").Text = "Boy";
                Ui.Get<TextBox>(edit, "femaleText").Text = "Girl";
                Ui.Click(edit, "genderMapButton_Click");
                Ui.Click(edit, "saveButton_Click");
            }

            // The mapping is read back from config.xml by the name typed into the form.
            Mapping saved = Mappings.GetMappingByName("From sample");
            Assert.Equal(importType.csv, saved.openAs);
            Assert.Equal(',', saved.mappingColumnSeparator);
            Assert.Equal("Adno", saved.ppAdmissionNumber.name);
            Assert.True(saved.ppAdmissionNumber.required);
            Assert.Equal(6, saved.ppAdmissionNumber.fieldSize);
            Assert.Equal("Sex", saved.ppGender.name);
            Assert.Equal("Boy", saved.ppGender.maleFlag);
            // Surname was never mapped, so its column name stays null.
            Assert.Null(saved.ppSurname.name);
        }

        [Fact]
        public void ManualUpdateImportsValidatedRowsAndUploads()
        {
            server.LogIn();
            Security.MisSelection = MisSystems.Other;
            Mappings.SaveNewMapping(TestData.SchoolMapping());
            // The address saved here is what the server's notifications file for the org ends with
            // after the upload.
            Security.SaveWSCredentials("office@school.example", false, true);
            // The blank file has the header and one row of empty fields.
            string blank = TestData.WriteFile(folder, "blank.csv", "Adno,Forename,Surname,Year,Reg,FSM,Sex,DOB\r\n,,,,,,,\r\n");
            string data = TestData.WriteFile(folder, "pupils.csv", Csv);

            using (MisImport form = new MisImport())
            {
                form.IsPupilImport = true;
                form.Show();
                Ui.Get<ComboBox>(form, "mappingSelection").Text = "School CSV";
                // An import that yields nothing leaves nothing to save or upload.
                Ui.Get<TextBox>(form, "inputFileText").Text = blank;
                Ui.Call(form, "Import");
                Assert.False(Ui.Get<Button>(form, "uploadButton").Enabled);
                Ui.Get<TextBox>(form, "inputFileText").Text = data;
                Ui.Call(form, "Import");

                SortableBindingList<Import.ppRecord> rows = (SortableBindingList<Import.ppRecord>)Ui.Get<DataGridView>(form, "resultsDataGrid").DataSource;
                Assert.Equal(3, rows.Count);
                Import.ppRecord ann = rows[0];
                // 12 is padded to 000012. FSM Y becomes T and Girl becomes F through the mapping's
                // flags.
                Assert.Equal("000012", ann.ppAdmissionNumber);
                Assert.Equal("T", ann.ppfree_meal);
                Assert.Equal("F", ann.ppGender);
                Assert.Equal("2016-04-01", ann.ppDateOfBirth);
                // Free meals with no start date, and a missing required surname, flag the row.
                Assert.True(ann.errorFlag);
                Assert.False(rows[1].errorFlag);
                Assert.Equal("M", rows[1].ppGender);
                Assert.Equal("F", rows[1].ppfree_meal);
                // The quoted surname loses its comma and is read as O'Neil Jr.
                Assert.Equal("O'Neil Jr", rows[1].ppSurname);
                // Cat's row has no surname, so it is flagged.
                Assert.True(rows[2].errorFlag);

                Ui.Call(form, "Upload");
                Assert.Contains("Succe", Ui.Get<RichTextBox>(form, "cmessagesRichTextBox").Text);
            }
            Assert.Equal("office@school.example", File.ReadAllLines(Path.Combine(server.DataFolder, "orgs", StandInServer.OrgId, "notifications.txt")).Last());
            // The class filter list then gives All, followed by the two Reg values and the two
            // Year values from the CSV.
            Assert.Equal(new[] { "All", "3A", "4B", "Year 3", "Year 4" }, MISSyncCore.Attendance.Utils.GetClassFilterList());
        }

        [Fact]
        public void ImportAndUploadOnTheWorkerThreadReachTheFormOnItsOwnThread()
        {
            server.LogIn();
            Security.MisSelection = MisSystems.Other;
            Mappings.SaveNewMapping(TestData.SchoolMapping());
            string workbook = Path.Combine(folder, "pupils.xls");
            // The staff workbook is copied under a pupil file name so the import meets a workbook
            // whose sheet must be chosen.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "staff.xls"), workbook);
            // The program's SafeModeImport setting, here above this system's version, puts imports
            // and uploads on a worker thread.
            System.Collections.Specialized.NameValueCollection settings = System.Configuration.ConfigurationManager.AppSettings;
            // ConfigurationManager.AppSettings is read-only, so the private _readOnly flag of its
            // base collection is cleared by reflection before SafeModeImport is set.
            typeof(System.Collections.Specialized.NameObjectCollectionBase).GetField("_readOnly", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(settings, false);
            settings.Set("SafeModeImport", "99.0");
            // With cross-thread checks on, touching a control from the worker thread throws, so
            // the import and upload must reach the form on its own thread.
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                using (MisImport form = new MisImport())
                {
                    form.IsPupilImport = true;
                    form.Show();
                    // Reads the form's private importing field afresh on each call. It is passed
                    // along with each import click.
                    Func<bool> importing = () => Ui.Get<bool>(form, "importing");
                    Ui.Get<ComboBox>(form, "mappingSelection").Text = "School CSV";
                    Ui.Get<TextBox>(form, "inputFileText").Text = workbook;
                    Assert.Equal(new[] { "Select Worksheet" }, Ui.ClickAnswering(form, "importButton_Click", DialogResult.Cancel, importing).ToArray());
                    // Cancelling the worksheet choice makes the import write an invalid sheet name
                    // message to the messages box.
                    Assert.Contains("Invalid work sheet name", Ui.Get<RichTextBox>(form, "cmessagesRichTextBox").Text);

                    Ui.Get<TextBox>(form, "inputFileText").Text = TestData.WriteFile(folder, "pupils.csv", Csv);
                    Ui.ClickAnswering(form, "importButton_Click", DialogResult.Cancel, importing);
                    Assert.Equal(3, ((SortableBindingList<Import.ppRecord>)Ui.Get<DataGridView>(form, "resultsDataGrid").DataSource).Count);
                    Ui.ClickAnswering(form, "uploadButton_Click", DialogResult.Cancel, () => Ui.Get<bool>(form, "uploading"));
                    Assert.Contains("Succe", Ui.Get<RichTextBox>(form, "cmessagesRichTextBox").Text);
                }
            }
            finally
            {
                // Both settings are process-wide, so they are undone even when an assertion fails.
                Control.CheckForIllegalCrossThreadCalls = false;
                settings.Remove("SafeModeImport");
            }
        }

        [Fact]
        public void PreAdmissionsGoAsPreregRecords()
        {
            server.LogIn();
            ImportODBCCSV import = new ImportODBCCSV(StoredMapping(), TestData.WriteFile(folder, "pre.csv", Csv), false);
            import.ImportData();
            ExportToWeb export = new ExportToWeb(false, import.ImportedRows, false, import.DataSource);
            // ExportTo's return value and ExportSuccess are both checked, and ExportMessage
            // explains either failure.
            Assert.True(export.ExportTo(), export.ExportMessage);
            Assert.True(export.ExportSuccess, export.ExportMessage);

            // Pre-admission diners are read back for today and for all classes.
            MISSyncCore.Attendance.ImportAltaNix pre = new MISSyncCore.Attendance.ImportAltaNix(MISSyncCore.Attendance.DinerTypes.Preadmission, DateTime.Today, "All");
            pre.ImportData();
            // Of the three CSV rows, two come back as pre-admissions.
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
            // All three rows are written, the flagged ones included, each as a Record under
            // SuperStarReport-Enhanced.
            Assert.Equal(3, doc.SelectNodes("/SuperStarReport-Enhanced/Record").Count);
            // The XPath finds Bob by his cleaned surname, and his admission number 345 is padded
            // to 000345.
            Assert.Equal("000345", doc.SelectSingleNode("/SuperStarReport-Enhanced/Record[Surname=\"O'Neil Jr\"]/AdmissionNumber").InnerText);
        }
    }
}
