/*
 * Loads parent contact data by running the SIMS CommandReporter with the configured report and
 * parsing its XML output. The constructor checks configuration and platform, builds the login and
 * report arguments, runs the process and keeps its output in doc; ImportData must come after it,
 * reading doc into ParentRecord values, skipping fields the mappings mark as excluded and keeping
 * only rows that carry a pupil ID. The kept rows are then reordered by email.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace MISSyncCore.Parents
{
    public class ImportSims: Import
    {
        private XmlDocument doc;

        public ImportSims()
        {
            Configuration.simsCredentials sc = MISSyncCore.Configuration.Sims.GetSimsCredentials();
            // An empty report name stops construction before any process starts.
            if (sc.parentReportName == "")
            {
                throw new ApplicationException("Missing email report, please update report template.");
            }

            // This check runs after the report-name check, so a missing report name is reported
            // first even off Windows.
            if (System.Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                throw new System.PlatformNotSupportedException("Supported on Windows NT or later only");
            }

			// Trusted login passes only /TRUSTED; otherwise user and password are always sent and
			// server and database only when set, each value wrapped by QuoteArgument.
			string trustString = "";
            if(sc.useTrustedLogin)
                trustString = "/TRUSTED";
			else
            {
				trustString = "/USER:" + QuoteArgument(sc.username) +
						   " /PASSWORD:" + QuoteArgument(sc.password);
				if (sc.serverName != null && sc.serverName != "")
					trustString += " /SERVERNAME:" + QuoteArgument(sc.serverName);
				if (sc.databaseName != null && sc.databaseName != "")
					trustString += " /DATABASENAME:" + QuoteArgument(sc.databaseName);
			}
 
            // launch SIMS command reporter
            Process simsCR = Process.Start(new ProcessStartInfo
            {
                FileName = sc.SimsAPIPath + "\\CommandReporter.exe",
                Arguments = trustString +
                                " /REPORT:" + QuoteArgument(sc.parentReportName) +
                                " /QUIET",
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            });
            StreamReader sRdr = simsCR.StandardOutput;

            if (sRdr == null)
            {
                throw new ApplicationException("SIMS has returned no information.");
            }

            doc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities named in the
            // reporter's output.
            doc.XmlResolver = null;

            // Output is read to the end here, before WaitForExit; waiting first could stall if the
            // reporter fills the redirected output pipe and blocks.
            doc.Load(sRdr);
			
            simsCR.WaitForExit();

            sRdr.Close();
            sRdr = null;
        }

        /// <summary>
        /// Quotes one value for a Windows command line so it arrives as a single argument.
        /// Backslashes before a quote are doubled and the quote escaped, and trailing backslashes
        /// are doubled so they cannot escape the closing quote. Examples: a"b becomes "a\"b", C:\x\
        /// becomes "C:\x\\", and null becomes "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (value == null)
                return "\"\"";

            string escaped = Regex.Replace(value, "(\\\\*)\"", "$1$1\\\"");
            escaped = Regex.Replace(escaped, "(\\\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }

        public override void ImportData()
        {
            XmlNodeList xnList;
            ParentRecordExclusions exclusions;

            exclusions = MISSyncCore.Configuration.Mappings.GetParentRecordExclusions();
            try
            {
                // Any exception in this block, including the ones thrown below, is logged and
                // replaced by the generic data-processing message, so the reporter's own error
                // text reaches only the log.
                xnList = doc.GetElementsByTagName("SuperStarReport");
                if (xnList == null || xnList.Count == 0)
                {
                    // With no SuperStarReport element, the text of the first CommandReporterError
                    // element becomes the message; with neither element, the message is unknown
                    // error.
                    XmlNodeList xnListErr = doc.GetElementsByTagName("CommandReporterError");
                    if (xnListErr == null || xnListErr.Count == 0)
                    {
                        throw new ApplicationException("unknown error");
                    }
                    else
                    {
                        throw new ApplicationException(xnListErr.Item(0).InnerText);
                    }
                }

                if (xnList.Count == 0)
                {
                    throw new ApplicationException(doc.DocumentElement.Name + " != SuperStarReport");
                }

                //walk through the contents of file completing record by record.
                XmlNodeList xnlRecords = xnList.Item(0).ChildNodes;
                // Each child of the first SuperStarReport element is one record and each of its
                // children one field, matched by element name; _x0020_ in a name stands for an
                // encoded space.
                for (int x = 0; x < xnlRecords.Count; x++)
                {
                    XmlNodeList xnlRecord = xnlRecords.Item(x).ChildNodes;
                    ParentRecord pRecord;

                    // Every field starts as an empty string, so an excluded, absent or unmatched
                    // field ends up as "" rather than null.
                    pRecord.ParentID = "";
                    pRecord.PupilID = "";
                    pRecord.Email = "";
                    pRecord.SimsId = "";
                    pRecord.Telephone = "";
                    pRecord.Mobile = "";
                    pRecord.LastName = "";
                    pRecord.FirstName = "";
                    pRecord.Gender = "";
                    pRecord.IsAContact = "";
                    pRecord.HouseNumber = "";
                    pRecord.Street = "";
                    pRecord.Town = "";
                    pRecord.County = "";
                    pRecord.Postcode = "";
                    pRecord.WorkEmail = "";
                    pRecord.Salutation = "";
                    pRecord.Priority = "";

                    for (int fieldRun = 0; fieldRun < xnlRecord.Count; fieldRun++)
                    {
                        String fieldName = xnlRecord.Item(fieldRun).Name;
                        String fieldValue = xnlRecord.Item(fieldRun).InnerText;
                        // Unknown names are ignored, and a name that repeats within a record keeps
                        // its last value. Fields without an exclusion flag, such as the IDs, the
                        // contact flag and the priority, are always copied.
                        switch (fieldName)
                        {
                            case "Full_x0020_name":
                                pRecord.ParentID = fieldValue;
                                break;

                            case "Adno":
                                pRecord.PupilID = fieldValue;
                                break;

                            case "Home_x0020_Email":
                                if (exclusions.Email)
                                    break;
                                pRecord.Email = fieldValue;
                                break;

                            case "ID":
                                pRecord.SimsId = fieldValue;
                                break;

                            case "Main_x0020_Telephone":
                                if (exclusions.Telephone)
                                    break;
                                pRecord.Telephone = fieldValue;
                                break;

                            case "Surname":
                                if (exclusions.LastName)
                                    break;
                                pRecord.LastName = fieldValue;
                                break;

                            case "Forename":
                                if (exclusions.FirstName)
                                    break;
                                pRecord.FirstName = fieldValue;
                                break;

                            case "Gender":
                                if (exclusions.Gender)
                                    break;
                                pRecord.Gender = fieldValue;
                                break;

                            case "Is_x0020_A_x0020_Contact":
                                pRecord.IsAContact = fieldValue;
                                break;

                            case "Mobile_x0020_number":
                                if (exclusions.Mobile)
                                    break;
                                pRecord.Mobile = fieldValue;
                                break;

                            case "HouseNumber":
                                if (exclusions.HouseNumber)
                                    break;
                                pRecord.HouseNumber = fieldValue;
                                break;

                            case "Street":
                                if (exclusions.Street)
                                    break;
                                pRecord.Street = fieldValue;
                                break;

                            case "Town":
                                if (exclusions.Town)
                                    break;
                                pRecord.Town = fieldValue;
                                break;

                            case "County":
                                if (exclusions.County)
                                    break;
                                pRecord.County = fieldValue;
                                break;

                            case "Postcode":
                                if (exclusions.Postcode)
                                    break;
                                pRecord.Postcode = fieldValue;
                                break;

                            case "Work_x0020_Email":
                                if (exclusions.WorkEmail)
                                    break;
                                pRecord.WorkEmail = fieldValue;
                                break;

                            case "The_x0020_Contact_x0027_s_x0020_Salutation":
                                if (exclusions.Salutation)
                                    break;
                                pRecord.Salutation = fieldValue;
                                break;

                            case "Priority":
                                pRecord.Priority = fieldValue;
                                break;

                            default:
                                break;
                        }
                    }
					
					// Rows with an empty pupil ID are dropped.
					if(pRecord.PupilID != "")
						parentList.Add(pRecord);
                } //rof records in file
                
                SortByEmail();
            }
            catch (System.Exception x)
            {
                LogFile.AddLog(x);
                throw new ApplicationException("Error during data processing.");
            }
        } //ImportData

        /// <summary>
        /// Bubble-sorts parentList in place by Email, ascending and case-insensitive. After a swap
        /// at i, index i again holds the earlier record, which is then compared with i+1, so each
        /// pass carries the largest email upward. Passes repeat until one makes no swap; an empty
        /// list is left untouched. Example: b, A, c becomes A, b, c in the first pass, and the
        /// second pass finds nothing to swap.
        /// </summary>
        private void SortByEmail()
        {
            ParentRecord pRecord, pRecordNext;
            bool swapFlag;
			
            swapFlag = true;
            while (swapFlag && parentList.Count > 0)
            {
                swapFlag = false;
                pRecord = (ParentRecord)ParentList[0];
                for (int i = 1; i < ParentList.Count; i++)
                {
                    pRecordNext = (ParentRecord)parentList[i];
                    string firstEmail = "";
                    firstEmail = pRecord.Email;
                    if (string.Compare(pRecordNext.Email, firstEmail, true) < 0)
                    {
                        swapFlag = true;
                        parentList.RemoveAt(i);
                        parentList.Insert(i - 1, pRecordNext);
                    }

                    pRecord = (ParentRecord)parentList[i];
                }
            }
        }
    }
}
