/*
 * Provides helpers that read and write single settings in the config file, test the web service
 * connection and find the sims install folder. Both settings properties load the whole document,
 * read or replace one child of /config and save. A failed read turns into false or an empty
 * string, and a failed write is dropped silently. TestWebConnection builds a SecurityMethods
 * client with an optional proxy, calls ConnectionTest and maps the text reply to
 * ConnectionTestResults flags. LocateSimsPath reads an INI file through the imported kernel32
 * GetPrivateProfileString.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using MISSyncCore.Configuration;
using System.Xml;

namespace MISSyncCore.Configuration
{
    public class Etc
    {
        // Methods
        #region Methods
        public static bool CheckForUpdatesAtStartup
        {
            get
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(Constants.ConfigFile);

                    // The setter writes bool.ToString, which is 'True' or 'False', and ToLower
                    // here makes 'True' compare equal to 'true'. Any other text reads as false.
                    return doc.SelectSingleNode("/config/checkforupdates").InnerText.ToLower() == "true" ? true : false;
                }
                catch
                {
                    return false;
                }
            }
            // As in Config, the old element is removed and a new one appended. A missing file or
            // missing /config root loses the change without notice.
            set
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(Constants.ConfigFile);
                    string root = "/config";
                    XmlNode rootNode = doc.SelectSingleNode(root);

                    XmlNode nd = doc.SelectSingleNode("/config/checkforupdates");
                    if (nd != null)
                    {
                        rootNode.RemoveChild(nd);
                    }

                    XmlElement ele = doc.CreateElement("checkforupdates");
                    ele.InnerText = value.ToString();
                    rootNode.AppendChild(ele);

                    doc.Save(Constants.ConfigFile);
                }
                catch
                {
                }
            }
        }

        public static string PreselectedMIS
        {
            get
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(Constants.ConfigFile);

                    return doc.SelectSingleNode("/config/preselectedmis").InnerText;
                }
                catch
                {
                    return "";
                }
            }
            set
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(Constants.ConfigFile);
                    string root = "/config";
                    XmlNode rootNode = doc.SelectSingleNode(root);

                    XmlNode nd = doc.SelectSingleNode("/config/preselectedmis");
                    if (nd != null)
                    {
                        rootNode.RemoveChild(nd);
                    }

                    XmlElement ele = doc.CreateElement("preselectedmis");
                    ele.InnerText = value;
                    rootNode.AppendChild(ele);

                    doc.Save(Constants.ConfigFile);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns an int of ConnectionTestResults flags. A 'hello world!' reply gives 6
        /// (ConnectionEstablished 2 | LoginOk 4), 'access denied' gives 2, and any other reply
        /// gives 1. Exceptions such as a timeout or a bad proxy URI propagate after the completion
        /// log entry.
        /// </summary>
        public static int TestWebConnection(string wsUserName, string wsPassword, string wsOrgId, bool useProxy, bool useIE, string prUserName, string prPassword, string prURL, string prPort)
        {
            LogFile.AddLog("Begin connection test", LogFile.LogLevel.Info);
            try
            {
                SecWS.SecurityMethods ss = new SecWS.SecurityMethods();
                ss.UserAgent = Constants.UserAgent;
                // Sets the protocol list for the whole process on ServicePointManager, so it
                // affects every later request, and leaves TLS 1.0 out.
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                string res;
                if (useProxy)
                {
                    WebProxy webProxy = new WebProxy();
                    if (useIE)
                    {
                        // With useIE the system default proxy is used, and prURL and prPort are
                        // ignored.
                        webProxy = WebProxy.GetDefaultProxy();
                    }
                    else
                    {
                        string uri = prURL;
                        if (prPort != "")
                        {
                           uri = uri + ":" + prPort;
                        }

                        var Address = new Uri(uri);
                        webProxy.Address = Address;
                    }

                    // Credentials are attached only when both the name and the password are
                    // non-empty.
                    if (prUserName.Length > 0 && prPassword.Length > 0)
                    {
                        NetworkCredential nc = new NetworkCredential();
                        nc.UserName = prUserName;
                        nc.Password = prPassword;
                        webProxy.Credentials = nc;
                    }
                    ss.Proxy = webProxy;
                }
                ss.Url = Constants.wsurl + "SecurityMethods.asmx";
                // Timeout is in milliseconds, so 60000 waits up to one minute for the reply.
                ss.Timeout = 60000;
                res = ss.ConnectionTest(wsUserName, wsPassword, wsOrgId);
                // Compared in lowercase, so the casing of the reply does not matter.
                switch (res.ToLower())
                {
                    case "hello world!":
                        {
                            LogFile.AddLog("Connection to AltaNix esablished.", LogFile.LogLevel.Info);
                            return (int)(ConnectionTestResults.ConnectionEstablished | ConnectionTestResults.LoginOk);
                        }
                    case "access denied":
                        {
                            LogFile.AddLog("Connection esablished. Web site credentials failed to login.", LogFile.LogLevel.Info);
                            return (int)ConnectionTestResults.ConnectionEstablished;
                        }
                    default:
                        {
                            LogFile.AddLog("Connection failed.", LogFile.LogLevel.Info);
                            LogFile.AddLog(res, LogFile.LogLevel.Info);
                            return (int)ConnectionTestResults.NoConnection;
                        }
                }
            }
            catch
            {
                // A bare throw keeps the original stack trace, and the finally block still logs
                // completion.
                throw;
            }
            finally
            {
                LogFile.AddLog("Connection test complete.", LogFile.LogLevel.Info);
            }
        }

        /// <summary>
        /// Reads SIMSDotNetDirectory from the [Setup] section of sims.ini in the folder named by
        /// SystemRoot. A missing file, missing key or empty value gives an empty string. The buffer
        /// holds 255 characters, so a longer path comes back cut short.
        /// </summary>
        public static string LocateSimsPath()
        {
            string s = Environment.GetEnvironmentVariable("SystemRoot");
            s += @"\sims.ini";
            if (File.Exists(s))
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder(255);
                int all = GetPrivateProfileString("Setup", "SIMSDotNetDirectory", "", sb, 255, s);
                if (sb.ToString().Length > 0)
                {
                    return sb.ToString();
                }
                return "";
            }
            return "";
        }

        /// <summary>
        /// Accepts whatever Double.TryParse takes with NumberStyles.Any and the invariant culture.
        /// '8080' passes, but so do ' 80 ', '1e3', '-1' and '1,000'. A null argument converts to an
        /// empty string and gives false.
        /// </summary>
        public static bool IsNumeric(object Expression)
        {
            // Variable to collect the Return value of the TryParse method.
            bool isNum;

            // Define variable to collect out parameter of the TryParse method. If the conversion fails, the out parameter is zero.
            double retNum;

            // The TryParse method converts a string in a specified style and culture-specific format to its double-precision floating point number equivalent.
            // The TryParse method does not generate an exception if the conversion fails. If the conversion passes, True is returned. If it does not, False is returned.
            isNum = Double.TryParse(Convert.ToString(Expression), System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out retNum);
            return isNum;
        }
        #endregion

        // Nested Types
        #region Nested Types
        public enum ConnectionTestResults
        {
            /// <summary>
            /// The values are distinct bits, so TestWebConnection can combine ConnectionEstablished
            /// and LoginOk into 6.
            /// </summary>
            ConnectionEstablished = 2,
            LoginOk = 4,
            NoConnection = 1
        }
        #endregion

        // DLL Import
        #region DLLIMPORT
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);
        #endregion
    }
}
