/*
 * Shared configuration types: enums for MIS systems, data sources, diner types, modules, import
 * modes and connection test results, and structs for field mappings, attendance meal-type IDs, web
 * service and proxy credentials, and database connection details.
 */
using System.Xml.Serialization;
using Microsoft.Win32;


namespace MISSyncCore.Configuration
{
	/// <summary>
	/// The values are powers of two, so systems can be tested as flags.
	/// </summary>
	public enum MisSystems
	{
		/// <summary>
		/// None is 0, so it matches no flag test; Other and SIMS take 1 and 2 from implicit
		/// numbering.
		/// </summary>
		None,
		Other,
		SIMS,
		ISAMS = 4,
		EMS = 8
	}

	public enum DataSource
	{
		NotGiven,
		MisSyncImportCSV,
		MisSyncImportXLS,
		MisSyncImportXML,
		MisSyncImportSIMS
	}

	/// <summary>
	/// Numbered from pupil = 0, one below Attendance.DinerTypes, where NotSet is 0 and Pupil is 1;
	/// converting between the two by number shifts the type.
	/// </summary>
	public enum DinerTypes
	{
		pupil = 0,
		staff = 1,
		visitor = 2,
		other = 3,
		preadmission = 4
	}

	public struct MappedField
	{
		public string name;
		public string displayName;
		public int fieldSize;
		public string padWith;
		public int maxFieldSize;
		public string trueFlag;
		public string falseFlag;
		public string dateFormat;
		public bool required;
		public bool replaceAMP;
		public string maleFlag;
		public string femaleFlag;
		public bool excludeFromExport;
	}

	/// <summary>
	/// File-level settings for an import mapping, followed by one MappedField per diner field the
	/// mapping can fill.
	/// </summary>
	public struct Mapping
	{
		public string			mappingName;
		public string			mappingExt;
		public char				mappingColumnSeparator;
		public importType		openAs;
		public string			postProcess;
		public string			preProcess;
		public int				headerLineOn;
		public string			xmlDocTag;
		public string			xmlRecTag;

		public MappedField		ppAdmissionNumber;
		public MappedField		ppApartment;
		public MappedField		ppChosenName;
		public MappedField		ppCounty;
		public MappedField		ppDateOfBirth;
		public MappedField		ppDiet;
		public MappedField		ppDistrict;
		public MappedField		ppEthnicity;
		public MappedField		ppfree_meal;
		public MappedField		ppfree_meal_start;
		public MappedField		ppfree_meal_end;
		public MappedField		ppGender;
		public MappedField		ppgroup_code;
		public MappedField		ppgroup_code1;
		public MappedField		ppHouseName;
		public MappedField		ppHouseNumber;
		public MappedField		ppMeal;
		public MappedField		ppPostcode;
		public MappedField		ppRecoup;
		public MappedField		ppRegGroup;
		public MappedField		ppReligion;
		public MappedField		ppSalutation;
		public MappedField		ppStreet;
		public MappedField		ppSurname;
		public MappedField		ppTown;
		public MappedField		ppUPN;
		public MappedField		ppWeeklyMealPattern;
		public MappedField		ppMISID;
		public MappedField		ppContactEmail;
		public MappedField		ppContactMobile;
		public MappedField		ppFSMTransitionalProtection;
	}

	public struct SimsConnectDatabase
	{
		public string			FriendlyName;
		public string			Server;
		public string			DatabaseName;
		public string			DatabaseMode;
	}

	/// <summary>
	/// None is 0, and each of the other modules is a distinct bit.
	/// </summary>
	public enum ModuleIds
	{
		None = 0,
		AttendanceImport = 1,
		RollImport = 2,
		PreadImport = 4
	}

	/// <summary>
	/// ImportSims.MashData reads the six ID fields to turn a day's meal pattern text into a meal
	/// type.
	/// </summary>
	public struct AttendanceMapping
	{
		public int		schoolMealID;
		public string	schoolMealName;
		public int		packedLunchID;
		public string	packedLunchName;
		public int		homeID;
		public string	homeName;
		public int		absentID;
		public string	absentName;
		public int		otherSchoolID;
		public string	otherSchoolName;
		public int		cashCafeteriaID;
		public string	cashCafeteriaName;
	}

	/// <summary>
	/// How a mapping opens its data file; config.xml stores the value's name.
	/// </summary>
	public enum importType
	{
		xml,
		csv,
		xls,
		other
	}

	/// <summary>
	/// Utils.GetClassFilterList passes username, password and orgid to the attendance web service.
	/// </summary>
	public struct webServiceCedentials
	{
		public string username;
		public string password;
		public string orgid;
		public string notifyEmail;
		public bool autoEmail;
		public bool manualEmail;
		public proxyCredentials proxySettings;
	}

	public struct proxyCredentials
	{
		public bool useProxy;
		public bool useIESettings;
		public string proxyUsername;
		public string proxyPassword;
		public string proxyAddress;
		public string proxyPort;
	}

	public struct StaffAttendanceMapping
	{
		public int		staffMealID;
		public string	staffMealName;
		public int		staffFreeMealID;
		public string	staffFreeMealName;
	}

	/// <summary>
	/// What Sims.TestSimsConnection found.
	/// </summary>
	public enum simsConnectionTestResults
	{
		loginSuccessful,
		badSimsPath,
		platformNotSupported,
		trustedAuthenticationNotAccepted,
		badUsernameOrPassword,
		unknownFailure
	}
}
