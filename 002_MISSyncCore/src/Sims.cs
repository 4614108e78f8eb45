/*
 * Installs report definitions into an external reporting system by running its
 * CommandReportImporter.exe, tests logins with its CommandReporter.exe, and keeps the related
 * settings under /config/sims in the XML file at Constants.ConfigFile. A report comes from one of
 * two places: a bundled .rptdef plus ReportData.xml next to the executable when the login is
 * local, or a web-service ReportContainer, whose field definitions are turned into a Mapping
 * before the import. Only when the importer's console output contains the success phrase are the
 * old mapping replaced and the version, report names and mapping name written back.
 * GetSimsCredentials supplies the login and path data for each install and is rebuilt from the
 * config file and Security on every call. Two static fields hold credentials entered for local
 * logins.
 */
using System;
using System.Xml;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using MISSyncCore;
using MISSyncCore.TALVORIA;
using MISSyncCore.SecWS;
using MISSyncCore.AttWS;
using WS = MISSyncCore.TALVORIA.ImportMethods;

namespace MISSyncCore
{
    namespace Configuration
    {
        /// <summary>
        /// A static-only class: its only state is the two credential fields below plus what it
        /// reads from and writes to the config file on disk.
        /// </summary>
        public class Sims
        {
            /// <summary>
            /// Credentials held in memory for the life of the process, set by
            /// SaveLocalSimsCredentials and never written to the config file. GetSimsCredentials
            /// uses them whenever the login is local or a user name has been set here.
            /// </summary>
            private static string tempSimsUserName = "";
            private static string tempSimsPassword = "";

            #region "Installing Reports"

            [DllImport("kernel32")]
            private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
            /// <summary>
            /// Reads one key from an INI file into retVal and writes the default instead when the
            /// file, section or key is absent. ScanIniFile relies on that default being an empty
            /// string.
            /// </summary>
            [DllImport("kernel32")]
            private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

            /// <summary>
            /// Returns an empty string on success or a message for the user. With a local login it
            /// installs the report shipped beside the executable; otherwise it defers to
            /// DownloadSimsReportFromPP.
            /// </summary>
            public static string UpdateSimsReport()
            {
                if (Security.LoginIsLocal)
                {
                    try
                    {
                        // Only the report definition is checked up front. A missing ReportData.xml
                        // surfaces later as an exception from Load, which the catch turns into the
                        // generic failure message.
                        if(!File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\AltaNix.rptdef"))
                        {
                            LogFile.AddLog("Need to install the SIMS report but cannot find the local report to install.", LogFile.LogLevel.Warning);
                            return "Need to install the SIMS report but cannot find the local report to install.";
                        }
                        // Success is judged only by the importer's console output containing this
                        // phrase, with IndexOf required to be above 0. Any other output, including
                        // empty output, goes to the else branch.
                        if (InstallSimsReport(Path.GetDirectoryName(Application.ExecutablePath) + "\\AltaNix.rptdef").IndexOf("Report Definition Successfully Imported") > 0)
                        {
                            //Report was installed correctly, now need to load the metadata file
                            XmlDocument doc = new XmlDocument();
                            doc.Load(Path.GetDirectoryName(Application.ExecutablePath) + "\\ReportData.xml");
                            // Each SelectSingleNode here returns null when its element is missing,
                            // so reading InnerText throws and the whole update reports the generic
                            // failure. ReportData.xml must therefore carry all four names and the
                            // mapping element.
                            string reportName = doc.SelectSingleNode("reports/report/reportname").InnerText;
                            string parentReportName = doc.SelectSingleNode("reports/report/parentreportname").InnerText;
                            string preadReportName = doc.SelectSingleNode("reports/report/preadmissionreportname").InnerText;
                            string phonesReportName = doc.SelectSingleNode("reports/report/phonesreportnameinsims").InnerText;
                            XmlNode mapNode = doc.SelectSingleNode("reports/report/mapping/importtype");
                            // The name attribute of importtype is both the key of the mapping to
                            // replace and the mapping name stored in config, so the old and new
                            // mappings share one name.
                            string importTypeName = mapNode.Attributes["name"].Value;
                            // Deleting before saving keeps a single mapping under this name. A
                            // failed delete throws before anything else is written, although the
                            // report has already been imported by then.
                            if (!Mappings.DeleteMapping(importTypeName))
                            {
                                throw new System.ApplicationException("Could not delete old mapping.");
                            }
                            // LoadMapping parses the importtype node, and its mappingName is then
                            // overwritten so it always matches the attribute used for the delete.
                            Mapping newMapping = Mappings.LoadMapping(mapNode);
                            newMapping.mappingName = importTypeName;
                            Mappings.SaveNewMapping(newMapping);
                            SaveMappingNameToUse(importTypeName);
                            // Records -1 as the version of a locally installed report.
                            // GetSimsCredentials reads this back as currentReportVersion, and
                            // DownloadSimsReportFromPP sends it as the current version on any
                            // later request.
                            SaveReportVersionToConfig(-1);
                            // Names go to config last, after the mapping and version, so a failure
                            // in the mapping steps leaves the previously stored names in place.
                            SaveReportName(reportName, parentReportName, preadReportName, phonesReportName);

                        }
                        else
                        {
                            LogFile.AddLog("Report was not installed.", LogFile.LogLevel.Warning);
                            return "Report was not installed.";
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure above, including a failed mapping delete or incomplete
                        // ReportData.xml, is logged and replaced by one general message. Steps
                        // already completed are not rolled back.
                        LogFile.AddLog(ex);
                        return "SIMS report may not have been installed properly.";
                    }
                    // An empty string signals success to the caller; both failure branches above
                    // return non-empty text.
                    return "";
                }
                return DownloadSimsReportFromPP();
            }

            /// <summary>
            /// Fetches the newest report from the import web service and installs it, returning a
            /// status message. Exceptions inside the try block are logged and turned into a
            /// message, but the GetSimsCredentials call before the try can still throw
            /// ApplicationException to the caller.
            /// </summary>
            private static string DownloadSimsReportFromPP()
            {
                LogFile.AddLog("Installing report", LogFile.LogLevel.Info);
                simsCredentials sc = GetSimsCredentials();
                // A blank or non-existent install folder stops the update before any web-service
                // call is made; a null path also fails Directory.Exists.
                if (sc.SimsAPIPath == "" || !Directory.Exists(sc.SimsAPIPath))
                {
                    return "The SIMS location has not been set within settings";
                }
                else
                {
                    //First check with AltaNix web service for the latest version of the report
                    webServiceCedentials wsc;
                    try
                    {
                        // The web-service credentials and a second config read are taken inside
                        // the try, so failures here become the generic error message; sc2 supplies
                        // the version that is sent.
                        wsc = Security.GetWebServiceCredentials();
                        simsCredentials sc2 = GetSimsCredentials();
                        WS connection = WebService.ConnectToImportWebService();
                        // The stored report version (empty when none is saved, -1 after a local
                        // install) and the client version are sent with the web-service login. A
                        // null or empty ReportName in the reply is taken to mean no update is
                        // available.
                        ReportContainer rc = connection.HandleReportDownload(wsc.username, wsc.password, wsc.orgid, sc2.currentReportVersion, Constants.MISSyncClientVerion.ToString());
                        if (rc.ReportName != null && rc.ReportName != "")
                        {
                            //there is a new report - load it into a mapping
                            Mapping wsMapping = new Mapping();
                            // Maps the container's openas text to importType. Matching is
                            // case-sensitive, so "XML", for example, falls to importType.other.
                            switch (rc.openas)
                            {
                                case "xml":
                                    wsMapping.openAs = importType.xml;
                                    break;
                                case "csv":
                                    wsMapping.openAs = importType.csv;
                                    break;
                                case "xls":
                                    wsMapping.openAs = importType.xls;
                                    break;
                                default:
                                    wsMapping.openAs = importType.other;
                                    break;
                            }
                            wsMapping.mappingName = rc.MappingNameToUse;
                            wsMapping.postProcess = rc.postprocess;
                            // Fixed at 1 for downloaded reports, because the container supplies no
                            // header-line value.
                            wsMapping.headerLineOn = 1;
                            wsMapping.mappingExt = rc.fileext;
                            wsMapping.xmlDocTag = rc.xmldoctag;
                            wsMapping.xmlRecTag = rc.Record;
                            // Each web-service field definition is copied into the local
                            // MappedField type by Transform. A null field in the container makes
                            // Transform throw here, before any file is written or imported.
                            wsMapping.ppAdmissionNumber = Transform(rc.AdmissionNumber);
                            wsMapping.ppApartment = Transform(rc.Apartment);
                            wsMapping.ppChosenName = Transform(rc.ChosenName); 
                            wsMapping.ppCounty = Transform(rc.County);
                            wsMapping.ppDateOfBirth = Transform(rc.DateOfBirth);
                            wsMapping.ppDiet = Transform(rc.Diet);
                            wsMapping.ppDistrict = Transform(rc.District);
                            wsMapping.ppEthnicity = Transform(rc.Ethnicity);
                            wsMapping.ppfree_meal = Transform(rc.free_meal);
                            wsMapping.ppfree_meal_start = Transform(rc.free_meal_start);
                            wsMapping.ppfree_meal_end = Transform(rc.free_meal_end);
                            wsMapping.ppGender = Transform(rc.Gender);
                            wsMapping.ppgroup_code = Transform(rc.group_code);
                            wsMapping.ppgroup_code1 = Transform(rc.group_code1);
                            wsMapping.ppHouseName = Transform(rc.HouseName);
                            wsMapping.ppHouseNumber = Transform(rc.HouseNumber);
                            wsMapping.ppMeal = Transform(rc.Meal);
                            wsMapping.ppPostcode = Transform(rc.Postcode);
                            wsMapping.ppRecoup = Transform(rc.Recoup);
                            wsMapping.ppRegGroup = Transform(rc.RegGroup);
                            wsMapping.ppReligion = Transform(rc.Religion);
                            wsMapping.ppSalutation = Transform(rc.Salutation);
                            wsMapping.ppStreet = Transform(rc.Street);
                            wsMapping.ppSurname = Transform(rc.Surname);
                            wsMapping.ppTown = Transform(rc.Town);
                            wsMapping.ppUPN = Transform(rc.UPN);
                            wsMapping.ppWeeklyMealPattern = Transform(rc.WeeklyMealPattern);
                            wsMapping.ppMISID = Transform(rc.MisId);
                            wsMapping.ppFSMTransitionalProtection = Transform(rc.FSMTransitionalProtection);
                            

                            //Save single-file report into temp folder
                            if (File.Exists(Constants.TempPath + "\\Downloaded.RptDef"))
                            {
                                File.Delete(Constants.TempPath + "\\Downloaded.RptDef");
                            }
                            FileStream fs = new FileStream(Constants.TempPath + "\\Downloaded.RptDef", FileMode.Create);
                            // Writes the container's whole byte array. A null ReportFile throws
                            // here and is caught below as an update error.
                            fs.Write(rc.ReportFile, 0, rc.ReportFile.Length);
                            fs.Close();
                            string tmpResult = "";


                            //Load report into SIMS
                            string installResult = InstallSimsReport(Constants.TempPath + "\\Downloaded.RptDef");
                            // Only a successful import changes local state. The old mapping is
                            // then replaced, and the version, names and mapping name from the
                            // container are saved.
                            if (installResult.IndexOf("Report Definition Successfully Imported") > 0)
                            {
                                //Delete old mapping and save new mapping file, as well as saving report version number and names into config file (all from the report container downloaded from the web service)
                                if (!Mappings.DeleteMapping(sc.mappingToUse))
                                {
                                    throw new System.ApplicationException("Could not delete old mapping.");
                                }
                                Mappings.SaveNewMapping(wsMapping);
                                // rc.ReportVersion is saved as an integer and read back as text,
                                // so the next download request sends this value as the current
                                // version.
                                SaveReportVersionToConfig(rc.ReportVersion);
                                SaveReportName(rc.ReportName, rc.ParentReportName, rc.PreadReportName, rc.PhoneReportName);
                                SaveMappingNameToUse(rc.MappingNameToUse);
                                tmpResult = "Report was installed correctly";
                            }
                            else
                            {
                                // Both the short message and the importer's full output are
                                // logged, so the cause of a failed import can be read from the
                                // log.
                                tmpResult = "Report was not installed.";
                                LogFile.AddLog(tmpResult, LogFile.LogLevel.Warning);
                                LogFile.AddLog(installResult, LogFile.LogLevel.Info);
                            }

                            return tmpResult;
                        }
                        else
                        {
                            LogFile.AddLog("No updated reports available.", LogFile.LogLevel.Info);
                            return "No updated reports available.";
                        }
                    }
                    catch(Exception ex)
                    {
                        LogFile.AddLog(ex);
                        return "There was an error with the update process.";
                    }
                }
            }



            /// <summary>
            /// Runs CommandReportImporter.exe from the configured install folder against rptDefFile
            /// and returns everything the tool wrote to standard output. Callers decide success or
            /// failure from that text.
            /// </summary>
            private static string InstallSimsReport(string rptDefFile)
            {
                simsCredentials sc = GetSimsCredentials();
                //Call CommandReportImporter.exe, loading the newly saved report
                ProcessStartInfo psi = new ProcessStartInfo();
                string login = "";
                // A trusted login sends only /TRUSTED. Server and database names are passed only
                // together with an explicit user name and password.
                if (sc.useTrustedLogin)
                {
                    login = "/TRUSTED";
                }
                else
                {
                    // Each value goes through QuoteArgument, so spaces, quotes or trailing
                    // backslashes cannot split or merge arguments on the importer's command line.
                    login = "/USER:" + QuoteArgument(sc.username) + " /PASSWORD:" + QuoteArgument(sc.password);
                    if (sc.serverName != null && sc.serverName != "")
                    {
                        login = login + " /SERVERNAME:" + QuoteArgument(sc.serverName);
                    }
                    if (sc.databaseName != null && sc.databaseName != "")
                    {
                        login = login + " /DATABASENAME:" + QuoteArgument(sc.databaseName);
                    }
                }
                psi.FileName = sc.SimsAPIPath + "\\CommandReportImporter.exe";
                psi.Arguments = login + " /REPORT:\"" + rptDefFile + "\" /QUIET";
                // UseShellExecute must be false for RedirectStandardOutput to work, and
                // CreateNoWindow stops a console window from appearing.
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.CreateNoWindow = true;
                Process p = Process.Start(psi);
                StreamReader sOut = p.StandardOutput;
                // The output is read to its end before waiting, so a full pipe cannot stall the
                // importer.
                string output = sOut.ReadToEnd();
                // Waiting after the output has reached end of stream ensures the process has ended
                // before its text is returned.
                p.WaitForExit();
                return output;
            }

            /// <summary>
            /// Wraps value in double quotes following the Windows command-line parsing convention.
            /// Backslashes are literal unless they precede a quote, so a run of backslashes before
            /// an embedded quote is doubled and one more backslash escapes the quote. A trailing
            /// run is doubled so it cannot escape the closing quote. For example, a"b becomes
            /// "a\"b", C:\dir\ becomes "C:\dir\\", and null or empty becomes "".
            /// </summary>
            internal static string QuoteArgument(string value)
            {
                if (value == null)
                {
                    value = "";
                }
                StringBuilder quoted = new StringBuilder("\"");
                // Counts a pending run of backslashes. They are emitted only once the next
                // character shows whether they precede a quote.
                int backslashes = 0;
                foreach (char c in value)
                {
                    if (c == '\\')
                    {
                        backslashes++;
                        continue;
                    }
                    if (c == '"')
                    {
                        // Writes 2n+1 backslashes: each of the n pending backslashes doubled, plus
                        // one to escape the quote. For a\"b the run of 1 becomes 3, giving a\\\"b.
                        quoted.Append('\\', backslashes * 2 + 1);
                    }
                    else
                    {
                        // The run does not precede a quote, so it is emitted unchanged.
                        quoted.Append('\\', backslashes);
                    }
                    backslashes = 0;
                    quoted.Append(c);
                }
                // A run at the end is doubled because the closing quote follows it. Without this,
                // C:\dir\ would end in \" and the closing quote would be read as a literal
                // character.
                quoted.Append('\\', backslashes * 2);
                quoted.Append('"');
                return quoted.ToString();
            }

            #endregion
            
            #region save settings in config file

            /// <summary>
            /// Replaces /config/sims/reportversion with the given number. /config/sims must already
            /// exist, or pNode is null and the call throws. Removing and then appending moves the
            /// element to the end of the sims node.
            /// </summary>
            public static void SaveReportVersionToConfig(int version)
            {
                //Stores version number of sims report in the existing sims node.

                XmlDocument configDoc = new XmlDocument();
                configDoc.Load(Constants.ConfigFile);

                string xPath = "/config/sims";

                XmlNode pNode = configDoc.SelectSingleNode(xPath);
                XmlNode eNode = configDoc.SelectSingleNode("/config/sims/reportversion");
                if (eNode != null)
                {
                    //Remove existing node
                    pNode.RemoveChild(eNode);
                }
                XmlElement elt = configDoc.CreateElement("reportversion");
                elt.InnerText = version.ToString();
                pNode.AppendChild(elt);

                configDoc.Save(Constants.ConfigFile);
            }

            /// <summary>
            /// Rewrites the four report-name elements in one load and save. Each is handled by
            /// removing the first existing element of that name and appending a fresh one. Like the
            /// other savers, this needs /config/sims to exist.
            /// </summary>
            public static void SaveReportName(string reportName, string parentReportName, string preadReportName, string phonesReportName)
            {
                //Stores names of reports in the existing sims node.
                XmlDocument configDoc = new XmlDocument();
                configDoc.Load(Constants.ConfigFile);

                string xPath = "/config/sims";

                XmlNode pNode = configDoc.SelectSingleNode(xPath);
                XmlNode eNode = configDoc.SelectSingleNode("/config/sims/reportnameinsims");
                if (eNode != null)
                {
                    //Remove existing node
                    pNode.RemoveChild(eNode);
                }
                XmlElement elt = configDoc.CreateElement("reportnameinsims");
                elt.InnerText = reportName;
                pNode.AppendChild(elt);
                eNode = configDoc.SelectSingleNode("/config/sims/parentreportnameinsims");
                if (eNode != null)
                {
                    //Remove existing node
                    pNode.RemoveChild(eNode);
                }
                elt = configDoc.CreateElement("parentreportnameinsims");
                elt.InnerText = parentReportName;
                pNode.AppendChild(elt);
                eNode = configDoc.SelectSingleNode("/config/sims/preadmissionreportnameinsims");
                if (eNode != null)
                {
                    //Remove existing node
                    pNode.RemoveChild(eNode);
                }
                elt = configDoc.CreateElement("preadmissionreportnameinsims");
                elt.InnerText = preadReportName;
                pNode.AppendChild(elt);

                eNode = configDoc.SelectSingleNode("/config/sims/phonesreportnameinsims");
                if (eNode != null)
                {
                    //Remove existing node
                    pNode.RemoveChild(eNode);
                }
                elt = configDoc.CreateElement("phonesreportnameinsims");
                elt.InnerText = phonesReportName;
                pNode.AppendChild(elt);

                configDoc.Save(Constants.ConfigFile);
            }

            /// <summary>
            /// Records which mapping name the import should use. GetSimsCredentials returns it as
            /// mappingToUse, and DownloadSimsReportFromPP deletes that mapping before saving a new
            /// one.
            /// </summary>
            public static void SaveMappingNameToUse(string mappingNameToUse)
            {
                //Stores name of mapping to use in the existing sims node.
                XmlDocument configDoc = new XmlDocument();
                configDoc.Load(Constants.ConfigFile);

                string xPath = "/config/sims";

                XmlNode pNode = configDoc.SelectSingleNode(xPath);
                XmlNode eNode = configDoc.SelectSingleNode("/config/sims/importtypetouse");
                if (eNode != null)
                {
                    //Remove existing node
                    pNode.RemoveChild(eNode);
                }
                XmlElement elt = configDoc.CreateElement("importtypetouse");
                elt.InnerText = mappingNameToUse;
                pNode.AppendChild(elt);
                configDoc.Save(Constants.ConfigFile);
            }

            #endregion

            #region load/save sims settings

            /// <summary>
            /// Copies a web-service field definition into the local MappedField. The two flags use
            /// different markers: required is true only for the exact string "true", and replaceAMP
            /// only for "yes", so "True" or "1" give false. A null wsMapping throws
            /// NullReferenceException.
            /// </summary>
            private static MappedField Transform(MISSyncCore.TALVORIA.MappedField wsMapping)
            {
                MappedField m = new MappedField();
                m.name = wsMapping.name;
                m.fieldSize = wsMapping.fieldSize;
                m.padWith = wsMapping.padWith;
                m.maxFieldSize = wsMapping.maxFieldSize;
                m.trueFlag = wsMapping.trueFlag;
                m.falseFlag = wsMapping.falseFlag;
                m.dateFormat = wsMapping.dateFormat;
                m.required = (wsMapping.required == "true" ? 1 : 0) == 1;
                m.replaceAMP = (wsMapping.replaceAMP == "yes" ? 1 : 0) == 1;
                m.femaleFlag = wsMapping.femaleFlag;
                m.maleFlag = wsMapping.maleFlag;
                m.displayName = wsMapping.displayName;
                return m;
            }

            /// <summary>
            /// Returns a sentence naming the current database from connect.ini in the install
            /// folder. It returns an empty string when no install path is configured or no name is
            /// found.
            /// </summary>
            public static string GetCurrentSimsDatabase()
            {
                simsCredentials c = GetSimsCredentials();
                if (c.SimsAPIPath == null || c.SimsAPIPath == "")
                {
                    return "";

                }
                // Starts the redirect chain at depth 1, so ScanIniFile reads at most four files
                // before giving up.
                SimsConnectDatabase info = ScanIniFile(c.SimsAPIPath + "\\connect.ini", 1);
                if (info.FriendlyName != "")
                {
                    return "Current SIMS database is " + info.FriendlyName;
                }
                return "";
            }

            /// <summary>
            /// Reads the connection section of an INI file. If it names a database, that result is
            /// returned, with FriendlyName falling back to DatabaseName. Otherwise the Redirect key
            /// is treated as another folder holding connect.ini and scanned recursively.
            /// recurseCount bounds the chain: depths 1 to 4 read files and depth 5 returns an empty
            /// result, which also ends redirect loops.
            /// </summary>
            private static SimsConnectDatabase ScanIniFile(string path, int recurseCount)
            {
                if (recurseCount == 5)
                {
                    return new SimsConnectDatabase();
                }
                // One 255-character buffer is reused for every key. GetPrivateProfileString
                // overwrites it on each call and writes the empty default when a key is missing,
                // so longer values are cut short.
                StringBuilder stb = new StringBuilder(255);
                SimsConnectDatabase info = new SimsConnectDatabase();
                GetPrivateProfileString("SIMSConnection", "FriendlyName", "", stb, 255, path);
                info.FriendlyName = stb.ToString();
                GetPrivateProfileString("SIMSConnection", "Server", "", stb, 255, path);
                info.Server = stb.ToString();
                GetPrivateProfileString("SIMSConnection", "DatabaseName", "", stb, 255, path);
                info.DatabaseName = stb.ToString();
                GetPrivateProfileString("SIMSConnection", "DatabaseMode", "", stb, 255, path);
                info.DatabaseMode = stb.ToString();
                if (info.DatabaseName != null && info.DatabaseName != "")
                {
                    if (info.FriendlyName == null || info.FriendlyName == "")
                    {
                        info.FriendlyName = info.DatabaseName;
                    }
                    return info;
                }
                else
                {
                    // An absent file or a missing Redirect key also ends up here and yields the
                    // path \connect.ini. The chain then continues until a database name is found
                    // or the depth limit is reached.
                    GetPrivateProfileString("SIMSConnection", "Redirect", "", stb, 255, path);
                    info.DatabaseMode = stb.ToString();
                    return ScanIniFile(stb.ToString() + "\\connect.ini", recurseCount + 1);
                }
            }

            /// <summary>
            /// Builds the credentials and install settings used by every install and test path.
            /// Login details come from Security's stored pair only when the login is not local and
            /// no in-memory user name was set; otherwise the static fields supply them, even if
            /// empty. Config values fill the remaining fields, and a trusted login blanks both the
            /// user name and the password.
            /// </summary>
            public static simsCredentials GetSimsCredentials()
            {
                //Returns simsCredentials type with Sims credentials and installation path loaded from config file
                simsCredentials sc;
                sc = new simsCredentials();

                if (!Security.LoginIsLocal && tempSimsUserName == "")
                {
                    MisCredential m = Security.GetMisUserNameAndPassword();
                    // A null from Security is replaced by empty strings, so this branch never
                    // yields a null user name or password.
                    if (m == null)
                    {
                        m = new MisCredential();
                        m.UserName = "";
                        m.Password = "";
                    }
                    sc.username = m.UserName;
                    sc.password = m.Password;
                }
                else {
                    sc.username = tempSimsUserName;
                    sc.password = tempSimsPassword;
                }
                
                // Defaults to empty strings so that fields absent from the config read as empty
                // rather than null. serverName and databaseName get no default here.
                sc.installationPath = "";
                sc.reportName = "";
                sc.parentReportName = "";
                sc.preadReportName = "";
                sc.phonesReportName = "";
                sc.mappingToUse = "";
                sc.currentReportVersion = "";
                sc.useTrustedLogin = false;
                
                XmlReader reader = null;
                try
                {
                    XmlDocument configDoc = new XmlDocument();
                    // The reader is closed in the finally block, including when loading or parsing
                    // throws.
                    reader = new XmlValidatingReader(new XmlTextReader(Constants.ConfigFile));
                    XmlDocument doc = new XmlDocument();
                    doc.Load(reader);

                    XmlNode simsnode = doc.SelectSingleNode("/config/sims");
                    // A missing or empty sims node returns the defaults, with credentials already
                    // filled in, rather than an error.
                    if (simsnode == null || simsnode.InnerXml == "")
                    {
                        //No sims settings
                        return sc;
                    }

                    XmlNodeList nodelist = simsnode.ChildNodes;
                    for (int i = 0; i < nodelist.Count; i++)
                    {

                        XmlNode node = nodelist.Item(i);
                        // Element names are matched exactly and unknown ones are ignored. If a
                        // name repeats, the last occurrence wins because each case overwrites its
                        // field.
                        switch (node.Name)
                        {
                            case "simspath":
                                sc.installationPath = node.InnerText;
                                break;
                            case "importtypetouse":
                                sc.mappingToUse = node.InnerText;
                                break;
                            case "reportnameinsims":
                                sc.reportName = node.InnerText;
                                break;
                            case "parentreportnameinsims":
                                sc.parentReportName = node.InnerText;
                                break;
                            case "preadmissionreportnameinsims":
                                sc.preadReportName = node.InnerText;
                                break;
                            case "phonesreportnameinsims":
                                sc.phonesReportName = node.InnerText;
                                break;
                            case "reportversion":
                                sc.currentReportVersion = node.InnerText;
                                break;
                            case "usetrustedlogin":
                                // The comparison is case-insensitive, which matches the True/False
                                // text that SaveSimsCredentials writes via bool.ToString.
                                sc.useTrustedLogin = node.InnerText.ToLower() == "true";
                                break;
                            case "servername":
                                sc.serverName = node.InnerText;
                                break;
                            case "databasename":
                                sc.databaseName = node.InnerText;
                                break;
                         
                        }
                    }
                    // Applied after the loop, so it holds regardless of where usetrustedlogin sits
                    // among the child elements.
                    if (sc.useTrustedLogin)
                    {
                        sc.username = "";
                        sc.password = "";
                    }
                    return sc;
                }
                catch (Exception ex)
                {
                    // Any read or parse failure is logged and rethrown as one ApplicationException
                    // type. The original exception is not attached as an inner exception.
                    LogFile.AddLog(ex);
                    throw new System.ApplicationException("Unable to load credentials from config file");
                }
                finally
                {
                    if (reader != null) {
                        reader.Close();
                    }

                }
            }

            /// <summary>
            /// Gives the same result as GetSimsCredentials, except that login details always come
            /// from Security's stored pair. It ignores the local-login flag and any in-memory user
            /// name set by SaveLocalSimsCredentials.
            /// </summary>
            public static simsCredentials GetSavedSimsCredentials()
            {
                //Returns simsCredentials type with saved Sims credentials and installation path loaded from config file
                simsCredentials sc;
                sc = new simsCredentials();

                MisCredential m = Security.GetMisUserNameAndPassword();
                if (m == null)
                {
                    m = new MisCredential();
                    m.UserName = "";
                    m.Password = "";
                }
                sc.username = m.UserName;
                sc.password = m.Password;
                sc.installationPath = "";
                sc.reportName = "";
                sc.parentReportName = "";
                sc.preadReportName = "";
                sc.phonesReportName = "";
                sc.mappingToUse = "";
                sc.currentReportVersion = "";
                sc.useTrustedLogin = false;

                XmlReader reader = null;
                try
                {
                    XmlDocument configDoc = new XmlDocument();
                    reader = new XmlValidatingReader(new XmlTextReader(Constants.ConfigFile));
                    XmlDocument doc = new XmlDocument();
                    doc.Load(reader);

                    XmlNode simsnode = doc.SelectSingleNode("/config/sims");
                    if (simsnode == null || simsnode.InnerXml == "")
                    {
                        //No sims settings
                        return sc;
                    }

                    XmlNodeList nodelist = simsnode.ChildNodes;
                    for (int i = 0; i < nodelist.Count; i++)
                    {

                        XmlNode node = nodelist.Item(i);
                        switch (node.Name)
                        {
                            case "simspath":
                                sc.installationPath = node.InnerText;
                                break;
                            case "importtypetouse":
                                sc.mappingToUse = node.InnerText;
                                break;
                            case "reportnameinsims":
                                sc.reportName = node.InnerText;
                                break;
                            case "parentreportnameinsims":
                                sc.parentReportName = node.InnerText;
                                break;
                            case "preadmissionreportnameinsims":
                                sc.preadReportName = node.InnerText;
                                break;
                            case "phonesreportnameinsims":
                                sc.phonesReportName = node.InnerText;
                                break;
                            case "reportversion":
                                sc.currentReportVersion = node.InnerText;
                                break;
                            case "usetrustedlogin":
                                sc.useTrustedLogin = node.InnerText.ToLower() == "true";
                                break;
                            case "servername":
                                sc.serverName = node.InnerText;
                                break;
                            case "databasename":
                                sc.databaseName = node.InnerText;
                                break;

                        }
                    }
                    // As in GetSimsCredentials, a trusted login blanks the stored user name and
                    // password in the returned value.
                    if (sc.useTrustedLogin)
                    {
                        sc.username = "";
                        sc.password = "";
                    }
                    return sc;
                }
                catch (Exception ex)
                {
                    LogFile.AddLog(ex);
                    throw new System.ApplicationException("Unable to load credentials from config file");
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }

                }
            }

            /// <summary>
            /// Stores the user name and password through Security only for non-local logins, then
            /// rewrites simspath, usetrustedlogin, servername and databasename under /config/sims.
            /// Local logins keep credentials only through SaveLocalSimsCredentials. Every exception
            /// is discarded, so a failed save gives the caller no sign.
            /// </summary>
            public static void SaveSimsCredentials(string username, string password, string location, bool useTrustedLogin, string serverName, string databaseName)
            {
                try
                {
                    if (!Security.LoginIsLocal)
                    {
                        Security.SaveMisUserNameAndPassword(username, password);
                    }

                    //Save the sims location to config file
                    XmlDocument configDoc = new XmlDocument();

                    configDoc = new XmlDocument();
                    configDoc.Load(Constants.ConfigFile);

                    string xPath = "/config/sims";

                    XmlNode pNode = configDoc.SelectSingleNode(xPath);
                    // Unlike the other savers, this one creates /config/sims, which they require.
                    // /config itself must already be present.
                    if (pNode == null)
                    {
                        //Create element if it does not exist
                        pNode = configDoc.CreateElement("sims");
                        XmlNode store = configDoc.SelectSingleNode("/config");
                        store.AppendChild(pNode);
                    }

                    // All four old elements are removed before any new one is added, so each saved
                    // value replaces the first existing element of that name.
                    XmlNode eNode = configDoc.SelectSingleNode("/config/sims/simspath");
                    if (eNode != null)
                    {
                        //Remove existing node
                        pNode.RemoveChild(eNode);
                    }

                    eNode = configDoc.SelectSingleNode("/config/sims/usetrustedlogin");
                    if (eNode != null)
                    {
                        //Remove existing node
                        pNode.RemoveChild(eNode);
                    }

                    eNode = configDoc.SelectSingleNode("/config/sims/servername");
                    if (eNode != null)
                    {
                        //Remove existing node
                        pNode.RemoveChild(eNode);
                    }

                    eNode = configDoc.SelectSingleNode("/config/sims/databasename");
                    if (eNode != null)
                    {
                        //Remove existing node
                        pNode.RemoveChild(eNode);
                    }

                    XmlElement elt = configDoc.CreateElement("simspath");
                    elt.InnerText = location;
                    pNode.AppendChild(elt);

                    elt = configDoc.CreateElement("usetrustedlogin");
                    // bool.ToString writes True or False, which GetSimsCredentials reads
                    // case-insensitively.
                    elt.InnerText = useTrustedLogin.ToString();
                    pNode.AppendChild(elt);

                    elt = configDoc.CreateElement("servername");
                    elt.InnerText = serverName.ToString();
                    pNode.AppendChild(elt);

                    elt = configDoc.CreateElement("databasename");
                    elt.InnerText = databaseName.ToString();
                    pNode.AppendChild(elt);

                    configDoc.Save(Constants.ConfigFile);
                }
                catch { }
            }

            /// <summary>
            /// Keeps credentials in static fields for the rest of the process only. They are not
            /// saved, and GetSimsCredentials uses them in place of Security's stored pair.
            /// </summary>
            public static void SaveLocalSimsCredentials(string username, string password) {
                tempSimsUserName = username;
                tempSimsPassword = password;
            }

            #endregion

            #region save/load report hash value

            /// <summary>
            /// Unlike the report settings, the hash is stored directly under /config, so it does
            /// not depend on the sims node existing.
            /// </summary>
            public static void SaveHashToConfig(string hash)
            {
                //Stores hash of the report in the config node.

                XmlDocument configDoc = new XmlDocument();
                configDoc.Load(Constants.ConfigFile);

                string xPath = "/config";

                XmlNode pNode = configDoc.SelectSingleNode(xPath);
                XmlNode eNode = configDoc.SelectSingleNode("/config/reporthash");
                if (eNode != null)
                {
                    //Remove existing node
                    pNode.RemoveChild(eNode);
                }
                XmlElement elt = configDoc.CreateElement("reporthash");
                elt.InnerText = hash;
                pNode.AppendChild(elt);

                configDoc.Save(Constants.ConfigFile);
            }

            /// <summary>
            /// Returns an empty string both when no hash is stored and when the config file cannot
            /// be read or parsed, so callers cannot tell these cases apart.
            /// </summary>
            public static string LoadReportHash()
            {
                try
                {
                    XmlDocument configDoc = new XmlDocument();
                    configDoc.Load(Constants.ConfigFile);

                    XmlNode pNode = configDoc.SelectSingleNode("/config/reporthash");
                    if (pNode != null)
                    {
                        return pNode.InnerText;
                    }
                    else
                    {
                        return "";
                    }
                }
                catch
                {
                    return "";
                }
            }

            #endregion

            #region attendance change credentials

            /// <summary>
            /// Downloads and installs the attendance report from the attendance web service. It
            /// repeats the import steps of InstallSimsReport inline but keeps no mapping, saving
            /// only the version and report name on success. GetSimsCredentials is called before the
            /// try block, so a config read failure propagates as ApplicationException instead of
            /// becoming a message.
            /// </summary>
            public static string UpdateSimsAttendanceReport()
            {

                LogFile.AddLog("Installing report", LogFile.LogLevel.Info);
                simsCredentials sc = GetSimsCredentials();

                try
                {
                    webServiceCedentials wsc = Security.GetWebServiceCredentials();
                    // The stored attendance version is sent as text; it is 0 when none is saved or
                    // it cannot be parsed. A blank ReportName in the reply means there is no newer
                    // report.
                    AttWS.AttendanceReportContainer rc = WebService.ConnectToAttendanceWebService().HandleReportDownload(wsc.username, wsc.password, wsc.orgid, GetPupilAttendanceReportVersion().ToString(), Constants.MISSyncClientVerion.ToString());
                    if (rc.ReportName != null && rc.ReportName != "")
                    {

                        //Save single-file report into temp folder
                        if (File.Exists(Constants.TempPath + "\\Downloaded.RptDef"))
                        {
                            File.Delete(Constants.TempPath + "\\Downloaded.RptDef");
                        }
                        FileStream fs = new FileStream(Constants.TempPath + "\\Downloaded.RptDef", FileMode.Create);
                        fs.Write(rc.ReportFile, 0, rc.ReportFile.Length);
                        fs.Close();
                        StreamReader sOut;
                        string tmpResult = "";


                        //Call CommandReportImporter.exe, loading the newly saved report
                        ProcessStartInfo psi = new ProcessStartInfo();
                        string login = "";

                        // Follows the same argument rules as InstallSimsReport: /TRUSTED alone, or
                        // a quoted user name and password with optional server and database.
                        if (sc.useTrustedLogin)
                        {
                            login = "/TRUSTED";
                        }
                        else {
                            login = "/USER:" + QuoteArgument(sc.username) + " /PASSWORD:" + QuoteArgument(sc.password);
                            if (sc.serverName != null && sc.serverName != "") {
                                login = login + " /SERVERNAME:" + QuoteArgument(sc.serverName);
                            }
                            if (sc.databaseName != null && sc.databaseName != "")
                            {
                                login = login + " /DATABASENAME:" + QuoteArgument(sc.databaseName);
                            }
                        }
                        
                        // The install folder is not checked here. A bad path makes Process.Start
                        // throw, and the catch returns the generic error.
                        psi.FileName = sc.SimsAPIPath + "\\CommandReportImporter.exe";
                        psi.Arguments = login + " /REPORT:\"" + Constants.TempPath + "\\Downloaded.RptDef\" /QUIET";
                        psi.UseShellExecute = false;
                        psi.RedirectStandardOutput = true;
                        psi.CreateNoWindow = true;
                        Process p = Process.Start(psi);
                        sOut = p.StandardOutput;
                        string toLog = sOut.ReadToEnd();
                        p.WaitForExit();
                        // Uses the same success test as the other installs: the phrase must appear
                        // in the output at an index above 0.
                        if (toLog.IndexOf("Report Definition Successfully Imported") > 0)
                        {
                            //Save report version number and name into config file (from the report container downloaded from the web service)
                            SaveAttendanceReportVersionToConfig(rc.ReportVersion);
                            SaveAttendanceReportName(rc.ReportName);
                            tmpResult = "Report was installed correctly";
                        }
                        else
                        {
                            tmpResult = "Report was not installed.";
                        }
                        // Both outcomes are logged at Warning level, followed by the importer's
                        // raw output at Info.
                        LogFile.AddLog(tmpResult, LogFile.LogLevel.Warning);
                        LogFile.AddLog(toLog, LogFile.LogLevel.Info);
                        return tmpResult;
                    }
                    else
                    {
                        LogFile.AddLog("No updated reports available.", LogFile.LogLevel.Info);
                        return "No updated reports available.";
                    }
                }
                catch (Exception ex)
                {
                    LogFile.AddLog(ex);
                    return "There was an error with the update process.";
                }
            }

            /// <summary>
            /// Uses a separate element from reportversion, so the attendance and main reports carry
            /// independent versions. /config/sims must exist.
            /// </summary>
            public static void SaveAttendanceReportVersionToConfig(int version)
            {
                //Stores version number of attendance report in the existing sims node.

                XmlDocument configDoc = new XmlDocument();
                configDoc.Load(Constants.ConfigFile);

                string xPath = "/config/sims";

                XmlNode pNode = configDoc.SelectSingleNode(xPath);
                XmlNode eNode = configDoc.SelectSingleNode("/config/sims/attendancereportversion");
                if (eNode != null)
                {
                    //Remove existing node
                    pNode.RemoveChild(eNode);
                }
                XmlElement elt = configDoc.CreateElement("attendancereportversion");
                elt.InnerText = version.ToString();
                pNode.AppendChild(elt);

                configDoc.Save(Constants.ConfigFile);
            }

            /// <summary>
            /// Replaces the first attendancereportnameinsims element under /config/sims. As with
            /// the other savers, a missing sims node makes the call throw.
            /// </summary>
            public static void SaveAttendanceReportName(string reportName)
            {
                //Stores name of attendance report in the existing sims node.
                XmlDocument configDoc = new XmlDocument();
                configDoc.Load(Constants.ConfigFile);

                string xPath = "/config/sims";

                XmlNode pNode = configDoc.SelectSingleNode(xPath);
                XmlNode eNode = configDoc.SelectSingleNode("/config/sims/attendancereportnameinsims");
                if (eNode != null)
                {
                    //Remove existing node
                    pNode.RemoveChild(eNode);
                }
                XmlElement elt = configDoc.CreateElement("attendancereportnameinsims");
                elt.InnerText = reportName;
                pNode.AppendChild(elt);
                configDoc.Save(Constants.ConfigFile);
            }

            /// <summary>
            /// Returns the stored attendance report version, or 0 when the element is missing, its
            /// text is not a whole number, or the config cannot be loaded. Each of these cases
            /// throws and is caught.
            /// </summary>
            public static int GetPupilAttendanceReportVersion()
            {
                try
                {
                    XmlDocument configDoc = new XmlDocument();
                    configDoc.Load(Constants.ConfigFile);

                    XmlNode pNode = configDoc.SelectSingleNode("/config/sims/attendancereportversion");
                    if (pNode.InnerText != null)
                    {
                        return Convert.ToInt32(pNode.InnerText);
                    }
                    else
                    {
                        return 0;
                    }
                }
                catch
                {
                    return 0;
                }
            }

            /// <summary>
            /// Returns the stored attendance report name, or an empty string when the element is
            /// missing or the config file cannot be loaded, both by way of the catch.
            /// </summary>
            public static string GetPupilAttendanceReportName()
            {
                try
                {
                    XmlDocument configDoc = new XmlDocument();
                    configDoc.Load(Constants.ConfigFile);

                    XmlNode pNode = configDoc.SelectSingleNode("/config/sims/attendancereportnameinsims");
                    if (pNode.InnerText != null)
                    {
                        return pNode.InnerText;
                    }
                    else
                    {
                        return "";
                    }
                }
                catch
                {
                    return "";
                }
            }

            #endregion

            #region sims connection test

            /// <summary>
            /// True when the folder exists and holds CommandReporter.exe, the same path checks
            /// TestSimsConnection makes before it logs in.
            /// </summary>
            public static bool IsSimsValid(string location)
            {
                // A null location passes the first test but fails Directory.Exists, so the result
                // is false.
                return location != "" && Directory.Exists(location) && File.Exists(location + "\\CommandReporter.exe");
            }

            /// <summary>
            /// Runs CommandReporter.exe with an empty report name and classifies its XML error
            /// reply. The code relies on the tool checking credentials before looking up the
            /// report, so "Login failed for user" means bad credentials and "Report '' not found."
            /// means the login worked. Any exception, including unparseable output, is logged and
            /// returned as unknownFailure.
            /// </summary>
            public static simsConnectionTestResults TestSimsConnection(string userName, string password, string location, bool trusted, string serverName, string databaseName)
            {
                //Attempt to log into Sims e.g. to set up connectivity
                try
                {
                    //check settings
                    if (location == "" || !Directory.Exists(location))
                    {
                        return simsConnectionTestResults.badSimsPath;
                    }

                    if (!Directory.Exists(location))
                    {
                        return simsConnectionTestResults.badSimsPath;
                    }

                    if (!File.Exists(location + "\\CommandReporter.exe"))
                    {
                        return simsConnectionTestResults.badSimsPath;
                    }

                    Process p = null;


                    // Only Windows NT-family platforms are accepted. This is checked after the
                    // path tests, so a bad path is reported first.
                    if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                    {
                        return simsConnectionTestResults.platformNotSupported;
                    }


                    //Call commandreporter with blank report (will not check if report name is wrong before credentials)
                    StreamReader sOut;

                    string login = "";

                    if (trusted)
                    {
                        login = "/TRUSTED";
                    }
                    else {
                        login = "/USER:" + QuoteArgument(userName) + " /PASSWORD:" + QuoteArgument(password);
                        if (serverName != null && serverName != "")
                        {
                            login = login + " /SERVERNAME:" + QuoteArgument(serverName);
                        }
                        if (databaseName != null && databaseName != "")
                        {
                            login = login + " /DATABASENAME:" + QuoteArgument(databaseName);
                        }
                    }

                    // Follows the same login argument rules as InstallSimsReport. /REPORT:""
                    // deliberately gives the tool an empty report name.
                    p = Process.Start(
                    new ProcessStartInfo()
                    {
                        FileName = location + "\\CommandReporter.exe",
                        Arguments = login + " /REPORT:\"\" /QUIET",
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        CreateNoWindow = true

                    });
                    //Get result
                    sOut = p.StandardOutput;
                    if (sOut == null)
                    {
                        throw new System.ApplicationException("SIMS has returned no information.");
                    }
                    XmlDocument result = new XmlDocument();
                    // Loading the XML reads standard output to its end before WaitForExit, so the
                    // tool cannot stall on a full pipe. Output that is not XML throws here.
                    result.Load(sOut);
                    LogFile.AddLog("SIMS connection test resulted in the following message (NB: the report name error is expected)", LogFile.LogLevel.Info);
                    LogFile.AddLog(result.InnerText, LogFile.LogLevel.Info);
                    p.WaitForExit();
                    sOut.Close();
                    sOut = null;


                    //check result - process stops at this stage but if username/password then we will see a 'login failed' error
                    XmlNodeList errs = result.GetElementsByTagName("CommandReporterError");
                    if (errs == null)
                    {
                        throw new System.ApplicationException("Document does not contain any error information");
                    }
                    // Only the first CommandReporterError element is inspected. If there is none,
                    // Item(0) is null and the access throws, ending in unknownFailure. The login
                    // check comes first so that a login failure is never taken for success.
                    if (errs.Item(0).InnerText.IndexOf("Login failed for user") >= 0)
                    {
                        //username/password is wrong
                        if (trusted)
                        {
                            // A login failure with /TRUSTED is reported separately from a bad user
                            // name or password.
                            return simsConnectionTestResults.trustedAuthenticationNotAccepted;
                        }
                        else
                        {
                            return simsConnectionTestResults.badUsernameOrPassword;
                        }
                    }
                    else if (errs.Item(0).InnerText.IndexOf("Report '' not found.") >= 0)
                    {
                        //Credentials check is ok - credentials fail will occur first in CommandReporter
                        return simsConnectionTestResults.loginSuccessful;
                    }
                    else
                    {
                        // Any other first error text falls here; the full reply has already been
                        // logged above for diagnosis.
                        return simsConnectionTestResults.unknownFailure;
                    }
                }
                catch (Exception ex)
                {
                    LogFile.AddLog(ex);
                    return simsConnectionTestResults.unknownFailure;
                }

            }

            #endregion

        }
    }
}
