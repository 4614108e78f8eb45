/*
 * Helpers that fetch the group filter list from the attendance web service and deep-copy lists of
 * diner attendance.
 */
using System;
using System.Collections;
using MISSyncCore.Configuration;

namespace MISSyncCore.Attendance
{
	public class Utils
	{
		public Utils()
		{
		}
		
		/// <summary>
		/// Always returns a non-empty array: any failure, including a null or empty reply, is
		/// logged and replaced by {"All"}, the value that ImportSims treats as no filter.
		/// </summary>
		public static string[] GetClassFilterList()
		{
			string[] ret = {"All"};

			try
			{
				webServiceCedentials ws = Configuration.Security.GetWebServiceCredentials();
				// connect to the web service.
				ret = Configuration.WebService.ConnectToAttendanceWebService().GetRegGroupList(ws.username, ws.password, ws.orgid);
				if(ret == null || ret.Length == 0)
				{
					throw new ApplicationException("No filter list was returned");
				}
			}
			catch(Exception e)
			{
				ret = new string[]{"All"};
				LogFile.AddLog(e);
			}

			return ret;
		}

		/// <summary>
		/// Copies each DinerAttendance and each of its AttendanceRecord values into new lists, so
		/// the copy's MealEvents can be changed without affecting the originals. Every item must be
		/// a DinerAttendance with a non-null MealEvents, or the loops throw.
		/// </summary>
		public static ArrayList DeepCopyDinerAttendance(ArrayList dataToCopy)
		{
			ArrayList returnVal = new ArrayList();
			foreach(DinerAttendance curDA in dataToCopy)
			{
				DinerAttendance newDa = new DinerAttendance();
				newDa.DinerID				= curDA.DinerID;
				newDa.DinerName				= curDA.DinerName;
				newDa.SortBy				= curDA.SortBy;
				newDa.DinerRegistrationGroup= curDA.DinerRegistrationGroup;
				newDa.DinerYearGroup		= curDA.DinerYearGroup;
				newDa.MealEvents = new ArrayList();
				foreach(AttendanceRecord curAR in curDA.MealEvents)
				{
					AttendanceRecord newAr = new AttendanceRecord();
					newAr.AttendanceDate					= curAR.AttendanceDate;
					newAr.Attended							= curAR.Attended;
					newAr.AttendenceConfidenceLevel			= curAR.AttendenceConfidenceLevel;
					newAr.ConfidenceLevelOfOurSelectedResult = curAR.ConfidenceLevelOfOurSelectedResult;
					newAr.MealType							= curAR.MealType;
					newAr.SourcedFrom						= curAR.SourcedFrom;
					newDa.MealEvents.Add(newAr);
				}
				returnVal.Add(newDa);
			}
			return returnVal;
		}
	}
}
