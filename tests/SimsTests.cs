/*
 * Runs the Sims class's report downloads, installs and connection test against the shared
 * StandInServer. The constructor logs in and saves MIS credentials that point at a new folder
 * copied from the stubs directory. Each test therefore starts with no Reports folder and no
 * recorded report.
 */
using System;
using System.IO;
using MISSyncCore.Configuration;
using Xunit;

namespace MISSync.Tests
{
    /// <summary>
    /// SIMS report download and install, through the stand-in server and the stand-in
    /// CommandReportImporter (stubs/SIMS).
    /// </summary>
    public class SimsTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;
        private readonly string simsFolder;

        public SimsTests(StandInServer server)
        {
            this.server = server;
            TestData.NewDataFolder();
            Constants.wsurl = server.Url;
            server.LogIn();
            simsFolder = NewSimsFolder();
            // The folder is the third argument, and the tests look for the installed Reports
            // folder beneath it.
            Sims.SaveSimsCredentials("simsuser", "sims pw", simsFolder, false, "", "");
        }

        /// <summary>
        /// A SIMS location holding the stand-in CommandReportImporter.
        /// </summary>
        public static string NewSimsFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "missync-tests", "sims-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Climbs four levels from the test output folder to reach stubs. Directory.GetFiles
            // copies only the files at the top level, not subfolders.
            string stub = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "SIMS");
            foreach (string file in Directory.GetFiles(stub))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            return folder;
        }

        [Fact]
        public void PupilReportIsDownloadedInstalledAndRecorded()
        {
            // The first update installs the report and records the report names, the mapping and
            // version "1". A second call right away finds nothing newer.
            Assert.Equal("Report was installed correctly", Sims.UpdateSimsReport());
            simsCredentials sc = Sims.GetSimsCredentials();
            Assert.Equal("simsuser", sc.username);
            Assert.Equal("AltaNix Pupils", sc.reportName);
            Assert.Equal("AltaNix Pre-admissions", sc.preadReportName);
            Assert.Equal("AltaNix SIMS", sc.mappingToUse);
            Assert.Equal("1", sc.currentReportVersion);
            Mapping mapping = Mappings.GetMappingByName("AltaNix SIMS");
            Assert.Equal(importType.xml, mapping.openAs);
            Assert.Equal("Record", mapping.xmlRecTag);
            Assert.True(mapping.ppSurname.required);
            Assert.True(File.Exists(Path.Combine(simsFolder, "Reports", "AltaNix Pupils.RptDef")));

            Assert.Equal("No updated reports available.", Sims.UpdateSimsReport());
        }

        [Fact]
        public void AttendanceReportIsDownloadedAndInstalled()
        {
            Assert.Equal("Report was installed correctly", Sims.UpdateSimsAttendanceReport());
            Assert.Equal("AltaNix Attendance", Sims.GetPupilAttendanceReportName());
            Assert.Equal(1, Sims.GetPupilAttendanceReportVersion());
            Assert.True(File.Exists(Path.Combine(simsFolder, "Reports", "AltaNix Attendance.RptDef")));
        }

        [Fact]
        public void AnUnreadableReportDefinitionIsRefused()
        {
            string held = Path.Combine(server.DataFolder, "report-pupil.xml");
            string original = File.ReadAllText(held);
            try
            {
                // Replaces the opening <ReportFile> tag and its content with the same tag followed
                // by base64 of plain text, keeping the closing tag. finally restores the file so
                // later tests get the real report.
                File.WriteAllText(held, original.Replace(original.Substring(original.IndexOf("<ReportFile>"), original.IndexOf("</ReportFile>") - original.IndexOf("<ReportFile>")),
                    "<ReportFile>" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("not a report"))));
                Assert.Equal("Report was not installed.", Sims.UpdateSimsReport());
                // A refused report leaves reportName empty and creates no Reports folder.
                Assert.Equal("", Sims.GetSimsCredentials().reportName);
                Assert.False(Directory.Exists(Path.Combine(simsFolder, "Reports")));
            }
            finally
            {
                File.WriteAllText(held, original);
            }
        }

        [Fact]
        public void SimsConnectionTestStopsAtThePlatformCheck()
        {
            // The copied folder fails the path check until an empty CommandReporter.exe is
            // written. With that file present, the test gets as far as the platform check.
            Assert.Equal(simsConnectionTestResults.badSimsPath, Sims.TestSimsConnection("u", "p", simsFolder, false, "", ""));
            File.WriteAllText(Path.Combine(simsFolder, "CommandReporter.exe"), "");
            Assert.Equal(simsConnectionTestResults.platformNotSupported, Sims.TestSimsConnection("u", "p", simsFolder, false, "", ""));
        }
    }
}
