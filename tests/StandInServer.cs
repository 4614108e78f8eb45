/*
 * Starts the test web server as a child process for an xUnit class fixture, with its own new data
 * folder, and kills it when the fixture is disposed. The constructor blocks until the
 * SecurityMethods WSDL downloads, so tests can call the server at once. LogIn then fills
 * Security's static fields with the fixed account and logs in.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using MISSyncCore.Configuration;

namespace MISSync.Tests
{
    /// <summary>
    /// Starts the stand-in AltaNix server (stubs/AltaNixServer) on a port of its own with a fresh
    /// data folder, and points the program's web-service address at it.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        public const string UserName = "school";
        public const string Password = "dinners";
        public const string OrgId = "1001";
        private readonly Process process;
        public readonly string Url;
        public readonly string DataFolder;

        public StandInServer()
        {
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
            string exe = Path.Combine(root, "stubs", "AltaNixServer", "site", "bin", "AltaNixServer.exe");
            string data = DataFolder = Path.Combine(Path.GetTempPath(), "missync-tests", "server-" + Guid.NewGuid().ToString("N"));
            // Every fixture uses this same port, so each server process must have exited before
            // the next one starts.
            int port = 18089;
            Url = "http://127.0.0.1:" + port + "/MISWS/";
            ProcessStartInfo psi = new ProcessStartInfo(exe, port + " \"" + data + "\"");
            psi.UseShellExecute = false;
            process = Process.Start(psi);
            // Polls every 250 ms. The WebException is rethrown once 60 seconds pass or the process
            // has exited, so a server that crashed fails at once instead of waiting out the
            // minute.
            DateTime until = DateTime.Now.AddSeconds(60);
            while (true)
            {
                try
                {
                    new WebClient().DownloadString(Url + "SecurityMethods.asmx?wsdl");
                    break;
                }
                catch (WebException)
                {
                    if (DateTime.Now > until || process.HasExited)
                        throw;
                    Thread.Sleep(250);
                }
            }
            Constants.wsurl = Url;
        }

        /// <summary>
        /// Logs in with the stand-in's test account, as the Login dialog does.
        /// </summary>
        public void LogIn()
        {
            Security.WebSiteUsername = UserName;
            Security.WebsitePassword = Password;
            Security.WebSiteOrgID = OrgId;
            Security.SaveProxyCredentials(false, false, "", "", "", "");
            // The MIS system is passed by its enum name. A false result throws, so a refused login
            // stops the test immediately.
            if (!Security.Login(MisSystems.Other.ToString()))
                throw new InvalidOperationException("The stand-in refused the test account");
        }

        public void Dispose()
        {
            // Kills the process only if it is still running, then waits so it is gone before the
            // fixture returns.
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
        }
    }
}
