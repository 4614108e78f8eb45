using MISSyncCore.AttWS;
using MISSyncCore.TALVORIA;
using MISSyncCore.SecWS;
using System;
using System.Configuration;
using System.Net;

namespace MISSyncCore.Configuration
{
    /// <summary>
    /// This class is used to connect to the AltaNix web services
    /// </summary>
    public class WebService
    {
        /// <summary>
        /// Connects to an instance of the AltaNix attendance web service.
        /// </summary>
        /// <returns>An instance of the AltaNix attendance web service</returns>
        public static AttendanceMethods ConnectToAttendanceWebService()
        {
            AttendanceMethods wsObject = new AttendanceMethods();
            proxyCredentials proxyInfo = Security.GetProxyCredentials();

            // This sets a process-wide setting that affects every later HttpWebRequest, not only
            // this client. Only TLS 1.1 and 1.2 are enabled, so servers that support only other
            // versions will fail to connect.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            try
            {
                wsObject.UserAgent = wsObject.UserAgent = Constants.UserAgent;
                if (proxyInfo.useProxy == true)
                {
                    WebProxy proxyDetails = new WebProxy();

                    //// if the user wants to use IE settings, then set them into the webreqest
                    if (proxyInfo.useIESettings == true)
                    {
                        // GetDefaultProxy reads the proxy configured for Internet Explorer. It is
                        // obsolete in .NET but still works on .NET Framework 4.5.2.
                        proxyDetails = WebProxy.GetDefaultProxy();
                    }
                    else
                    {
                        //// if not, then work out the protocol to add to the address
                        string theAddress = proxyInfo.proxyAddress;

                        if (proxyInfo.proxyPort != "")
                        {
                            theAddress = theAddress + ":" + proxyInfo.proxyPort;
                        }

                        // An invalid address throws here, and the exception propagates to the
                        // caller.
                        Uri proxyAddress = new Uri(theAddress);
                        proxyDetails.Address = proxyAddress;
                    }

                    //// send authenticated details
                    if (proxyInfo.proxyUsername.Length > 0 && proxyInfo.proxyPassword.Length > 0)
                    {
                        NetworkCredential proxyCred = new NetworkCredential();
                        proxyCred.UserName = proxyInfo.proxyUsername;
                        proxyCred.Password = proxyInfo.proxyPassword;

                        proxyDetails.Credentials = proxyCred;
                    }

                    wsObject.Proxy = proxyDetails;
                }

                // Set the URL and timeout period
                wsObject.Url = Constants.wsurl + "AttendanceMethods.asmx";
                // The timeout is in milliseconds, as SoapHttpClientProtocol.Timeout expects.
                wsObject.Timeout = GetConnectionTimeout();
            }
            catch
            {
                throw;
            }

            return wsObject;
        }

        /// <summary>
        /// Connects to an instance of the AltaNix import web service.
        /// </summary>
        /// <returns>An instance of the AltaNix import web service</returns>
        public static ImportMethods ConnectToImportWebService()
        {
            ImportMethods wsObject = new ImportMethods();
            proxyCredentials proxyInfo = Security.GetProxyCredentials();

            // This is process-wide, the same as in ConnectToAttendanceWebService.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            try
            {
                wsObject.UserAgent = wsObject.UserAgent = Constants.UserAgent;
                if (proxyInfo.useProxy == true)
                {
                    WebProxy proxyDetails = new WebProxy();

                    //// if the user wants to use IE settings, then set them into the webreqest
                    if (proxyInfo.useIESettings == true)
                    {
                        proxyDetails = WebProxy.GetDefaultProxy();
                    }
                    else
                    {
                        //// if not, then work out the protocol to add to the address
                        string theAddress = proxyInfo.proxyAddress;

                        // The port is appended the same way as for the attendance client, so the
                        // address still needs a scheme.
                        if (proxyInfo.proxyPort != "")
                        {
                            theAddress = theAddress + ":" + proxyInfo.proxyPort;
                        }

                        Uri proxyAddress = new Uri(theAddress);
                        proxyDetails.Address = proxyAddress;
                    }

                    //// send authenticated details
                    if (proxyInfo.proxyUsername.Length > 0 && proxyInfo.proxyPassword.Length > 0)
                    {
                        NetworkCredential proxyCred = new NetworkCredential();
                        proxyCred.UserName = proxyInfo.proxyUsername;
                        proxyCred.Password = proxyInfo.proxyPassword;

                        proxyDetails.Credentials = proxyCred;
                    }

                    wsObject.Proxy = proxyDetails;
                }

                // Set the URL and timeout period
                wsObject.Url = Constants.wsurl + "ImportMethods.asmx";
                wsObject.Timeout = GetConnectionTimeout();
            }
            catch
            {
                throw;
            }

            return wsObject;
        }

        /// <summary>
        /// Connects to an instance of the AltaNix security web service.
        /// </summary>
        /// <returns>An instance of the AltaNix security web service</returns>
        public static SecurityMethods ConnectToSecurityWebService()
        {
            SecurityMethods wsObject = new SecurityMethods();
            proxyCredentials proxyInfo = Security.GetProxyCredentials();

            // This is process-wide, the same as in ConnectToAttendanceWebService.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            try
            {
                wsObject.UserAgent = wsObject.UserAgent = Constants.UserAgent;
                if (proxyInfo.useProxy == true)
                {
                    WebProxy proxyDetails = new WebProxy();

                    //// if the user wants to use IE settings, then set them into the webreqest
                    if (proxyInfo.useIESettings == true)
                    {
                        proxyDetails = WebProxy.GetDefaultProxy();
                    }
                    else
                    {
                        //// if not, then work out the protocol to add to the address
                        string theAddress = proxyInfo.proxyAddress;

                        // The port is appended the same way as for the attendance client, so the
                        // address still needs a scheme.
                        if (proxyInfo.proxyPort != "")
                        {
                            theAddress = theAddress + ":" + proxyInfo.proxyPort;
                        }

                        Uri proxyAddress = new Uri(theAddress);
                        proxyDetails.Address = proxyAddress;
                    }

                    //// send authenticated details
                    if (proxyInfo.proxyUsername.Length > 0 && proxyInfo.proxyPassword.Length > 0)
                    {
                        NetworkCredential proxyCred = new NetworkCredential();
                        proxyCred.UserName = proxyInfo.proxyUsername;
                        proxyCred.Password = proxyInfo.proxyPassword;

                        proxyDetails.Credentials = proxyCred;
                    }

                    wsObject.Proxy = proxyDetails;
                }

                // Set the URL and timeout period
                wsObject.Url = Constants.wsurl + "SecurityMethods.asmx";
                wsObject.Timeout = GetConnectionTimeout();
            }
            catch
            {
                throw;
            }

            return wsObject;
        }

        /// <summary>
        /// Returns the connection timeout set in the execution configuration file.  If no timeout is stored then it will default to 60 seconds.
        /// </summary>
        /// <returns>The connection timeout in milliseconds.</returns>
        private static int GetConnectionTimeout()
        {
            int timeoutSeconds = 0;

            // Attempt to parse the value from the configuration.  If this fails then default to 60 seconds.
            int timeoutMilliseconds = int.TryParse(ConfigurationSettings.AppSettings["ConnectionTimeOutSeconds"], out timeoutSeconds) ? timeoutSeconds * 1000 : 60000;

            return timeoutMilliseconds;
        }
    }
}
