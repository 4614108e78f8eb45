/*
 * Runs the staff, visitor and other-diner lists through file import, save, load, upload and web
 * import, and drives their manager forms' Import, Delete and Upload handlers. Each test gets a
 * fresh data folder and points Constants.wsurl at the shared StandInServer fixture. Lists are
 * compared through Names, which reads UID, Forename, Surname, YearGroup and ClassGroup by
 * reflection, so one helper serves all three record types and record order does not matter. Form
 * steps go through Ui helpers that tick a radio button, invoke a click handler by name and answer
 * every box with one result, returning the titles shown. MarkSavedFile lets a test see whether a
 * failed import rewrote the saved list.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using MISSyncCore.Configuration;
using Xunit;
using StaffImport = MISSyncCore.Staff.Import;

namespace MISSync.Tests
{
    /// <summary>
    /// Staff, visitor and other diner lists: import, the saved list, upload and import back.
    /// </summary>
    public class ListTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;
        private readonly string folder;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own data folder.
        /// IClassFixture shares one server across the class.
        /// </summary>
        public ListTests(StandInServer server)
        {
            this.server = server;
            folder = TestData.NewDataFolder();
            // Constants.wsurl is static, so it is set again for each test to point web calls at
            // the fixture's address.
            Constants.wsurl = server.Url;
        }

        /// <summary>
        /// Copies a file shipped in the data folder beside the test binaries into this test's
        /// folder and returns the copy's path. File.Copy without overwrite throws if that name
        /// already exists in the folder.
        /// </summary>
        private string DataFile(string name)
        {
            string copy = Path.Combine(folder, name);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name), copy);
            return copy;
        }

        /// <summary>
        /// Reads a public property by name through reflection. GetProperty returns null for an
        /// unknown name, so a misspelt name ends in NullReferenceException.
        /// </summary>
        private static object P(object record, string name)
        {
            return record.GetType().GetProperty(name).GetValue(record, null);
        }

        /// <summary>
        /// Builds one "UID:Forename Surname (YearGroup/ClassGroup)" string per record, sorts them
        /// and joins them with ", ". For example, V2 for Hal Hill in Visitors/Contractors gives
        /// "V2:Hal Hill (Visitors/Contractors)". An empty list gives an empty string.
        /// </summary>
        private static string Names(ArrayList list)
        {
            ArrayList names = new ArrayList();
            foreach (object r in list)
            {
                names.Add(P(r, "UID") + ":" + P(r, "Forename") + " " + P(r, "Surname") + " (" + P(r, "YearGroup") + "/" + P(r, "ClassGroup") + ")");
            }
            names.Sort();
            // ToArray(typeof(string)) gives the string[] that string.Join needs.
            return string.Join(", ", (string[])names.ToArray(typeof(string)));
        }

        /// <summary>
        /// Clicks the form's Upload with "To AltaNix" chosen, answering No to every question, and
        /// gives the titles of the message boxes shown.
        /// </summary>
        private static ArrayList UploadFromTheForm(Form form, string webRadioButton)
        {
            form.Show();
            Ui.Get<RadioButton>(form, webRadioButton).Checked = true;
            // Answering No stops any upload that asks for confirmation first. The returned titles
            // show which boxes appeared.
            ArrayList shown = Ui.ClickAnswering(form, "exportButton_Click", DialogResult.No);
            // Callers pass a new form without a using block, so the form is disposed here.
            form.Dispose();
            return shown;
        }

        [Fact]
        public void StaffUploadedAndImportedFromTheWebComeBackTheSame()
        {
            // The test logs in to the fixture's server before the web upload and web import below.
            server.LogIn();
            // The worksheet is named with the trailing $ that OleDb uses for sheet names.
            MISSyncCore.Staff.ImportFromXLSTemplate fromFile = new MISSyncCore.Staff.ImportFromXLSTemplate(DataFile("staff.xls"), "Staff$");
            fromFile.ImportData();
            fromFile.Save();

            StaffImport saved = new StaffImport();
            saved.Load();
            // A new StaffImport loading the saved file must hold the same people as the import
            // that saved it.
            Assert.Equal(Names(fromFile.StaffList), Names(saved.StaffList));
            // DOB keeps its yyyy-MM-dd form through the save and load.
            Assert.Equal("1975-03-14", ((StaffImport.StaffRecord)saved.StaffList[0]).DOB);

            MISSyncCore.Staff.ExportToWeb upload = new MISSyncCore.Staff.ExportToWeb(false, saved.StaffList);
            upload.ExportTo();
            // ExportMessage is the failure text, so a failed upload reports the reason given.
            Assert.True(upload.ExportSuccess, upload.ExportMessage);

            MISSyncCore.Staff.ImportFromWeb fromWeb = new MISSyncCore.Staff.ImportFromWeb();
            fromWeb.ImportData();
            // The list fetched back from the web must match the saved one.
            Assert.Equal(Names(saved.StaffList), Names(fromWeb.StaffList));

            // Uploading an emptied list asks first.
            new StaffImport().Save();
            // Saving a new, empty StaffImport empties the saved list. The form then shows only the
            // Empty List question, and after the No answer no further box appears.
            Assert.Equal(new[] { "Empty List" }, UploadFromTheForm(new StaffManager(), "staffExportWebRadioButton").ToArray());
        }

        /// <summary>
        /// Marks the saved list's file, so a later save that rewrites it shows.
        /// </summary>
        private static void MarkSavedFile(string file)
        {
            // The marker is appended after the saved content. Any later rewrite by Save removes
            // it, so the test only has to check how the file ends.
            File.AppendAllText(file, "<!-- as saved -->");
        }

        /// <summary>
        /// Clicks Import with a file chosen, answering every window shown, and gives their titles.
        /// </summary>
        private static ArrayList ImportFileFromTheForm(Form form, string fileRadioButton, string file)
        {
            // Unlike UploadFromTheForm, this does not dispose the form, so the caller can keep
            // using it inside its own using block.
            form.Show();
            Ui.Get<RadioButton>(form, fileRadioButton).Checked = true;
            Ui.Get<TextBox>(form, "fileNameTextBox").Text = file;
            // OK answers every box, including the worksheet choice, and the titles are returned in
            // the order shown.
            return Ui.ClickAnswering(form, "importButton_Click", DialogResult.OK);
        }

        [Fact]
        public void AnImportThatReadsNothingKeepsTheSavedList()
        {
            // A workbook of two worksheets, named in capitals, where none is chosen.
            string noSheetChosen = Path.Combine(folder, "STAFF.XLS");
            File.Copy(DataFile("staff.xls"), noSheetChosen);
            // A one-person list is saved and marked before the form's import, so any rewrite by
            // that import would drop the marker.
            StaffImport staff = new StaffImport();
            staff.AddStaff("S1", "", "Jones", "Anne", "", "Staff", "Kitchen");
            staff.Save();
            MarkSavedFile(Constants.StaffFileLocation);
            using (StaffManager form = new StaffManager())
                Assert.Equal(new[] { "Select Worksheet", "Import" }, ImportFileFromTheForm(form, "staffImportFileRadioButton", noSheetChosen).ToArray());
            Assert.EndsWith("<!-- as saved -->", File.ReadAllText(Constants.StaffFileLocation));

            MISSyncCore.Others.Import others = new MISSyncCore.Others.Import();
            others.AddOther("O1", "King", "Kim", "Others", "Nursery");
            others.Save();
            MarkSavedFile(Constants.OthersFileLocation);
            using (OthersManager form = new OthersManager())
            {
                // The same workbook with no sheet chosen is tried first on this form. Its box
                // titles are not checked, only the saved file afterwards.
                ImportFileFromTheForm(form, "importFileRadioButton", noSheetChosen);
                // Only Excel files are read; another file says that nothing was imported.
                Ui.Get<TextBox>(form, "fileNameTextBox").Text = Path.Combine(folder, "others.xml");
                // For the XML file only one Import box appears.
                Assert.Equal(new[] { "Import" }, Ui.ClickAnswering(form, "importButton_Click", DialogResult.OK).ToArray());
            }
            Assert.EndsWith("<!-- as saved -->", File.ReadAllText(Constants.OthersFileLocation));

            MISSyncCore.Visitors.Import visitors = new MISSyncCore.Visitors.Import();
            visitors.AddVisitor("V1", "Green", "Gina", "Visitors", "Governors");
            visitors.AddVisitor("V2", "Hill", "Hal", "Visitors", "Contractors");
            visitors.Save();
            MarkSavedFile(Constants.VisitorsFileLocation);
            using (VisitorsManager form = new VisitorsManager())
            {
                // The box titles are not checked here; only that the saved visitors file keeps its
                // marker.
                ImportFileFromTheForm(form, "importFileRadioButton", Path.Combine(folder, "visitors.xml"));
                Assert.EndsWith("<!-- as saved -->", File.ReadAllText(Constants.VisitorsFileLocation));

                // Delete takes the row out and adds no blank one.
                Ui.Click(form, "deleteButton_Click");
                // myVisitors is the form's own list field. Of the two visitors only V2 is left,
                // and no record with blank fields has been added.
                Assert.Equal("V2:Hal Hill (Visitors/Contractors)", Names(Ui.Get<MISSyncCore.Visitors.Import>(form, "myVisitors").VisitorList));
            }
        }

        [Fact]
        public void SavedListSkipsEmptyRecordsAndLeavesNoBackup()
        {
            StaffImport staff = new StaffImport();
            staff.AddStaff("S9", "", "Zed", "", "1990-01-01", "Staff", "Office");
            // A record with every field empty is added beside S9, to check that Save leaves it
            // out.
            staff.AddStaff("", "", "", "", "", "", "");
            staff.Save();
            // A .temp file is put beside the list before the second save, to check that the save
            // removes it.
            File.WriteAllText(Constants.StaffFileLocation + ".temp", "stale");
            staff.AddStaff("S10", "", "Yan", "Young", "1991-02-02", "Staff", "Kitchen");
            staff.Save();

            Assert.False(File.Exists(Constants.StaffFileLocation + ".temp"));
            StaffImport back = new StaffImport();
            back.Load();
            // S9 and S10 come back and the empty record does not, giving a count of 2.
            Assert.Equal(2, back.StaffList.Count);
        }

        [Fact]
        public void OldExtractorFileImportsItsStaff()
        {
            // In this older document shape, staff sit in Pupil elements under PupilData/Staff,
            // with Year and Class fields.
            string xml = TestData.WriteFile(folder, "old.xml",
                "<AltaNix><Header><DocumentName>Staff</DocumentName><version>2.5</version><Algorithm>2</Algorithm></Header>" +
                "<PupilData><Staff><Title>Staff</Title><Pupil><UID>T1</UID><Surname>Ng</Surname><Forename>Ola</Forename><DOB>1970-05-05</DOB><Year>Staff</Year><Class>Hall</Class></Pupil></Staff></PupilData></AltaNix>");
            MISSyncCore.Staff.ImportOldExtractor import = new MISSyncCore.Staff.ImportOldExtractor(xml);
            import.ImportData();
            // Year and Class become YearGroup and ClassGroup, so the one record reads T1:Ola Ng
            // (Staff/Hall).
            Assert.Equal("T1:Ola Ng (Staff/Hall)", Names(import.StaffList));
        }

        [Fact]
        public void StaffExportToFileWritesTheUploadDocument()
        {
            StaffImport staff = new StaffImport();
            staff.AddStaff("S1", "", "Jones", "Anne", "1975-03-14", "Staff", "Kitchen");
            string output = Path.Combine(folder, "staff-out.xml");
            // The file export writes the same SuperStarReport-Enhanced root with Record elements
            // as the pupil file export. Staff goes in RecordTypesToProcess/RecordType, and the
            // class group goes in RegGroup.
            new MISSyncCore.Staff.ExportToFile(output, staff.StaffList).ExportTo();
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(output);
            Assert.Equal("Staff", doc.SelectSingleNode("/SuperStarReport-Enhanced/RecordTypesToProcess/RecordType").InnerText);
            Assert.Equal("S1", doc.SelectSingleNode("/SuperStarReport-Enhanced/Record/AdmissionNumber").InnerText);
            Assert.Equal("Kitchen", doc.SelectSingleNode("/SuperStarReport-Enhanced/Record/RegGroup").InnerText);
        }

        [Fact]
        public void VisitorsRoundTripThroughFileSaveUploadAndWeb()
        {
            server.LogIn();
            MISSyncCore.Visitors.ImportFromFile fromFile = new MISSyncCore.Visitors.ImportFromFile(DataFile("visitors.xls"), "Sheet1$");
            fromFile.ImportData();
            fromFile.Save();
            MISSyncCore.Visitors.Import saved = new MISSyncCore.Visitors.Import();
            saved.Load();
            // Names sorts its strings, so V1 comes before V2 whatever the worksheet order.
            Assert.Equal("V1:Gina Green (Visitors/Governors), V2:Hal Hill (Visitors/Contractors)", Names(saved.VisitorList));

            MISSyncCore.Visitors.ExportToWeb upload = new MISSyncCore.Visitors.ExportToWeb(false, saved.VisitorList);
            upload.ExportTo();
            Assert.True(upload.ExportSuccess, upload.ExportMessage);
            MISSyncCore.Visitors.ImportFromWeb fromWeb = new MISSyncCore.Visitors.ImportFromWeb();
            fromWeb.ImportData();
            Assert.Equal(Names(saved.VisitorList), Names(fromWeb.VisitorList));

            new MISSyncCore.Visitors.Import().Save();
            // The emptied visitor list gets the same single Empty List question from its form,
            // through that form's exportWebRadioButton.
            Assert.Equal(new[] { "Empty List" }, UploadFromTheForm(new VisitorsManager(), "exportWebRadioButton").ToArray());
        }

        [Fact]
        public void OthersRoundTripThroughFileSaveUploadAndWeb()
        {
            server.LogIn();
            MISSyncCore.Others.ImportFromFile fromFile = new MISSyncCore.Others.ImportFromFile(DataFile("others.xls"), "Sheet1$");
            fromFile.ImportData();
            fromFile.Save();
            MISSyncCore.Others.Import saved = new MISSyncCore.Others.Import();
            saved.Load();
            Assert.Equal("O1:Kim King (Others/Nursery), O2:Lou Lee (Others/Club)", Names(saved.OtherList));

            // Other diners follow the same path as visitors: the upload must succeed, and the web
            // copy must match the saved list.
            MISSyncCore.Others.ExportToWeb upload = new MISSyncCore.Others.ExportToWeb(false, saved.OtherList);
            upload.ExportTo();
            Assert.True(upload.ExportSuccess, upload.ExportMessage);
            MISSyncCore.Others.ImportFromWeb fromWeb = new MISSyncCore.Others.ImportFromWeb();
            fromWeb.ImportData();
            Assert.Equal(Names(saved.OtherList), Names(fromWeb.OtherList));

            new MISSyncCore.Others.Import().Save();
            // An emptied list of other diners also asks first and uploads nothing after No.
            Assert.Equal(new[] { "Empty List" }, UploadFromTheForm(new OthersManager(), "exportWebRadioButton").ToArray());
        }
    }
}
