/*
 * A diner's identity and groups with an ArrayList of AttendanceRecord values in MealEvents, the
 * diner kinds an import can target, and where an attendance value came from.
 */
using System.Collections;

namespace MISSyncCore.Attendance
{
	public enum DinerTypes
	{
		NotSet = 0,
		Pupil = 1,
		Staff = 2,
		Visitor = 3,
		Other = 4,
		Preadmission = 5
	}

	public struct DinerAttendance
	{
		public string DinerID;
		public string DinerName;
		public string SortBy;
		public string DinerYearGroup;
		public string DinerRegistrationGroup;
		public System.Collections.ArrayList MealEvents;
	}

	public enum AltaNixSource
	{
		Agent = 0,
		Manual = 1,
		ToolPrediction = 2,
		ToolChangedPrediction = 3
	}
}
