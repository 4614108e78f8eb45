using MISSyncCore.AttWS;
using MISSyncCore.Configuration;

using System;
using System.Collections;
using System.Web.Services.Protocols;

namespace MISSyncCore.Attendance
{
    /// <summary>
    /// Defines a method as being inherited using the Import functionality class.  This will allow our importing capability
    /// to be expanded with corresponding playbooks.
    /// </summary>
    public abstract class Import
    {
        protected ArrayList importMessages;
        protected ArrayList importedRecords;
        protected DinerTypes myDinerType;
        protected DateTime wc;
        protected string filter;

        public abstract void ImportData();

        public ArrayList ImportedRecords
        {
            get { return importedRecords; }
        }

        public string[] ImportMessages
        {
            get
            {
                // This copies the messages into a new array each time the property is read, so
                // changes to the array do not affect the stored list.
                string[] msgToReturn = new string[importMessages.Count];

                int i = 0;
                foreach (string msg in importMessages)
                {
                    msgToReturn[i] = msg;
                    i++;
                }

                return msgToReturn;
            }
        }

        public Import(DinerTypes typeToImport, DateTime workingWeek, string groupMembershipFilter)
        {
            importMessages = new ArrayList();
            importedRecords = new ArrayList();
            this.myDinerType = typeToImport;
            this.wc = workingWeek;
            this.filter = groupMembershipFilter;
        }
    }

    /// <summary>
    /// Import file is used for importing data from a flat file, and not the current AltaNix system
    /// </summary>
    public class ImportFile : Import
    {
        /// <summary>
        /// A file import always uses the current date and the "All" filter. ImportData adds no
        /// records.
        /// </summary>
        public ImportFile(string fileName, DinerTypes typeToImport) : base(typeToImport, DateTime.Now, "All")
        {
        }

        public override void ImportData()
        {
        }
    }

    /// <summary>
    /// This class handles importing from the AltaNix cache a working week's worth of data
    /// </summary>
    public class ImportAltaNix : Import
    {
        /// <summary>
        /// The level of heuristics applied to the manual edit of a record
        /// </summary>
        private int manualEdit;

        /// <summary>
        /// The level of heuristics applied to agent predictions
        /// </summary>
        private int agentPrediction;

        private MealWeek[] wsRecords;

        /// <summary>
        /// Constructor for IPP that takes in a working week param, hooks into the webservice and obtains data
        /// in order to populate a merged dataset used for attendance recording
        /// </summary>
        /// <param name="typeToImport">The personal reference of how many diners we want to return (i.e. Pupil, Staff etc.)</param>
        /// <param name="weekStart">The weeking week's starting date (i.e. a Tuesday), so we don't need to keep passing around um!</param>
        /// <param name="groupMembershipFilter">The filter param that will split the chaff from the wheat...!</param>
        public ImportAltaNix(DinerTypes typeToImport, DateTime weekStart, string groupMembershipFilter) : base(typeToImport, weekStart, groupMembershipFilter)
        {
            ConnectToWS();
        }

        /// <summary>
        /// Connects to the webservice to return all relevant information needed to start peeking into AltaNix's cache
        /// </summary>
        private void ConnectToWS()
        {
            // The levels are read by position: index 0 is the agent-prediction level and index 1
            // is the manual-edit level. The array must hold at least two entries.
            int[] heuristics = Configuration.Attendance.GetHeuristicLevels();

            agentPrediction = heuristics[0];
            manualEdit = heuristics[1];

            try
            {
                webServiceCedentials wsCreds = Security.GetWebServiceCredentials();
                AttendanceMethods ws = WebService.ConnectToAttendanceWebService();
                // The week-start date and the group type filter the server's result. An unset
                // diner type throws inside DecodeMyGroupType and is handled by the catch below.
                wsRecords = ws.GetMealEvents(wsCreds.username, wsCreds.password, wsCreds.orgid, wc, DecodeMyGroupType(), filter);

                if (wsRecords == null)
                {
                    throw new ApplicationException("No attendance data was returned");
                }
            }
            catch (Exception ex)
            {
                // On any failure the import continues with no records. The error text goes into
                // ImportMessages instead of being thrown, so callers must check the messages.
                wsRecords = new MealWeek[0];
                LogFile.AddLog(ex);
                importMessages.Add(ex.Message);
            }
        }

        /// <summary>
        /// Imports the data returned from the webservice into the importedRecords datastore
        /// </summary>
        public override void ImportData()
        {
            importedRecords = new ArrayList();

            // Each diner becomes five meal events, Monday to Friday, dated wc plus 0 to 4 days.
            // For example, wc = 2024-03-04 gives dates from 2024-03-04 to 2024-03-08.
            foreach (MealWeek w in this.wsRecords)
            {
                DinerAttendance d = new DinerAttendance();
                d.MealEvents = new ArrayList();
                d.DinerID = w.dinerId;

                AttendanceRecord m = new AttendanceRecord();
                d.DinerName = w.dinerFirstName + " " + w.dinerLastName;
                // The sort key is surname then forename, separated so "Smith Zoe" comes before
                // "Smithers Adam".
                d.SortBy = w.dinerLastName + " " + w.dinerFirstName;
                d.DinerYearGroup = w.yearGroup;
                d.DinerRegistrationGroup = w.regGroup;
                m.MealType = w.mondayMealId;
                m.Attended = w.mondayAttendance;
                // The "yyyy-MM-dd" format must match the format used when merged records are
                // compared in ExportToWeb.Diff.
                m.AttendanceDate = wc.ToString("yyyy-MM-dd");
                // A day flagged as manually edited takes the manual-edit level; every other day
                // takes the agent-prediction level.
                m.AttendenceConfidenceLevel = w.mondayManualEdit ? manualEdit : agentPrediction;
                m.ConfidenceLevelOfOurSelectedResult = 100.0f;
                d.MealEvents.Add(m);
                m.MealType = w.tuesdayMealId;
                m.Attended = w.tuesdayAttendance;
                m.AttendanceDate = wc.AddDays(1).ToString("yyyy-MM-dd");
                m.AttendenceConfidenceLevel = w.tuesdayManualEdit ? manualEdit : agentPrediction;
                m.ConfidenceLevelOfOurSelectedResult = 100.0f;
                d.MealEvents.Add(m);
                m.MealType = w.wednesdayMealId;
                m.Attended = w.wednesdayAttendance;
                m.AttendanceDate = wc.AddDays(2).ToString("yyyy-MM-dd");
                m.AttendenceConfidenceLevel = w.wednesdayManualEdit ? manualEdit : agentPrediction;
                m.ConfidenceLevelOfOurSelectedResult = 100.0f;
                d.MealEvents.Add(m);
                m.MealType = w.thursdayMealId;
                m.Attended = w.thursdayAttendance;
                m.AttendanceDate = wc.AddDays(3).ToString("yyyy-MM-dd");
                m.AttendenceConfidenceLevel = w.thursdayManualEdit ? manualEdit : agentPrediction;
                m.ConfidenceLevelOfOurSelectedResult = 100.0f;
                d.MealEvents.Add(m);
                m.MealType = w.fridayMealId;
                m.Attended = w.fridayAttendance;
                m.AttendanceDate = wc.AddDays(4).ToString("yyyy-MM-dd");
                m.AttendenceConfidenceLevel = w.fridayManualEdit ? manualEdit : agentPrediction;
                m.ConfidenceLevelOfOurSelectedResult = 100.0f;
                d.MealEvents.Add(m);

                // Rows with a null or empty diner ID are built but never added to the results.
                if (d.DinerID != null && d.DinerID != "")
                {
                    importedRecords.Add(d);
                }
            }
        }

        private string DecodeMyGroupType()
        {
            switch(myDinerType)
            {
                case DinerTypes.Pupil : 
                    return "Pupil";
                case DinerTypes.Other :
                    return "Other";
                case DinerTypes.Staff :
                    return "Staff";
                case DinerTypes.Visitor :
                    return "Visitor";
                case DinerTypes.Preadmission:
                    return "Preadmission";
                default:
                    // Any DinerTypes value not listed above, including an unset one, cannot be
                    // sent as a filter.
                    throw new ApplicationException("Cannot filter by an unset type");
            }
        }
    }
}
