/*
 * Imports one week of pupil attendance by running the MIS command-line reporter and turning the
 * XML it prints into DinerAttendance records. The constructor runs the reporter straight away and
 * keeps its output in doc, so ImportData must be called afterwards to parse it. ImportData filters
 * each Record row by year or registration group and uses StoreRecord to fold the rows into one
 * AttWeek per pupil, with an AM mark, a PM mark and the meal pattern text for each weekday.
 * ConvertSIMSToAltaNix then scores each weekday with MashData and appends five AttendanceRecord
 * values per pupil, Monday to Friday, to the inherited importedRecords list. Failures in
 * connecting or parsing are logged, added to importMessages and rethrown; pattern errors are the
 * exception, as GetPattern only logs them.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Xml;
using MISSyncCore.AttWS;

namespace MISSyncCore.Attendance
{
	public class ImportSims : Import
	{
		/// <summary>
		/// The reporter output, loaded by the constructor; ImportData reads it, so it only holds
		/// data after construction has succeeded.
		/// </summary>
		protected XmlDocument doc;
		/// <summary>
		/// Working record for one pupil while rows are folded together: one AttDay per school
		/// weekday, filled in as rows for that day arrive.
		/// </summary>
		private struct AttWeek
		{
			public string PupilID;
			public string PupilFirstName;
			public string PupilLastName;
			public string YearGroup;
			public string RegGroup;
			public AttDay Monday;
			public AttDay Tuesday;
			public AttDay Wednesday;
			public AttDay Thursday;
			public AttDay Friday;
		}
		/// <summary>
		/// One weekday's marks. Unknown means no row for that half-day has been seen yet, and
		/// Pattern is the meal text that GetPattern extracted for the day.
		/// </summary>
		private struct AttDay
		{
			public string EventDate;
			public MarkType AM;
			public MarkType PM;
			public string Pattern;
		}
		/// <summary>
		/// Present comes only from the marks "/" and "\"; every other non-empty mark counts as
		/// Absent.
		/// </summary>
		private enum MarkType
		{
			Absent = 1,
			Present = 2,
			Unknown = 3
		}

		/// <summary>
		/// Holds one AttWeek per PupilID, because StoreRecord replaces an existing entry instead of
		/// adding a second one.
		/// </summary>
		private ArrayList importedSimsRecords;

		/// <summary>
		/// Constructing the object already runs the external reporter, so the constructor can throw
		/// and takes as long as the report does.
		/// </summary>
		public ImportSims(DinerTypes typeToImport, DateTime weekStart, string groupMembershipFilter) : base(typeToImport, weekStart, groupMembershipFilter)
		{
			ConnectToSims();
		}

		/// <summary>
		/// Only Pupil gets a report name; any other diner type ends in the no-report exception, and
		/// NotSet fails even before that check.
		/// </summary>
		private void ConnectToSims()
		{
			LogFile.AddLog("Starting SIMS import.", LogFile.LogLevel.Info);
			importMessages.Add("Starting SIMS import.");

			Configuration.Sims.UpdateSimsAttendanceReport();
			string reportName = "";

			switch(myDinerType)
			{
				case DinerTypes.Pupil:
					reportName = Configuration.Sims.GetPupilAttendanceReportName();
					break;
				case DinerTypes.Staff:
					reportName = "";
					break;
				case DinerTypes.Visitor:
					reportName = "";
					break;
				case DinerTypes.Preadmission:
					reportName = "";
					break;
				case DinerTypes.Other:
					reportName = "";
					break;
				case DinerTypes.NotSet:
					throw new ApplicationException("Not been initialised.");
			}

			if(reportName == null || reportName == "")
			{
				throw new ApplicationException("No SIMS report.");
			}

			LogFile.AddLog("SIMS report is: " + reportName, LogFile.LogLevel.Info);
			importMessages.Add("SIMS report is: " + reportName);

			// Both are created fresh for each connection, so every new instance starts with no
			// records.
			importedSimsRecords = new ArrayList();
			doc = new XmlDocument();

			LogFile.AddLog("Begin sims extraction.", LogFile.LogLevel.Info);
			importMessages.Add("Begin sims extraction.");

			Configuration.simsCredentials sims = Configuration.Sims.GetSimsCredentials();

			try
			{
				string cmdArgs = "";

				// A trusted login sends no user name or password; otherwise the server and
				// database switches are added only when those values are set.
				if(sims.useTrustedLogin)
				{
					cmdArgs = "/TRUSTED";
				}
				else
				{
					cmdArgs = "/USER:" + Configuration.Sims.QuoteArgument(sims.username)  + " /PASSWORD:" + Configuration.Sims.QuoteArgument(sims.password);
					if(sims.serverName != null && sims.serverName != "")
					{
						cmdArgs = cmdArgs + " /SERVERNAME:" + Configuration.Sims.QuoteArgument(sims.serverName);
					}
					if(sims.databaseName != null && sims.databaseName != "")
					{
						cmdArgs = cmdArgs + " /DATABASENAME:" + Configuration.Sims.QuoteArgument(sims.databaseName);
					}
				}

				LogFile.AddLog("Connecting to SIMS.", LogFile.LogLevel.Info);
				importMessages.Add("Connecting to SIMS.");

				// Command Line API

				if (System.Environment.OSVersion.Platform != PlatformID.Win32NT)
				{
					// The check sits inside the try, so an unsupported platform is logged and
					// recorded like any other failure.
					throw new System.PlatformNotSupportedException("Supported on Windows NT or later only");
				}
				ProcessStartInfo reporterProcess = new ProcessStartInfo();
				reporterProcess.FileName = sims.SimsAPIPath + "\\CommandReporter.exe";
				// Argument order: the login switches, the report name, the /PARAMS block from
				// GenerateParams, then /QUIET.
				reporterProcess.Arguments = cmdArgs  + " /REPORT:" + Configuration.Sims.QuoteArgument(reportName) + " " + GenerateParams() + " /QUIET";
				reporterProcess.UseShellExecute = false;
				// Standard output is redirected because the report XML is read straight from it;
				// redirection requires UseShellExecute to be false.
				reporterProcess.RedirectStandardOutput = true;
				reporterProcess.CreateNoWindow = true;

				Process p = Process.Start(reporterProcess);
				StreamReader reader = p.StandardOutput;
				if(reader == null)
				{
					throw new ApplicationException("SIMS has returned no information.");
				}
				// Loading reads the output to its end before WaitForExit; waiting first could
				// block if the reporter filled the pipe buffer while nothing was reading it.
				doc.Load(reader);
				p.WaitForExit();
				reader.Close();
				reader = null;

				LogFile.AddLog("Finished SIMS import.", LogFile.LogLevel.Info);
				importMessages.Add("Finished SIMS import.");
			}
			catch(Exception e)
			{
				// The exception is logged and recorded, then rethrown, so construction fails
				// instead of returning an object with no loaded report.
				LogFile.AddLog(e);
				importMessages.Add(e.Message);
				throw;
			}
		}

		/// <summary>
		/// Parses doc using the filter. "All" accepts every row, a "Year " prefix filters on year
		/// group, and any other value filters on registration group.
		/// </summary>
		public override void ImportData()
		{
			// remove chars that are not required for the filter
			string f = this.filter.Replace("Year ","");
			f = f.Replace("Reg ","");

			// Example: "Year 7" gives f = "7" with getYearGroups true, which matches yg "7" or
			// "Year 7"; "Reg 7A" gives f = "7A", which matches only rg "7A".
			bool getYearGroups = this.filter.IndexOf("Year ") >= 0;

			try
			{
				LogFile.AddLog("Beginning data import.", LogFile.LogLevel.Info);
				importMessages.Add("Beginning data import.");

				// A valid report has a SuperStarReport element. Without one, the text of the
				// reporter's CommandReporterError element is thrown if there is one; otherwise the
				// root element's name is thrown.
				XmlNodeList rootNodeList = doc.GetElementsByTagName("SuperStarReport");
				if(rootNodeList == null || rootNodeList.Count == 0)
				{
					// is there any error info?
					XmlNodeList errorNodeList = doc.GetElementsByTagName("CommandReporterError");
					if(errorNodeList == null || errorNodeList.Count == 0)
					{
						throw new ApplicationException(doc.DocumentElement.Name + " != SuperStarReport");
					}
					else
					{
						throw new ApplicationException(errorNodeList.Item(0).InnerText);
					}
				}

				// Children that are not Record elements are skipped.
				XmlNodeList dataRecords = rootNodeList.Item(0).ChildNodes;
				for(int i = 0; i < dataRecords.Count; i++)
				{
					XmlNode thisNode = dataRecords.Item(i);
					XmlNodeList rows = thisNode.ChildNodes;
	
					// These are reset for each child so no value carries over from the previous
					// row; a row with no AM_x002F_PM element leaves am true.
					string currentPupilId = "";
					string currentPupilPattern = "";
					string mark = "";
					bool am = true;
					string date = "";
					string firstName = "";
					string lastName = "";
					string yg = "";
					string rg = "";

					if(thisNode.Name == "Record")
					{
						for(int j = 0; j < rows.Count; j++)
						{
							string name = rows.Item(j).Name;
							string val = rows.Item(j).InnerText;

							// Element names are matched exactly. _x0020_ and _x002F_ are the XML
							// name encodings of a space and a slash, so both spellings of a column
							// are accepted.
							if(name == "Adno")
							{
								currentPupilId = val;
							}
							if(name == "Surname")
							{
								lastName = val;
							}
							if(name == "Forename")
							{
								firstName = val;
							}
							if(name == "Reg")
							{
								rg = val;
							}
							if(name == "Year")
							{
								yg= val;
							}
							if(name == "Weekly_meal_pattern" || name == "Weekly_x0020_meal_x0020_pattern")
							{
								currentPupilPattern = val;
							}
							if(name == "Mark")
							{
								mark = val;
							}
							if(name == "AM_x002F_PM")
							{
								// Only the exact text AM marks a morning row; any other value is
								// treated as PM.
								am = val == "AM";
							}
							if(name == "MarkDate" || name == "Mark_x0020_date")
							{
								try
								{
									// Dates are normalised to yyyy-MM-dd, the string form that
									// merging compares dates by; Convert.ToDateTime parses using
									// the current culture.
									date = Convert.ToDateTime(val).ToString("yyyy-MM-dd");
								}
								catch
								{
									LogFile.AddLog("MarkDate invalid date format.", LogFile.LogLevel.Warning);
									importMessages.Add("MarkDate invalid date format.");
									// Rethrowing here aborts the whole import, not just this row.
									throw;
								}
							}
						}
						
						// A row is dropped with a warning when its id, its mark or its meal
						// pattern is blank, checked in that order.
						if(currentPupilId == "")
						{
							LogFile.AddLog("Blank record.", LogFile.LogLevel.Warning);
							importMessages.Add("Blank record.");
						}
						else if(currentPupilId != "" && mark == "")
						{
							LogFile.AddLog("No data given for diner " + currentPupilId, LogFile.LogLevel.Warning);
							importMessages.Add("No data given for diner " + currentPupilId);
						}
						else if(currentPupilId != "" && currentPupilPattern == "")
						{
							LogFile.AddLog("No meal pattern given for diner " + firstName + " " + lastName + " (" + currentPupilId + ")", LogFile.LogLevel.Warning);
							importMessages.Add("No meal pattern given for diner " + firstName + " " + lastName + " (" + currentPupilId + ")");
						}
						else
						{
							// remove any non-selected groups.
							if((rg == f && !getYearGroups) || ((yg == f && getYearGroups)) || (yg == "Year " + f && getYearGroups) || f == "All")
							{
								// A stored row needs a mark date: an empty date makes
								// DateTime.Parse in StoreRecord throw, which stops the import.
								StoreRecord(currentPupilId, currentPupilPattern, mark, am, date, firstName, lastName, yg, rg);
							}
						}
					}
				}

				ConvertSIMSToAltaNix();

				LogFile.AddLog("Import complete", LogFile.LogLevel.Info);
				importMessages.Add("Import complete");

			}
			catch(Exception e)
			{
				LogFile.AddLog(e);
				importMessages.Add(e.Message);
				throw;
			}
		}

		/// <summary>
		/// Folds one row into the pupil's AttWeek. The list holds struct copies, so the entry is
		/// taken out, updated and appended again, which also moves that pupil to the end.
		/// </summary>
		private void StoreRecord(string currentPupilId, string currentPupilPattern, string mark, bool am, string date, string firstName, string lastName, string yg, string rg)
		{
			// remove lines with no data.
			if(currentPupilId == "" && currentPupilPattern == "" && mark == "" && date == "")
			{
				return;
			}

			// create all the atts and get the dates.
			AttWeek currentRecord = new AttWeek();
			bool found = false;
			foreach(AttWeek aw in importedSimsRecords)
			{
				if(aw.PupilID == currentPupilId)
				{
					currentRecord = aw;
					found = true;
				}
			}
			// ArrayList.Remove compares the boxed struct by field values, so the copy found above
			// matches the stored entry.
			if(found)
			{
				// remove the old one
				importedSimsRecords.Remove(currentRecord);
			}
			else
			{
				// create the new one
				currentRecord.PupilID = currentPupilId;
				// Name and groups come from the pupil's first stored row; later rows for the same
				// pupil don't update them.
				currentRecord.PupilFirstName = firstName;
				currentRecord.PupilLastName = lastName;
				currentRecord.YearGroup = yg;
				currentRecord.RegGroup = rg;
				// All five days start as Unknown with an empty pattern and date, so a day with no
				// rows still produces an event later.
				AttDay empty = new AttDay();
				empty.Pattern = "";
				empty.EventDate = "";
				empty.AM = MarkType.Unknown;
				empty.PM = MarkType.Unknown;
				currentRecord.Monday = empty;
				currentRecord.Tuesday = empty;
				currentRecord.Wednesday = empty;
				currentRecord.Thursday = empty;
				currentRecord.Friday = empty;
			}

			// add the record to the correct day
			switch(DateTime.Parse(date).DayOfWeek)
			{
				case DayOfWeek.Monday:
					// Each row for a day resets that day's pattern and date and sets only its AM
					// or PM mark. Example: a Monday AM row marked "/" followed by a Monday PM row
					// marked "N" leaves Monday as AM Present, PM Absent.
					currentRecord.Monday.Pattern = GetPattern(DateTime.Parse(date).DayOfWeek, currentPupilPattern);
					currentRecord.Monday.EventDate = date;
					if(am)
					{
						currentRecord.Monday.AM = (mark == "/" || mark == "\\" ? MarkType.Present : MarkType.Absent);
					}
					else
					{
						currentRecord.Monday.PM = (mark == "/" || mark == "\\" ? MarkType.Present : MarkType.Absent);
					}
					break;
				case DayOfWeek.Tuesday:
					currentRecord.Tuesday.Pattern = GetPattern(DateTime.Parse(date).DayOfWeek, currentPupilPattern);
					currentRecord.Tuesday.EventDate = date;
					if(am)
					{
						currentRecord.Tuesday.AM = (mark == "/" || mark == "\\" ? MarkType.Present : MarkType.Absent);
					}
					else
					{
						currentRecord.Tuesday.PM = (mark == "/" || mark == "\\" ? MarkType.Present : MarkType.Absent);
					}
					break;
				case DayOfWeek.Wednesday:
					currentRecord.Wednesday.Pattern = GetPattern(DateTime.Parse(date).DayOfWeek, currentPupilPattern);
					currentRecord.Wednesday.EventDate = date;
					if(am)
					{
						currentRecord.Wednesday.AM = (mark == "/" || mark == "\\" ? MarkType.Present : MarkType.Absent);
					}
					else
					{
						currentRecord.Wednesday.PM = (mark == "/" || mark == "\\" ? MarkType.Present : MarkType.Absent);
					}
					break;
				case DayOfWeek.Thursday:
					currentRecord.Thursday.Pattern = GetPattern(DateTime.Parse(date).DayOfWeek, currentPupilPattern);
					currentRecord.Thursday.EventDate = date;
					if(am)
					{
						currentRecord.Thursday.AM = (mark == "/" || mark == "\\" ? MarkType.Present : MarkType.Absent);
					}
					else
					{
						currentRecord.Thursday.PM = (mark == "/" || mark == "\\" ? MarkType.Present : MarkType.Absent);
					}
					break;
				case DayOfWeek.Friday:
					currentRecord.Friday.Pattern = GetPattern(DateTime.Parse(date).DayOfWeek, currentPupilPattern);
					currentRecord.Friday.EventDate = date;
					if(am)
					{
						currentRecord.Friday.AM = (mark == "/" || mark == "\\" ? MarkType.Present : MarkType.Absent);
					}
					else
					{
						currentRecord.Friday.PM = (mark == "/" || mark == "\\" ? MarkType.Present : MarkType.Absent);
					}
					break;
			}

			// The record is always re-added, even when the date fell on a weekend and no day was
			// changed.
			importedSimsRecords.Add(currentRecord);
		}

		/// <summary>
		/// Expects five comma-separated entries in Monday-to-Friday order, each carrying its day
		/// tag, and returns the text before the tag, trimmed. Example: for "School Meal (Mon),Home
		/// (Tue),..." and Tuesday, entry 1 is "Home (Tue)", which gives "Home".
		/// </summary>
		private string GetPattern(DayOfWeek dw, string pattern)
		{
			string returnVal = "";
			string[] days = new string[5];
			days = pattern.Split(new char[] {','});
			try
			{
				switch(dw)
				{
					case DayOfWeek.Monday:
						if(days[0].IndexOf("(Mon)") == -1)
						{
							throw new ApplicationException("Wrong day range");
						}
						returnVal = days[0].Substring(0,days[0].IndexOf("(Mon)"));
						break;
					case DayOfWeek.Tuesday:
						if(days[1].IndexOf("(Tue)") == -1)
						{
							throw new ApplicationException("Wrong day range");
						}
						returnVal = days[1].Substring(0,days[1].IndexOf("(Tue)"));
						break;
					case DayOfWeek.Wednesday:
						if(days[2].IndexOf("(Wed)") == -1)
						{
							throw new ApplicationException("Wrong day range");
						}
						returnVal = days[2].Substring(0,days[2].IndexOf("(Wed)"));
						break;
					case DayOfWeek.Thursday:
						if(days[3].IndexOf("(Thu)") == -1)
						{
							throw new ApplicationException("Wrong day range");
						}
						returnVal = days[3].Substring(0,days[3].IndexOf("(Thu)"));
						break;
					case DayOfWeek.Friday:
						if(days[4].IndexOf("(Fri)") == -1)
						{
							throw new ApplicationException("Wrong day range");
						}
						returnVal = days[4].Substring(0,days[4].IndexOf("(Fri)"));
						break;
				}
			}
			catch(Exception e)
			{
				// A missing tag or a pattern with too few entries ends here; the error is logged
				// and noted with ": pattern", but the import continues and the result is empty.
				LogFile.AddLog(e);
				importMessages.Add(e.Message + ": pattern");
			}
            // An empty result maps to meal type 0 in MashData.
            return returnVal.Trim();
        }

		/// <summary>
		/// Each pupil gets five events in Monday-to-Friday order, including days that had no rows.
		/// </summary>
		private void ConvertSIMSToAltaNix()
		{
			foreach(AttWeek aw in importedSimsRecords)
			{
				AttendanceRecord monday = MashData(aw.Monday);
				AttendanceRecord tuesday =  MashData(aw.Tuesday);
				AttendanceRecord wednesday = MashData(aw.Wednesday);
				AttendanceRecord thursday = MashData(aw.Thursday);
				AttendanceRecord friday = MashData(aw.Friday);

				bool found = false;
				DinerAttendance currentAttRec = new DinerAttendance();
				foreach(DinerAttendance da in importedRecords)
				{
					if(da.DinerID == aw.PupilID)
					{
						currentAttRec = da;
						found = true;
					}
				}
				// DinerAttendance is a struct, but MealEvents is a shared list, so events added
				// through the copy reach that list; removing and re-adding only moves an existing
				// entry to the end.
				if(found)
				{
					// remove the old one
					importedRecords.Remove(currentAttRec);
				}
				else
				{
					// create the new one
					currentAttRec = new DinerAttendance();
					currentAttRec.DinerID = aw.PupilID;
					// DinerName is "First Last" while SortBy is "Last First", so sorting on SortBy
					// orders diners by surname.
					currentAttRec.DinerName = aw.PupilFirstName + " " + aw.PupilLastName;
					currentAttRec.DinerYearGroup = aw.YearGroup;
					currentAttRec.DinerRegistrationGroup = aw.RegGroup;
					currentAttRec.MealEvents = new ArrayList();
					currentAttRec.SortBy = aw.PupilLastName + " " + aw.PupilFirstName;
				}

				currentAttRec.MealEvents.Add(monday);
				currentAttRec.MealEvents.Add(tuesday);
				currentAttRec.MealEvents.Add(wednesday);
				currentAttRec.MealEvents.Add(thursday);
				currentAttRec.MealEvents.Add(friday);

				importedRecords.Add(currentAttRec);
			}
		}

		/// <summary>
		/// Scores one day: the meal type comes from the pattern text, Attended from the marks, and
		/// the confidence adds am_level and pm_level for each half-day that has a mark.
		/// </summary>
		private AttendanceRecord MashData(AttDay day)
		{
			// retrieve the mapping from the config file.
			Configuration.AttendanceMapping attMap = Configuration.Attendance.GetAttendanceMapping();
			int[] levels = Configuration.Attendance.GetHeuristicLevels();
			int am_level = levels[2];
			int pm_level = levels[3];

			AttendanceRecord returnVal = new AttendanceRecord();
			returnVal.AttendanceDate = day.EventDate;
			// Only these six exact texts map to IDs; any other text, including the empty pattern
			// of a day with no rows, gives meal type 0.
			switch(day.Pattern)
			{
				case "Home":
					returnVal.MealType = attMap.homeID;
					break;
				case "School Meal":
					returnVal.MealType = attMap.schoolMealID;
					break;
				case "Packed Lunch":
					returnVal.MealType = attMap.packedLunchID;
					break;
				case "Absent":
					returnVal.MealType = attMap.absentID;
					break;
				case "Other School":
					returnVal.MealType = attMap.otherSchoolID;
					break;
				case "Cash Cafeteria":
					returnVal.MealType = attMap.cashCafeteriaID;
					break;
				default:
					returnVal.MealType = 0;
					break;
			}
			// Taken together, these branches make Attended follow the PM mark whenever it is known
			// and the AM mark otherwise; when both are Unknown it is false.
			if(day.AM == MarkType.Present && day.PM == MarkType.Present)
			{
				// highest level.
				returnVal.Attended = true;
			}
			else if(day.AM == MarkType.Absent && day.PM == MarkType.Present)
			{
				// we think you attended.
				returnVal.Attended = true;
			}
			else if(day.AM == MarkType.Present && day.PM == MarkType.Absent)
			{
				// we think you didn't attend.
				returnVal.Attended = false;
			}
			else if(day.AM == MarkType.Absent && day.PM == MarkType.Absent)
			{
				// lowest level.
				returnVal.Attended = false;
			}
			else if(day.AM == MarkType.Unknown)
			{
				returnVal.Attended = (day.PM == MarkType.Present);
			}
			else if(day.PM == MarkType.Unknown)
			{
				returnVal.Attended = (day.AM == MarkType.Present);
			}
			else
			{
				// just in case
				returnVal.Attended = false;
			}

			// Example: with am_level 30 and pm_level 40, a day with both marks scores 70, a
			// PM-only day scores 40, and a day with no rows scores 0.
			if(day.AM == MarkType.Present || day.AM == MarkType.Absent)
			{
				returnVal.AttendenceConfidenceLevel += am_level;
			}
			if(day.PM == MarkType.Present || day.PM == MarkType.Absent)
			{
				returnVal.AttendenceConfidenceLevel += pm_level;
			}

			// we totally trust our results - but this is a base level can be used to compare with the other option.
			returnVal.ConfidenceLevelOfOurSelectedResult = 100;

			// SourcedFrom is never set, so it keeps its default value, Agent.
			return returnVal;
		}

		/// <summary>
		/// Builds the /PARAMS switch as an XML block that uses single quotes, so it fits inside the
		/// argument's double quotes. EffectiveDate is wc at midnight, and the mark date range runs
		/// from wc to wc plus four days at 23:59:59, so a Monday wc covers that Monday to Friday.
		/// </summary>
		private string GenerateParams()
		{
			string ret = "/PARAMS:\"";

			ret += "<?xml version='1.0' encoding='us-ascii'?><ReportParameters>";
			ret += "<Parameter id='EffectiveDate' subreportfilter='FALSE' bypass='FALSE'><Name>EffectiveDate</Name><Type>Date</Type><Values><Date>" + this.wc.ToString("yyyy-MM-dd") + " 00:00:00</Date></Values></Parameter>";
			ret += "<Parameter id='MVZPZgs8GtI4BEQCC9bxLA==' subreportfilter='True'><Name>Mark date</Name><Type>DateRange</Type><PromptText>Mark date is between</PromptText><Values>" +
				   "<DateRange><Start>" + this.wc.ToString("yyyy-MM-dd") + "T00:00:00</Start><End>" + this.wc.AddDays(4).ToString("yyyy-MM-dd") + "T23:59:59</End></DateRange>" +
				   "</Values></Parameter>";
			
			ret += "</ReportParameters>";
			ret += "\"";

			return ret;
		}
	}
}
