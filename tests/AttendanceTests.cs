using System;
using System.Collections;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using MISSyncCore;
using MISSyncCore.Attendance;
using MISSyncCore.Configuration;
using PupilRecord = MISSyncCore.Pupil.Import.ppRecord;
using Xunit;
using ConfigAttendance = MISSyncCore.Configuration.Attendance;
using DinerTypes = MISSyncCore.Attendance.DinerTypes;

namespace MISSync.Tests
{
    public class AttendanceTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;
        // A past week, so no day is skipped as a future date.
        private readonly DateTime monday;

        public AttendanceTests(StandInServer server)
        {
            this.server = server;
            TestData.NewDataFolder();
            // Reset on every construction because xUnit builds a new instance per test, and some
            // tests point wsurl at a bare listener or an unreachable port.
            Constants.wsurl = server.Url;
            server.LogIn();
            DateTime day = DateTime.Today.AddDays(-14);
            // DayOfWeek counts Sunday as 0, so (n + 6) % 7 gives the days since Monday: a Sunday
            // gives (0 + 6) % 7 = 6 days back, a Wednesday (3 + 6) % 7 = 2.
            monday = day.AddDays(-(((int)day.DayOfWeek + 6) % 7));
        }

        private void UploadPupils(int count)
        {
            SortableBindingList<PupilRecord> rows = new SortableBindingList<PupilRecord>();
            for (int i = 1; i <= count; i++)
            {
                PupilRecord r = new PupilRecord();
                // Admission numbers run 001, 002 and on; i % 2 + 3 is 4 for odd i and 3 for even
                // i, so pupils alternate between Year 4 / 4A and Year 3 / 3A.
                r.ppAdmissionNumber = i.ToString("000");
                r.ppChosenName = "Pupil";
                r.ppSurname = "Number" + i;
                r.ppgroup_code = "Year " + (i % 2 + 3);
                r.ppRegGroup = (i % 2 + 3) + "A";
                rows.Add(r);
            }
            // Asserted here so that a failed pupil upload stops the test at this point rather than
            // as a wrong diner count later.
            Assert.True(new MISSyncCore.Pupil.ExportToWeb(false, rows, true, DataSource.MisSyncImportCSV).ExportTo());
        }

        private ArrayList Week(DinerTypes type, string filter)
        {
            ImportAltaNix import = new ImportAltaNix(type, monday, filter);
            import.ImportData();
            // No import message may appear; merging with an empty MIS list leaves just what the
            // server sent.
            Assert.Empty(import.ImportMessages);
            ArrayList errors = new ArrayList();
            return Merge.MergeLists(import.ImportedRecords, new ArrayList(), ref errors);
        }

        private static void SetMeal(ArrayList week, int diner, int day, int mealType)
        {
            // Each element is written back after the change, which keeps the edit in the list even
            // if these types are structs and the casts gave copies. Meal type 0 means no meal, so
            // Attended is false only then.
            DinerAttendance d = (DinerAttendance)week[diner];
            AttendanceRecord r = (AttendanceRecord)d.MealEvents[day];
            r.MealType = mealType;
            r.Attended = mealType != 0;
            d.MealEvents[day] = r;
            week[diner] = d;
        }

        private static int UploadAll(MISSyncCore.Attendance.ExportToWeb uploader)
        {
            int calls = 0;
            // Repeats ExportTo until the uploader's own counters show every record sent, and
            // returns the number of calls that took.
            while (uploader.NumberUploaded < uploader.NumberOfRecordsToUpload)
            {
                uploader.ExportTo();
                calls++;
            }
            return calls;
        }

        [Fact]
        public void PupilWeekLoadsEditsUploadInBatchesAndComeBack()
        {
            UploadPupils(12);
            ArrayList loaded = Week(DinerTypes.Pupil, "All");
            Assert.Equal(12, loaded.Count);
            Assert.Equal(monday.ToString("yyyy-MM-dd"), ((AttendanceRecord)((DinerAttendance)loaded[0]).MealEvents[0]).AttendanceDate);

            // Edits go to a deep copy so that loaded stays as the server sent it, for the uploader
            // to compare against.
            ArrayList edited = Utils.DeepCopyDinerAttendance(loaded);
            for (int i = 0; i < 12; i++)
                SetMeal(edited, i, 0, 1);
            SetMeal(edited, 1, 1, 2);
            MISSyncCore.Attendance.ExportToWeb uploader = new MISSyncCore.Attendance.ExportToWeb(loaded, edited);
            // Twelve Monday meals plus one Tuesday meal for the second diner give 13 records,
            // which take two calls; the single expected feedback message counts 3 events.
            Assert.Equal(13, uploader.NumberOfRecordsToUpload);
            Assert.Equal(2, UploadAll(uploader));
            Assert.Equal(new[] { "3 meal events stored." }, uploader.FeedbackMessages);

            // Importing again shows what the server stored rather than what the local lists hold.
            ArrayList again = Week(DinerTypes.Pupil, "All");
            foreach (DinerAttendance d in again)
            {
                AttendanceRecord mon = (AttendanceRecord)d.MealEvents[0];
                Assert.Equal(1, mon.MealType);
                Assert.True(mon.Attended);
                Assert.Equal(10, mon.AttendenceConfidenceLevel);
            }
            DinerAttendance second = (DinerAttendance)again[1];
            Assert.Equal(2, ((AttendanceRecord)second.MealEvents[1]).MealType);
            Assert.Equal(0, ((AttendanceRecord)second.MealEvents[2]).MealType);
        }

        [Fact]
        public void OnlyChangedDaysAreUploaded()
        {
            UploadPupils(1);
            ArrayList loaded = Week(DinerTypes.Pupil, "All");
            SetMeal(loaded, 0, 0, 1);
            SetMeal(loaded, 0, 1, 1);
            MISSyncCore.Attendance.ExportToWeb first = new MISSyncCore.Attendance.ExportToWeb(null, loaded);
            Assert.Equal(5, first.NumberOfRecordsToUpload);   // a diner the server had not sent: every day

            ArrayList edited = Utils.DeepCopyDinerAttendance(loaded);
            SetMeal(edited, 0, 0, 2);   // another meal: the old one is taken back, the new one sent
            SetMeal(edited, 0, 1, 0);   // no meal: the old one is taken back
            SetMeal(edited, 0, 2, 0);   // unchanged
            // Traced from the comments above: day 0 sends a take-back and a new meal (2), day 1 a
            // take-back (1) and day 2 nothing, which gives 3.
            Assert.Equal(3, new MISSyncCore.Attendance.ExportToWeb(loaded, edited).NumberOfRecordsToUpload);
        }

        [Fact]
        public void MergeKeepsTheMoreConfidentAttendance()
        {
            ArrayList altaNix = Diner("001", 1, true, 10);
            ArrayList mis = Diner("001", 2, false, 4);
            ArrayList messages = new ArrayList();
            // Confidence 10 beats 4, so the AltaNix side's attended meal 1 wins over the MIS
            // side's meal 2.
            ArrayList merged = Merge.MergeLists(altaNix, mis, ref messages);
            AttendanceRecord r = (AttendanceRecord)((DinerAttendance)merged[0]).MealEvents[0];
            Assert.True(r.Attended);
            Assert.Equal(1, r.MealType);

            // Below the common threshold (5) the meal type follows the MIS side.
            merged = Merge.MergeLists(Diner("001", 1, true, 4), Diner("001", 2, false, 3), ref messages);
            r = (AttendanceRecord)((DinerAttendance)merged[0]).MealEvents[0];
            Assert.True(r.Attended);
            Assert.Equal(2, r.MealType);

            // Different diner IDs are not joined, so both diners are kept.
            merged = Merge.MergeLists(Diner("001", 1, true, 4), Diner("002", 2, true, 4), ref messages);
            Assert.Equal(2, merged.Count);
        }

        private static ArrayList Diner(string id, int mealType, bool attended, int confidence)
        {
            DinerAttendance d = new DinerAttendance();
            d.DinerID = id;
            d.DinerName = id;
            d.MealEvents = new ArrayList();
            AttendanceRecord r = new AttendanceRecord();
            r.AttendanceDate = "2026-01-05";
            r.MealType = mealType;
            r.Attended = attended;
            r.AttendenceConfidenceLevel = confidence;
            d.MealEvents.Add(r);
            return new ArrayList { d };
        }

        [Fact]
        public void StaffWeekLoadsTheStaffList()
        {
            MISSyncCore.Staff.Import staff = new MISSyncCore.Staff.Import();
            staff.AddStaff("S1", "", "Jones", "Anne", "", "Staff", "Kitchen");
            staff.AddStaff("S2", "", "Smithers", "Adam", "", "Staff", "Kitchen");
            staff.AddStaff("S3", "", "Smith", "Zoe", "", "Staff", "Kitchen");
            MISSyncCore.Staff.ExportToWeb upload = new MISSyncCore.Staff.ExportToWeb(false, staff.StaffList);
            upload.ExportTo();
            Assert.True(upload.ExportSuccess);

            ArrayList week = Week(DinerTypes.Staff, "All");
            using (MISSync.UIBits.AttendanceControl control = new MISSync.UIBits.AttendanceControl())
                week = (ArrayList)Ui.Call(control, "SortByColumn", week, 0);
            Assert.Equal(new[] { "Anne Jones", "Zoe Smith", "Adam Smithers" }, week.Cast<DinerAttendance>().Select(d => d.DinerName));
        }

        [Fact]
        public void AServerThatKeepsAnsweringWithNoResultEndsTheUpload()
        {
            ArrayList week = Diner("001", 1, true, 10);
            MISSyncCore.Attendance.ExportToWeb uploader = new MISSyncCore.Attendance.ExportToWeb(null, week);
            using (HttpListener empty = new HttpListener())
            {
                // A bare listener on port 18090 stands in for the server and answers every request
                // with an UploadAttendanceResponse that holds no result.
                empty.Prefixes.Add("http://127.0.0.1:18090/MISWS/");
                empty.Start();
                // Requests are served on a background task while the test calls the uploader on
                // its own thread; GetContext blocks until a request comes.
                System.Threading.Tasks.Task.Run(() =>
                {
                    while (empty.IsListening)
                    {
                        HttpListenerContext c = empty.GetContext();
                        byte[] body = System.Text.Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                            "<UploadAttendanceResponse xmlns=\"http://www.schoolpayments.example/MISWS/AttendanceMethods\" /></soap:Body></soap:Envelope>");
                        c.Response.ContentType = "text/xml; charset=utf-8";
                        c.Response.OutputStream.Write(body, 0, body.Length);
                        c.Response.Close();
                    }
                });
                Constants.wsurl = "http://127.0.0.1:18090/MISWS/";
                int calls = 0;
                // The loop allows 20 calls, but ApplicationException must come first; calls ends
                // equal to the number of ExportTo calls made, so 7 means six calls returned and
                // the seventh threw.
                Assert.Throws<ApplicationException>(() => { while (calls++ < 20) uploader.ExportTo(); });
                Assert.Equal(7, calls);
            }
        }

        [Fact]
        public void MealTypeMappingIsSavedAndReadBack()
        {
            ArrayList types = ConfigAttendance.GetMealTypesFromAltaNix();
            Assert.Equal("", ((ListItem)types[0]).Text);
            Assert.Equal("School meal", ((ListItem)types[1]).Text);
            Assert.Equal("1", ((ListItem)types[1]).Value);
            Assert.Equal(9, types.Count);

            // Arguments come as ID and name pairs in order; the asserts read packed lunch from the
            // second pair, absent from the fourth and other school from a pair left as 0 and
            // empty.
            ConfigAttendance.SaveMealTypeMappings(1, "School meal", 2, "Packed lunch", 3, "Home", 4, "Absent", 0, "", 0, "");
            ConfigAttendance.SaveStaffMealTypeMappings(7, "Staff meal", 8, "Staff free meal");
            AttendanceMapping pupils = ConfigAttendance.GetAttendanceMapping();
            Assert.Equal(2, pupils.packedLunchID);
            Assert.Equal("Absent", pupils.absentName);
            Assert.Equal(0, pupils.otherSchoolID);
            StaffAttendanceMapping staff = ConfigAttendance.GetStaffMealTypeMapping();
            Assert.Equal(8, staff.staffFreeMealID);
            Assert.Equal("Staff meal", staff.staffMealName);
        }

        /// <summary>
        /// A click on the attendance grid's header (row -1) or on a cell, as the mouse gives it.
        /// </summary>
        private static void ClickGrid(MISSync.UIBits.AttendanceControl control, int row, int column)
        {
            DataGrid grid = Ui.Get<DataGrid>(control, "attendanceGrid");
            System.Drawing.Rectangle cell = grid.GetCellBounds(Math.Max(row, 0), column);
            // For the header the point lies 4 pixels above the first row's cell, on the column
            // headers; otherwise it is the cell's middle. A row 0 cell at Top 20 and Height 16
            // gives y 16 for the header and 28 for the cell.
            int y = row < 0 ? cell.Top - 4 : cell.Top + cell.Height / 2;
            Ui.Call(control, "attendanceGrid_MouseUp", grid, new MouseEventArgs(MouseButtons.Left, 1, cell.Left + cell.Width / 2, y, 0));
        }

        private static int Meal(MISSync.UIBits.AttendanceControl control, string dinerId, int day)
        {
            foreach (DinerAttendance d in Ui.Get<ArrayList>(control, "mergedData"))
                if (d.DinerID == dinerId)
                    return ((AttendanceRecord)d.MealEvents[day]).MealType;
            // -1 marks a diner ID that mergedData does not hold.
            return -1;
        }

        [Fact]
        public void ASortAfterAnUploadRedrawsAndAFailedUploadSaysSo()
        {
            MISSyncCore.Staff.Import staff = new MISSyncCore.Staff.Import();
            staff.AddStaff("S1", "", "Jones", "Anne", "", "Staff", "Kitchen");
            staff.AddStaff("S2", "", "Brown", "Bea", "", "Staff", "Office");
            new MISSyncCore.Staff.ExportToWeb(false, staff.StaffList).ExportTo();
            ConfigAttendance.SaveStaffMealTypeMappings(7, "Staff meal", 8, "Staff free meal");
            using (StaffAttendance form = new StaffAttendance())
            {
                form.Show();
                MISSync.UIBits.AttendanceControl control = Ui.Get<MISSync.UIBits.AttendanceControl>(form, "attendanceControl");
                Ui.Click(control, "getPpButton_Click");
                string first = ((DinerAttendance)Ui.Get<ArrayList>(control, "mergedData")[0]).DinerID;
                // The test expects a click on row 0, column 3 to set the first diner's Monday to
                // meal 7, the staff meal ID saved above.
                ClickGrid(control, 0, 3);
                Assert.Equal(7, Meal(control, first, 0));

                // One meal uploaded, then a sort redraws within the bar's range.
                Ui.Click(control, "uploadButton_Click");
                Assert.True(Ui.Get<Label>(control, "feedbackLabel").Visible);
                // Nothing is asserted on the new order; the header click only has to complete
                // without an exception.
                ClickGrid(control, -1, 1);

                Ui.Call(control, "ResetForm");
                Ui.Click(control, "getPpButton_Click");
                ClickGrid(control, 0, 3);
                Constants.wsurl = "http://127.0.0.1:1/MISWS/";
                Ui.Click(control, "uploadButton_Click");
                Assert.False(Ui.Get<Label>(control, "feedbackLabel").Visible);
                Assert.Equal("Upload was aborted due to an error.", Ui.Get<ListBox>(control, "importResultsListBox").Items.Cast<object>().Last());
            }
        }

        [Fact]
        public void UploadBeforeAnythingIsLoadedDoesNothingAndTheWeekStillLoads()
        {
            MISSyncCore.Staff.Import staff = new MISSyncCore.Staff.Import();
            staff.AddStaff("S1", "", "Jones", "Anne", "", "Staff", "Kitchen");
            new MISSyncCore.Staff.ExportToWeb(false, staff.StaffList).ExportTo();
            using (StaffAttendance form = new StaffAttendance())
            {
                form.Show();
                MISSync.UIBits.AttendanceControl control = Ui.Get<MISSync.UIBits.AttendanceControl>(form, "attendanceControl");
                Ui.Click(control, "uploadButton_Click");
                // With nothing loaded, the upload click leaves nothing to abandon, so the control
                // reports it may go ahead.
                Assert.True(control.AskToAbandonChanges());

                Ui.Click(control, "getPpButton_Click");
                // The single staff member uploaded above gives exactly one diner.
                Assert.Single(Ui.Get<ArrayList>(control, "mergedData"));
            }
        }
    }
}
