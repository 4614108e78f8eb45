/*
 * Holds process-wide static settings: the data folder location, the web service base URL, the
 * client version and the update tag. The settings, password, data-list, temp and log paths are
 * rebuilt from AppDataFilesLocation on every read, so changing that one value redirects all of
 * them. Until it is set, each path starts with a backslash and resolves against the root of the
 * current drive. The file also defines small holders for sims credentials, output list entries and
 * text/value pairs.
 */
using System;

namespace MISSyncCore.Configuration
{
    public class Constants
    {
        #region Constants and Readonly
        private const string WSURLDefault = "https://www.altanix.example/MISWS/";
        private static string appDataFilesLocation = "";
        private static string staffTemplateFile = AppDomain.CurrentDomain.BaseDirectory + @"\Template.xls";
        private const string userAgent = "MIS:Sync";
        #endregion
        #region Variables
        /// <summary>
        /// Null means no override, and the wsurl getter then falls back to the default base URL.
        /// </summary>
        private static string WSURL = null;
        private static string autoUpdateAppTag;
        private static Version misSyncClientVersion;
        #endregion
        #region Properties
        public static string AutoUpdateAppTag
        {
            get { return autoUpdateAppTag; }
            set { autoUpdateAppTag = value; }
        }

        /// <summary>
        /// Null or empty falls back to the default in both the getter and the setter, so the getter
        /// never returns an empty string. The value is used as a prefix, for example base +
        /// "SecurityMethods.asmx" in Etc, so it needs a trailing slash.
        /// </summary>
        public static string wsurl
        {
            get
            {
                if (WSURL != null && WSURL != "")
                    return WSURL;
                return WSURLDefault;
            }
            set
            {
                if (value == null || value == "")
                    WSURL = WSURLDefault;
                else
                    WSURL = value;
            }
        }

        /// <summary>
        /// With AppDataFilesLocation set to D:\Data this gives D:\Data\staff.xml. A location that
        /// already ends in a backslash produces a doubled separator.
        /// </summary>
        public static string StaffFileLocation
        {
            get { return Constants.appDataFilesLocation + @"\staff.xml"; }
        }

        public static string VisitorsFileLocation
        {
            get { return Constants.appDataFilesLocation + @"\visitors.xml"; }
        }

        public static string OthersFileLocation
        {
            get { return Constants.appDataFilesLocation + @"\others.xml"; }
        }

        public static string PreadFileLocation
        {
            get { return Constants.appDataFilesLocation + @"\preadmissions.xml"; }
        }

        public static string StaffTemplateFile
        {
            get { return Constants.staffTemplateFile; }
        }

        /// <summary>
        /// Reassigned by SaveConfigLocationToRegistry, and every path property here reads it again
        /// on each access.
        /// </summary>
        public static string AppDataFilesLocation
        {
            get { return Constants.appDataFilesLocation; }
            set { Constants.appDataFilesLocation = value; } 
        }

        public static string ConfigFile
        {
            get { return Constants.appDataFilesLocation + @"\config.xml"; }
        }

        public static string PasswdFile
        {
            get { return Constants.appDataFilesLocation + @"\passwd"; }
        }

        /// <summary>
        /// TempPath and LogFilePath end with a backslash so a file name can be appended directly.
        /// </summary>
        public static string TempPath
        {
            get { return Constants.appDataFilesLocation + @"\Temp\"; }
        }

        public static string LogFilePath
        {
            get { return Constants.appDataFilesLocation + @"\Logs\"; }
        }

        public static string UserAgent
        {
            get
            {
                return userAgent + "(" + MISSyncClientVerion + ")"
                    + "(" + Security.GetWebServiceCredentials().orgid + ")";
            }
        }

        public static System.Version MISSyncClientVerion
        {
            get { return Constants.misSyncClientVersion; }
            set { Constants.misSyncClientVersion = value; }
        }

        /// <summary>
        /// Core library version
        /// </summary>
        public static System.Version MISSyncCoreVerion
        {
            get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version; }
        }
        #endregion
    }



    /// <summary>
    /// Holds login, report and database settings for the sims side. As a struct it is copied on
    /// assignment, so changes made to a copy do not reach the original.
    /// </summary>
    public struct simsCredentials
    {
        public string username;
        public string password;
        public string installationPath;
        public string mappingToUse;
        public string reportName;
        public string parentReportName;
        public string preadReportName;
        public string phonesReportName;
        public string currentReportVersion;
        public string activeDatabase;
        public bool useTrustedLogin;
        public string serverName;
        public string databaseName;
        /// <summary>
        /// Returns the installation directory if it exists, otherwise an empty string.
        /// </summary>
        public string SimsAPIPath
        {
            get
            {
                if (System.IO.Directory.Exists(installationPath))
                    return installationPath;
                else
                    return "";
            }
        }
    }

    /// <summary>
    /// Pairs a path with an index, both fixed by the constructor and read-only afterwards.
    /// </summary>
    public class OutputList
    {
        private string path;
        private string index;

        public string Path
        {
            get { return path; }
        }

        public string Index
        {
            get { return index; }
        }

        public OutputList(string path, string index)
        {
            this.path = path;
            this.index = index;
        }
    }

    public class ListItem 
    {
        private string txt;
        private string val;

        public ListItem(string Text, string Value)
        {
            this.txt = Text;
            this.val = Value;
        }

        public string Text
        {
            get { return txt; }
            set { txt = value; }
        }

        public string Value
        {
            get { return val; }
            set { val = value; }
        }

        /// <summary>
        /// Returns Text, so anything that formats an item with ToString shows the text while Value
        /// stays available.
        /// </summary>
        public override string ToString()
        {
            return txt;
        }
    }

}
