// Stand-in for SIMS .NET's CommandReportImporter.exe, the SIMS tool that imports a report
// definition (.RptDef) into the SIMS database. SIMS itself is a Windows host program and can't be
// had here. This stand-in takes the same switches MIS:Sync passes
//   /USER:name /PASSWORD:pw [/SERVERNAME:s] [/DATABASENAME:d] | /TRUSTED  /REPORT:"file"  /QUIET
// refuses a missing or unreadable report definition, installs the definition into its own store
// (Reports/ beside this program) and prints the message the callers look for.
using System;
using System.IO;
using System.Xml;

namespace CommandReportImporter
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string user = null;
            string report = null;
            bool trusted = false;
            foreach (string arg in args)
            {
                if (arg.StartsWith("/USER:", StringComparison.OrdinalIgnoreCase))
                    user = arg.Substring(6);
                else if (arg.StartsWith("/REPORT:", StringComparison.OrdinalIgnoreCase))
                    report = arg.Substring(8);
                else if (arg.Equals("/TRUSTED", StringComparison.OrdinalIgnoreCase))
                    trusted = true;
            }

            if (!trusted && string.IsNullOrEmpty(user))
            {
                Console.WriteLine("CommandReportImporter: Login failed for user ''.");
                return 2;
            }
            if (string.IsNullOrEmpty(report) || !File.Exists(report))
            {
                Console.WriteLine("CommandReportImporter: The report definition file '" + report + "' was not found.");
                return 3;
            }

            string name;
            XmlDocument definition = new XmlDocument();
            try
            {
                definition.Load(report);
                XmlNode nameNode = definition.SelectSingleNode("/ReportDefinition/Name");
                if (nameNode == null || nameNode.InnerText.Trim() == "")
                    throw new XmlException("The report definition has no name.");
                name = nameNode.InnerText.Trim();
            }
            catch (Exception ex)
            {
                Console.WriteLine("CommandReportImporter: The report definition could not be read. " + ex.Message);
                return 4;
            }

            // MIS:Sync starts this program by a path with backslashes, which mono keeps as given.
            string exe = typeof(Program).Assembly.Location.Replace('\\', Path.DirectorySeparatorChar);
            string store = Path.Combine(Path.GetDirectoryName(exe), "Reports");
            Directory.CreateDirectory(store);
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            definition.Save(Path.Combine(store, name + ".RptDef"));
            Console.WriteLine("CommandReportImporter: Report Definition Successfully Imported (" + name + ")");
            return 0;
        }
    }
}
