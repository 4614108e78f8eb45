/*
 * Combines two lists of DinerAttendance, altaNixData and misData, into one, matching diners by
 * DinerID and their events by the exact AttendanceDate string. For matched events, attendance
 * comes from the side with the higher confidence, the meal type comes from altaNixData when its
 * confidence reaches a configured threshold, and a combined score records how far the two sides
 * agreed. Diners and events found on only one side are passed through unchanged, and the count of
 * each outcome is logged and added to mergeMessages.
 */
using System;
using System.Collections;

namespace MISSyncCore.Attendance
{
	public class Merge
	{
		public static ArrayList MergeLists(ArrayList altaNixData, ArrayList misData, ref ArrayList mergeMessages)
		{
			int mergedRecords = 0;
			int missingMisRecords = 0;
			int missingAltaNixRecords = 0;

			// Null or empty inputs return early: if both are empty a new empty list comes back,
			// and if only one is empty the other list itself is returned, not a copy, with nothing
			// logged.
			if((altaNixData == null || altaNixData.Count == 0) && (misData == null || misData.Count == 0))
			{
				return new ArrayList();
			}

			if(altaNixData == null || altaNixData.Count == 0)
			{
				return misData;
			}

			if(misData == null || misData.Count == 0)
			{
				return altaNixData;
			}

			LogFile.AddLog("Starting data merge.", LogFile.LogLevel.Info);
			mergeMessages.Add("Starting data merge.");

			ArrayList ret = new ArrayList();
			DinerAttendance currentPupil;

			// get the right common heuristic levels.
			int[] heuristicLevels = Configuration.Attendance.GetHeuristicLevels();
			// GetHeuristicLevels must return at least five entries; index 4 is the threshold for
			// taking the meal type from altaNixData.
			int commonHeuristicThreshold = heuristicLevels[4];

			foreach(DinerAttendance currentPupilFromPPAgent in altaNixData)
			{
				bool found = false;
				foreach(DinerAttendance currentPupilFromMisAgent in misData)
				{
					// Every misData diner with this id is merged, so a duplicated id produces two
					// merged entries and is counted twice.
					if(currentPupilFromPPAgent.DinerID == currentPupilFromMisAgent.DinerID)
					{
						found = true;
						mergedRecords ++;

						// create a new pupil to layer the data onto.
						currentPupil = new DinerAttendance();
						currentPupil.DinerID = currentPupilFromPPAgent.DinerID;
						currentPupil.DinerName = currentPupilFromPPAgent.DinerName;
						currentPupil.SortBy = currentPupilFromPPAgent.SortBy;
						currentPupil.DinerRegistrationGroup = currentPupilFromPPAgent.DinerRegistrationGroup;
						currentPupil.DinerYearGroup = currentPupilFromPPAgent.DinerYearGroup;
						// The merged diner takes its identity and groups from altaNixData and gets
						// a fresh MealEvents list.
						currentPupil.MealEvents = new ArrayList();

						// find & compare the date ins both pupils.
						// we need 2 loops to get the mealEvents in the right order.
						foreach(AttendanceRecord currentDateFromPPAgent in currentPupilFromPPAgent.MealEvents)
						{
							// altaNixData events are placed first, in their own order; the second
							// loop appends the dates that exist only in misData after them.
							bool foundAMatch = false;
							AttendanceRecord newRecord = new AttendanceRecord();
							// create a new att rec to layer the data onto.
							newRecord.AttendanceDate = currentDateFromPPAgent.AttendanceDate;
							// compare data
							foreach(AttendanceRecord currentDateFromMisAgent in currentPupilFromMisAgent.MealEvents)
							{
								// Dates are compared as strings, so both sides must use the same
								// format. Each misData event with the same date adds its own
								// merged record.
								if(currentDateFromPPAgent.AttendanceDate == currentDateFromMisAgent.AttendanceDate)
								{
									// got a match.
									if(currentDateFromPPAgent.AttendenceConfidenceLevel >= currentDateFromMisAgent.AttendenceConfidenceLevel)
									{
										newRecord.Attended				= currentDateFromPPAgent.Attended;
										newRecord.AttendenceConfidenceLevel = currentDateFromPPAgent.AttendenceConfidenceLevel;
										if(currentDateFromPPAgent.Attended == currentDateFromMisAgent.Attended)
										{
											newRecord.ConfidenceLevelOfOurSelectedResult = (currentDateFromPPAgent.AttendenceConfidenceLevel + currentDateFromMisAgent.AttendenceConfidenceLevel)*2.25;
										}
										else
										{
											newRecord.ConfidenceLevelOfOurSelectedResult = (currentDateFromPPAgent.AttendenceConfidenceLevel - currentDateFromMisAgent.AttendenceConfidenceLevel)*2.25;
										}
									}
									else
									{
										newRecord.Attended				= currentDateFromMisAgent.Attended;
										newRecord.AttendenceConfidenceLevel = currentDateFromMisAgent.AttendenceConfidenceLevel;
										if(currentDateFromPPAgent.Attended == currentDateFromMisAgent.Attended)
										{
											newRecord.ConfidenceLevelOfOurSelectedResult = (currentDateFromPPAgent.AttendenceConfidenceLevel + currentDateFromMisAgent.AttendenceConfidenceLevel)*2.25;
										}
										else
										{
											newRecord.ConfidenceLevelOfOurSelectedResult = (currentDateFromMisAgent.AttendenceConfidenceLevel - currentDateFromPPAgent.AttendenceConfidenceLevel)*2.25;
										}
									}
									// use the common heuristic to check the meal type.
									if(currentDateFromPPAgent.AttendenceConfidenceLevel >= commonHeuristicThreshold)
									{
										newRecord.MealType				= currentDateFromPPAgent.MealType;
										if(currentDateFromPPAgent.MealType == currentDateFromMisAgent.MealType)
										{
											newRecord.ConfidenceLevelOfOurSelectedResult += (currentDateFromPPAgent.AttendenceConfidenceLevel + currentDateFromMisAgent.AttendenceConfidenceLevel)*2.25;
										}
										else
										{
											newRecord.ConfidenceLevelOfOurSelectedResult += (currentDateFromPPAgent.AttendenceConfidenceLevel - currentDateFromMisAgent.AttendenceConfidenceLevel)*2.25;
										}
									}
									else
									{
										newRecord.MealType				= currentDateFromMisAgent.MealType;
										if(currentDateFromPPAgent.MealType == currentDateFromMisAgent.MealType)
										{
											newRecord.ConfidenceLevelOfOurSelectedResult += (currentDateFromPPAgent.AttendenceConfidenceLevel + currentDateFromMisAgent.AttendenceConfidenceLevel)*2.25;
										}
										else
										{
											newRecord.ConfidenceLevelOfOurSelectedResult += (currentDateFromMisAgent.AttendenceConfidenceLevel - currentDateFromPPAgent.AttendenceConfidenceLevel)*2.25;
										}
									}
									foundAMatch = true;
									// The merged record's SourcedFrom is not set, so it is Agent.
									currentPupil.MealEvents.Add(newRecord);
								}
							}
							// When misData has no event on that date, the altaNixData event is
							// kept as it is.
							if(!foundAMatch)
							{
								// use what we have.
								currentPupil.MealEvents.Add(currentDateFromPPAgent);
							}
						}
						foreach(AttendanceRecord currentDateFromMisAgent in currentPupilFromMisAgent.MealEvents)
						{
							bool foundAMatch = false;
							// find & compare the date ins both pupils.
							foreach(AttendanceRecord addedDate in currentPupil.MealEvents)
							{
								// Dates are checked against everything already added, so a misData
								// date that was merged is not added twice.
								if(currentDateFromMisAgent.AttendanceDate == addedDate.AttendanceDate)
								{
									// got a match.
									foundAMatch = true;
								}
							}
							if(!foundAMatch)
							{
								currentPupil.MealEvents.Add(currentDateFromMisAgent);
							}
						}
						ret.Add(currentPupil);
					}
				}
				// if no data is present in the other we'll just use this.
				if(!found)
				{
					// missingAltaNixRecords counts altaNixData diners with no misData match, as
					// its summary message says; the diner is passed through as a struct copy that
					// shares its MealEvents list with the input.
					missingAltaNixRecords ++;
					LogFile.AddLog("MIS gave no attendance data for " + Convert.ToString((currentPupilFromPPAgent.DinerName == null || currentPupilFromPPAgent.DinerName == "" ? currentPupilFromPPAgent.DinerID : currentPupilFromPPAgent.DinerName)) + ".", LogFile.LogLevel.Warning);
					mergeMessages.Add("MIS gave no attendance data for " + Convert.ToString((currentPupilFromPPAgent.DinerName == null || currentPupilFromPPAgent.DinerName == "" ? currentPupilFromPPAgent.DinerID : currentPupilFromPPAgent.DinerName)) + ".");
					ret.Add(currentPupilFromPPAgent);
				}
			}

			// get records that were in Mis, but not in altaNix.
			foreach(DinerAttendance currentPupilFromMisAgent in misData)
			{
				// misData diners whose id appears nowhere in the result are appended last and
				// counted in missingMisRecords.
				bool found = false;
				foreach(DinerAttendance pupil in ret)
				{
					if(pupil.DinerID == currentPupilFromMisAgent.DinerID)
					{
						found = true;
					}
				}
				if(!found)
				{
					missingMisRecords ++;
					LogFile.AddLog("The AltaNix data didn't contain attendance data for " + Convert.ToString((currentPupilFromMisAgent.DinerName == null || currentPupilFromMisAgent.DinerName == "" ? currentPupilFromMisAgent.DinerID : currentPupilFromMisAgent.DinerName)) + ". Please check that the diner exists in AltaNix and that they have meal patterns.", LogFile.LogLevel.Warning);
					mergeMessages.Add("The AltaNix data didn't contain attendance data for " + Convert.ToString((currentPupilFromMisAgent.DinerName == null || currentPupilFromMisAgent.DinerName == "" ? currentPupilFromMisAgent.DinerID : currentPupilFromMisAgent.DinerName)) + ". Please check that the diner exists in AltaNix and that they have meal patterns.");
					ret.Add(currentPupilFromMisAgent);
				}
			}

			LogFile.AddLog("Merged " + mergedRecords + " records,", LogFile.LogLevel.Info);
			LogFile.AddLog("MIS data was missing " + missingAltaNixRecords + " records,", LogFile.LogLevel.Info);
			LogFile.AddLog("AltaNix data was missing " + missingMisRecords + " records.", LogFile.LogLevel.Info);

			mergeMessages.Add("Merged " + mergedRecords + " records,");
			mergeMessages.Add("MIS data was missing " + missingAltaNixRecords + " records,");
			mergeMessages.Add("AltaNix data was missing " + missingMisRecords + " records.");

			return ret;
		}

	}
}
