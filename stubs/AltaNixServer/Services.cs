// Stand-in for the AltaNix web services SecurityMethods.asmx, ImportMethods.asmx and
// AttendanceMethods.asmx: the web methods MIS:Sync calls, with the names and namespaces its
// proxies use, working on the data kept by Store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Web.Services;
using System.Xml;
using System.Xml.Serialization;

namespace AltaNixServer
{
    public class MisCredential
    {
        public string UserName;
        public string Password;
    }

    public class MisSyncModuleOptions
    {
        public int ModuleAllowance;
        public int MISAllowance;
    }

    [WebService(Namespace = "http://www.schoolpayments.example/MISWS/SecurityMethods")]
    public class SecurityMethods : WebService
    {
        [WebMethod]
        public string ConnectionTest(string userName, string password, string supplierExtID)
        {
            lock (Store.Lock)
                return Store.FindAccount(userName, password, supplierExtID) != null ? "Hello World!" : "Access denied";
        }

        [WebMethod]
        public MisSyncModuleOptions VerifyLogin(string userName, string password, string supplierExtID, string misSystem)
        {
            MisSyncModuleOptions options = new MisSyncModuleOptions();
            lock (Store.Lock)
            {
                Account account = Store.FindAccount(userName, password, supplierExtID);
                if (account != null)
                {
                    options.ModuleAllowance = account.ModuleAllowance;
                    options.MISAllowance = account.MisAllowance;
                }
            }
            return options;
        }

        /// <summary>
        /// Keeps the strings as given (the client encrypts them) for the calling account.
        /// </summary>
        [WebMethod]
        public bool SaveMisCredentials(string userName, string password, string supplierExtID, string misUserName, string misPassword)
        {
            lock (Store.Lock)
            {
                Account account = Store.RequireAccount(userName, password, supplierExtID);
                string path = Store.OrgFile(account.OrgId, "miscredentials.xml");
                XmlDocument doc = Store.Load(path, "credentials");
                XmlElement entry = (XmlElement)doc.DocumentElement.SelectSingleNode("credential[@account='" + account.UserName.Replace("'", "") + "']");
                if (entry == null)
                {
                    entry = doc.CreateElement("credential");
                    entry.SetAttribute("account", account.UserName);
                    doc.DocumentElement.AppendChild(entry);
                }
                entry.SetAttribute("username", misUserName);
                entry.SetAttribute("password", misPassword);
                doc.Save(path);
                return true;
            }
        }

        [WebMethod]
        public MisCredential GetMisCredentials(string userName, string password, string supplierExtID)
        {
            lock (Store.Lock)
            {
                Account account = Store.RequireAccount(userName, password, supplierExtID);
                XmlDocument doc = Store.Load(Store.OrgFile(account.OrgId, "miscredentials.xml"), "credentials");
                XmlElement entry = (XmlElement)doc.DocumentElement.SelectSingleNode("credential[@account='" + account.UserName.Replace("'", "") + "']");
                MisCredential credential = new MisCredential();
                credential.UserName = entry == null ? "" : entry.GetAttribute("username");
                credential.Password = entry == null ? "" : entry.GetAttribute("password");
                return credential;
            }
        }

        [WebMethod]
        public MisCredential GetGuilessWebsiteUserCredentials(string userName, string password, string supplierExtID)
        {
            lock (Store.Lock)
            {
                Account account = Store.RequireAccount(userName, password, supplierExtID);
                MisCredential credential = new MisCredential();
                credential.UserName = account.GuilessUserName;
                credential.Password = account.GuilessPassword;
                return credential;
            }
        }
    }

    public enum OverallResultValues
    {
        Succeeded,
        SuccededWithWarnings,
        Failed,
        FailedNewAcademicYearNeeded,
    }

    public class ErrorInfo
    {
        public int ErrorCode;
        public string Description;
        public bool SingleRecordError;
        public string ErrorRecordForename;
        public string ErrorRecordSurname;
        public string ErrorRecordYear;
        public string ErrorRecordReg;
        public string ErrorRecordRollNo;
        public string ErrorRecordUPN;
        public string ErrorRecordMISID;
    }

    public class ImportResults
    {
        public DateTime UploadStarted;
        public int UploadType;
        public int AcademicYearID;
        public int SupplierID;
        public string AcademicYearName;
        public string SchoolExtID;
        public string SchoolName;
        public OverallResultValues OverallResult;
        [XmlArrayItem(IsNullable = false)]
        public ErrorInfo[] Errors;
        [XmlArrayItem(IsNullable = false)]
        public ErrorInfo[] Warnings;
        public int RecordsProcessed;
        public int ConsumersAdded;
        public int ConsumersEdited;
        public int ConsumersDeleted;
        public int NonPayersAdded;
        public int NonPayersEdited;
        public int NonPayersDeleted;
    }

    public class MappedField
    {
        public string name;
        public string displayName;
        public int fieldSize;
        public string padWith;
        public int maxFieldSize;
        public string trueFlag;
        public string falseFlag;
        public string dateFormat;
        public string required;
        public string replaceAMP;
        public string maleFlag;
        public string femaleFlag;
    }

    public class ReportContainer
    {
        public int ReportVersion;
        public byte[] ReportFile;
        public string ReportName;
        public string ParentReportName;
        public string PreadReportName;
        public string PhoneReportName;
        public string MappingNameToUse;
        public string openas;
        public string postprocess;
        public string fileext;
        public string xmldoctag;
        public string Record;
        public MappedField AdmissionNumber, Apartment, ChosenName, County, DateOfBirth, Diet, District, Ethnicity,
            free_meal, free_meal_start, free_meal_end, Gender, group_code, group_code1, HouseName, HouseNumber, Meal,
            Postcode, Recoup, RegGroup, Religion, Salutation, Street, Surname, Town, UPN, WeeklyMealPattern, MisId,
            FSMTransitionalProtection;
    }

    public class StaffContainer : DinerContainer
    {
        public string DateOfBirth;
    }

    public class DinerContainer
    {
        public string ID;
        public string ForeName;
        public string LastName;
        public string YearGroup;
        public string ClassGroup;
    }

    public class VisitorContainer : DinerContainer
    {
    }

    public class OtherContainer : DinerContainer
    {
    }

    [WebService(Namespace = "http://www.schoolpayments.example/MISWS/ImportMethods")]
    public class ImportMethods : WebService
    {
        /// <summary>
        /// Replaces the stored records of each record type the document lists with the records it
        /// holds, and counts what was added, edited and deleted. A record without an admission
        /// number or surname is refused; a repeated admission number is kept once, with a warning.
        /// A document whose records are all refused fails and replaces nothing. The notification
        /// address each upload gives is added to the org's notifications.txt, in place of sending
        /// that e-mail.
        /// </summary>
        [WebMethod]
        public ImportResults HandleSimsUpload3(XmlNode XMLData, string userName, string password, string supplierExtID, string notificationEmail, int misId, string MISSyncVersion)
        {
            ImportResults results = new ImportResults();
            results.UploadStarted = DateTime.Now;
            results.UploadType = misId;
            results.SchoolExtID = supplierExtID;
            List<ErrorInfo> errors = new List<ErrorInfo>();
            List<ErrorInfo> warnings = new List<ErrorInfo>();
            bool refused = false;
            lock (Store.Lock)
            {
                Account account = Store.FindAccount(userName, password, supplierExtID);
                XmlNode root = XMLData is XmlDocument ? ((XmlDocument)XMLData).DocumentElement : XMLData;
                if (root != null && root.Name != "SuperStarReport-Enhanced")
                    root = root.SelectSingleNode("//SuperStarReport-Enhanced");
                if (account == null)
                    errors.Add(Error(1, "Access denied"));
                else if (root == null || root.SelectNodes("RecordTypesToProcess/RecordType").Count == 0)
                    errors.Add(Error(2, "The document holds no record types to process"));
                else
                {
                    results.SchoolName = account.OrgId;
                    File.AppendAllText(Store.OrgFile(account.OrgId, "notifications.txt"), notificationEmail + Environment.NewLine);
                    XmlNodeList records = root.SelectNodes("Record");
                    results.RecordsProcessed = records.Count;
                    List<string> types = new List<string>();
                    foreach (XmlNode t in root.SelectNodes("RecordTypesToProcess/RecordType"))
                        types.Add(t.InnerText.Trim().ToUpperInvariant());
                    foreach (XmlNode record in records)
                    {
                        string type = Store.Field(record, "RecordType").ToUpperInvariant();
                        if (!types.Contains(type))
                            warnings.Add(RecordError(3, "Record type " + type + " is not in RecordTypesToProcess", record));
                    }
                    refused = records.Count > 0 && root.SelectNodes("Record[normalize-space(AdmissionNumber) != '' and normalize-space(Surname) != '']").Count == 0;
                    if (refused)
                        errors.Add(Error(6, "No record has an admission number and a surname; nothing was replaced"));
                    else
                        foreach (string type in types)
                            StoreRecords(account.OrgId, type, records, results, errors, warnings);
                }
            }
            results.Errors = errors.ToArray();
            results.Warnings = warnings.ToArray();
            if (results.SchoolName == null || refused)
                results.OverallResult = OverallResultValues.Failed;
            else
                results.OverallResult = errors.Count + warnings.Count > 0 ? OverallResultValues.SuccededWithWarnings : OverallResultValues.Succeeded;
            return results;
        }

        private static void StoreRecords(string orgId, string type, XmlNodeList records, ImportResults results, List<ErrorInfo> errors, List<ErrorInfo> warnings)
        {
            XmlDocument stored = Store.Records(orgId, type);
            Dictionary<string, string> before = new Dictionary<string, string>();
            foreach (XmlNode r in stored.DocumentElement.SelectNodes("Record"))
                before[Store.Field(r, "AdmissionNumber")] = r.OuterXml;

            XmlDocument fresh = new XmlDocument();
            fresh.AppendChild(fresh.CreateElement("records"));
            Dictionary<string, bool> seen = new Dictionary<string, bool>();
            foreach (XmlNode record in records)
            {
                if (Store.Field(record, "RecordType").ToUpperInvariant() != type)
                    continue;
                string key = Store.Field(record, "AdmissionNumber");
                if (key == "" || Store.Field(record, "Surname") == "")
                {
                    errors.Add(RecordError(4, "A record needs an admission number and a surname", record));
                    continue;
                }
                if (seen.ContainsKey(key))
                {
                    warnings.Add(RecordError(5, "Admission number " + key + " appears more than once; the first is kept", record));
                    continue;
                }
                seen[key] = true;
                XmlNode copy = fresh.DocumentElement.AppendChild(fresh.ImportNode(record, true));
                string old;
                if (!before.TryGetValue(key, out old))
                    results.ConsumersAdded++;
                else if (old != copy.OuterXml)
                    results.ConsumersEdited++;
            }
            foreach (string key in before.Keys)
            {
                if (!seen.ContainsKey(key))
                    results.ConsumersDeleted++;
            }
            fresh.Save(Store.OrgFile(orgId, type + ".xml"));
        }

        private static ErrorInfo Error(int code, string description)
        {
            ErrorInfo e = new ErrorInfo();
            e.ErrorCode = code;
            e.Description = description;
            return e;
        }

        private static ErrorInfo RecordError(int code, string description, XmlNode record)
        {
            ErrorInfo e = Error(code, description);
            e.SingleRecordError = true;
            e.ErrorRecordForename = Store.Field(record, "ChosenName");
            e.ErrorRecordSurname = Store.Field(record, "Surname");
            e.ErrorRecordYear = Store.Field(record, "group_code");
            e.ErrorRecordReg = Store.Field(record, "RegGroup");
            e.ErrorRecordRollNo = Store.Field(record, "AdmissionNumber");
            e.ErrorRecordUPN = Store.Field(record, "UPN");
            e.ErrorRecordMISID = Store.Field(record, "ID");
            return e;
        }

        /// <summary>
        /// The pupil report held in reports-pupil.xml, or one with an empty ReportName when the
        /// client already has that version.
        /// </summary>
        [WebMethod]
        public ReportContainer HandleReportDownload(string userName, string password, string supplierExtID, string reportVersion, string ApplicationVersion)
        {
            lock (Store.Lock)
            {
                Store.RequireAccount(userName, password, supplierExtID);
                return Report<ReportContainer>("report-pupil.xml", reportVersion, r => r.ReportVersion, () => new ReportContainer());
            }
        }

        internal static T Report<T>(string file, string clientVersion, Func<T, int> version, Func<T> current)
        {
            T report;
            using (FileStream fs = File.OpenRead(Store.DataFile(file)))
                report = (T)new XmlSerializer(typeof(T)).Deserialize(fs);
            int have;
            if (int.TryParse(clientVersion, NumberStyles.Integer, CultureInfo.InvariantCulture, out have) && have >= version(report))
                return current();
            return report;
        }

        [WebMethod]
        [return: XmlArrayItem(IsNullable = false)]
        public StaffContainer[] HandleStaffDataRequest(string userName, string password, string supplierExtID)
        {
            return Diners<StaffContainer>(userName, password, supplierExtID, "STAFF");
        }

        [WebMethod]
        [return: XmlArrayItem(IsNullable = false)]
        public VisitorContainer[] HandleVisitorDataRequest(string userName, string password, string supplierExtID)
        {
            return Diners<VisitorContainer>(userName, password, supplierExtID, "VISITOR");
        }

        [WebMethod]
        [return: XmlArrayItem(IsNullable = false)]
        public OtherContainer[] HandleOtherDataRequest(string userName, string password, string supplierExtID)
        {
            return Diners<OtherContainer>(userName, password, supplierExtID, "OTHER");
        }

        private static T[] Diners<T>(string userName, string password, string orgId, string type) where T : DinerContainer, new()
        {
            List<T> list = new List<T>();
            foreach (XmlNode r in StoredRecords(userName, password, orgId, type))
            {
                T c = new T();
                c.ID = Store.Field(r, "AdmissionNumber");
                c.ForeName = Store.Field(r, "ChosenName");
                c.LastName = Store.Field(r, "Surname");
                c.YearGroup = Store.Field(r, "group_code");
                c.ClassGroup = Store.Field(r, "RegGroup");
                if (c is StaffContainer)
                    ((StaffContainer)(object)c).DateOfBirth = Store.Field(r, "DateOfBirth");
                list.Add(c);
            }
            return list.ToArray();
        }

        internal static XmlNodeList StoredRecords(string userName, string password, string orgId, string type)
        {
            lock (Store.Lock)
            {
                Store.RequireAccount(userName, password, orgId);
                return Store.Records(orgId, type).DocumentElement.SelectNodes("Record");
            }
        }
    }

    public class MealWeek
    {
        public string dinerId;
        public string dinerFirstName;
        public string dinerLastName;
        public string yearGroup;
        public string regGroup;
        public int mondayMealId;
        public bool mondayAttendance;
        public bool mondayManualEdit;
        public int tuesdayMealId;
        public bool tuesdayAttendance;
        public bool tuesdayManualEdit;
        public int wednesdayMealId;
        public bool wednesdayAttendance;
        public bool wednesdayManualEdit;
        public int thursdayMealId;
        public bool thursdayAttendance;
        public bool thursdayManualEdit;
        public int fridayMealId;
        public bool fridayAttendance;
        public bool fridayManualEdit;
    }

    public class MealEvent
    {
        public string DinerId;
        public string MealEventDate;
        public int MealType;
        public bool Attended;
    }

    public class UploadResults
    {
        public bool resendBatch;
        public int nextAmountToSend;
        public string[] messages;
    }

    public class AttendanceReportContainer
    {
        public string ReportName;
        public int ReportVersion;
        public byte[] ReportFile;
    }

    [WebService(Namespace = "http://www.schoolpayments.example/MISWS/AttendanceMethods")]
    public class AttendanceMethods : WebService
    {
        /// <summary>
        /// Name and id pairs, one after the other.
        /// </summary>
        [WebMethod]
        public string[] GetMealTypes(string userName, string password, string supplierExtID)
        {
            List<string> list = new List<string>();
            lock (Store.Lock)
            {
                Store.RequireAccount(userName, password, supplierExtID);
                foreach (XmlElement t in Store.Load(Store.DataFile("mealtypes.xml"), "mealtypes").DocumentElement.SelectNodes("mealtype"))
                {
                    list.Add(t.GetAttribute("name"));
                    list.Add(t.GetAttribute("id"));
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// "All", then the year and registration groups of the stored pupils.
        /// </summary>
        [WebMethod]
        public string[] GetRegGroupList(string userName, string password, string supplierExtID)
        {
            List<string> groups = new List<string>();
            foreach (XmlNode r in ImportMethods.StoredRecords(userName, password, supplierExtID, "PUPIL"))
            {
                foreach (string g in new string[] { Store.Field(r, "group_code"), Store.Field(r, "RegGroup") })
                {
                    if (g != "" && !groups.Contains(g))
                        groups.Add(g);
                }
            }
            groups.Sort(StringComparer.OrdinalIgnoreCase);
            groups.Insert(0, "All");
            return groups.ToArray();
        }

        private static string RecordType(string dinerType)
        {
            switch (dinerType)
            {
                case "Pupil": return "PUPIL";
                case "Staff": return "STAFF";
                case "Visitor": return "VISITOR";
                case "Other": return "OTHER";
                case "Preadmission": return "PREREG";
                default: throw new ArgumentException("Unknown diner type " + dinerType);
            }
        }

        /// <summary>
        /// One week, Monday to Friday from weekCommencing, for each stored diner of the type that
        /// is in the group filter ("All" or a year or registration group).
        /// </summary>
        [WebMethod]
        public MealWeek[] GetMealEvents(string userName, string password, string supplierExtID, DateTime weekCommencing, string dinerType, string groupFilter)
        {
            List<MealWeek> weeks = new List<MealWeek>();
            XmlNodeList diners = ImportMethods.StoredRecords(userName, password, supplierExtID, RecordType(dinerType));
            XmlDocument events;
            lock (Store.Lock)
                events = Store.Load(Store.OrgFile(supplierExtID, "attendance.xml"), "attendance");
            foreach (XmlNode r in diners)
            {
                MealWeek w = new MealWeek();
                w.dinerId = Store.Field(r, "AdmissionNumber");
                w.dinerFirstName = Store.Field(r, "ChosenName");
                w.dinerLastName = Store.Field(r, "Surname");
                w.yearGroup = Store.Field(r, "group_code");
                w.regGroup = Store.Field(r, "RegGroup");
                if (groupFilter != null && groupFilter != "" && groupFilter != "All" && groupFilter != w.yearGroup && groupFilter != w.regGroup)
                    continue;
                XmlElement[] days = new XmlElement[5];
                for (int d = 0; d < 5; d++)
                    days[d] = (XmlElement)events.DocumentElement.SelectSingleNode("event[@diner=" + Literal(w.dinerId) + " and @date='" + weekCommencing.Date.AddDays(d).ToString("yyyy-MM-dd") + "']");
                Day(days[0], out w.mondayMealId, out w.mondayAttendance, out w.mondayManualEdit);
                Day(days[1], out w.tuesdayMealId, out w.tuesdayAttendance, out w.tuesdayManualEdit);
                Day(days[2], out w.wednesdayMealId, out w.wednesdayAttendance, out w.wednesdayManualEdit);
                Day(days[3], out w.thursdayMealId, out w.thursdayAttendance, out w.thursdayManualEdit);
                Day(days[4], out w.fridayMealId, out w.fridayAttendance, out w.fridayManualEdit);
                weeks.Add(w);
            }
            return weeks.ToArray();
        }

        private static string Literal(string s)
        {
            return s.Contains("'") ? "\"" + s + "\"" : "'" + s + "'";
        }

        private static void Day(XmlElement e, out int mealId, out bool attended, out bool manual)
        {
            mealId = e == null ? 0 : int.Parse(e.GetAttribute("meal"));
            attended = e != null && e.GetAttribute("attended") == "true";
            manual = e != null && e.GetAttribute("manual") == "true";
        }

        /// <summary>
        /// Stores each event, replacing what the diner had on that date, as a manual edit.
        /// </summary>
        [WebMethod]
        public UploadResults UploadAttendance(string userName, string password, string supplierExtID, MealEvent[] mealEvents)
        {
            UploadResults results = new UploadResults();
            int stored = 0;
            lock (Store.Lock)
            {
                Store.RequireAccount(userName, password, supplierExtID);
                string path = Store.OrgFile(supplierExtID, "attendance.xml");
                XmlDocument events = Store.Load(path, "attendance");
                foreach (MealEvent m in mealEvents ?? new MealEvent[0])
                {
                    string date = DateTime.Parse(m.MealEventDate, CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                    XmlElement e = (XmlElement)events.DocumentElement.SelectSingleNode("event[@diner=" + Literal(m.DinerId) + " and @date='" + date + "']");
                    if (e == null)
                    {
                        e = events.CreateElement("event");
                        e.SetAttribute("diner", m.DinerId);
                        e.SetAttribute("date", date);
                        events.DocumentElement.AppendChild(e);
                    }
                    e.SetAttribute("meal", m.MealType.ToString(CultureInfo.InvariantCulture));
                    e.SetAttribute("attended", m.Attended ? "true" : "false");
                    e.SetAttribute("manual", "true");
                    stored++;
                }
                events.Save(path);
            }
            results.resendBatch = false;
            results.nextAmountToSend = 10;
            results.messages = new string[] { stored + " meal events stored." };
            return results;
        }

        [WebMethod]
        public AttendanceReportContainer HandleReportDownload(string userName, string password, string supplierExtID, string reportVersion, string ApplicationVersion)
        {
            lock (Store.Lock)
            {
                Store.RequireAccount(userName, password, supplierExtID);
                return ImportMethods.Report<AttendanceReportContainer>("report-attendance.xml", reportVersion, r => r.ReportVersion, () => new AttendanceReportContainer());
            }
        }
    }
}
