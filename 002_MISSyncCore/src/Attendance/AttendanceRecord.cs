/*
 * One diner's attendance and meal type for one date, plus the confidence scores merging compares.
 */
namespace MISSyncCore.Attendance
{
	public struct AttendanceRecord
	{
		public string AttendanceDate;
		public bool Attended;
		public int MealType;
		public AltaNixSource SourcedFrom;
		public int AttendenceConfidenceLevel;
		public double ConfidenceLevelOfOurSelectedResult;
	}
}
