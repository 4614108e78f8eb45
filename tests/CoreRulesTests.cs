/*
 * Tests core rules of pupil import, saved credentials and CSV pre-processing. Each test starts
 * with TestData.NewDataFolder, and the later Mappings, Security and PostProcess calls read and
 * write files there. Mappings are saved with Mappings.SaveNewMapping and read back by name before
 * use, so what is tested is the stored copy, not the object built in the test. The credential
 * tests write through Security, look at the raw passwd file, then read the values back through
 * Security.
 */
using System;
using System.IO;
using MISSyncCore.Pupil;
using MISSyncCore.Configuration;
using Xunit;

namespace MISSync.Tests
{
    public class CoreRulesTests
    {
        [Fact]
        public void ImportAppliesTheMappingsFreeMealFlagsAndDateFormat()
        {
            string folder = TestData.NewDataFolder();
            Mapping m = new Mapping();
            m.mappingName = "Free meals";
            m.openAs = importType.csv;
            m.mappingColumnSeparator = ',';
            m.headerLineOn = 1;
            m.ppAdmissionNumber.name = "Adno";
            m.ppSurname.name = "Surname";
            m.ppfree_meal.name = "FSM";
            m.ppfree_meal.trueFlag = "Yes";
            m.ppfree_meal.falseFlag = "No";
            m.ppfree_meal_start.name = "FSMStart";
            m.ppfree_meal_end.name = "FSMEnd";
            m.ppDateOfBirth.name = "DOB";
            // With ddmmyyyy, 25122010 splits into day 25, month 12 and year 2010, which the
            // assertion below expects as 2010-Dec-25.
            m.ppDateOfBirth.dateFormat = "ddmmyyyy";
            // The mapping is saved and then fetched by name, so the import gets the copy read back
            // from config.xml.
            Mappings.SaveNewMapping(m);
            ImportODBCCSV import = new ImportODBCCSV(Mappings.GetMappingByName("Free meals"), TestData.WriteFile(folder, "fsm.csv",
                "Adno,Surname,FSM,FSMStart,FSMEnd,DOB\r\n1,Smith,Yes,,2030-07-20,25122010\r\n2,Jones,No,2024-01-01,,01022011\r\n"), true);
            import.ImportData();

            // Free meals with only an end date start today; no free meals with a start date is flagged.
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), import.ImportedRows[0].ppfree_meal_start);
            Assert.False(import.ImportedRows[0].errorFlag);
            // Row 2 has FSM No but a start date of 2024-01-01, so it is flagged.
            Assert.True(import.ImportedRows[1].errorFlag);
            // A date of birth in the mapping's own format is read with that format.
            Assert.Equal("2010-Dec-25", import.ImportedRows[0].ppDateOfBirth);
        }

        [Fact]
        public void PasswdFileIsEncryptedAndReadsBack()
        {
            // Proxy and window-free login credentials are both saved through Security before the
            // raw passwd file is inspected.
            TestData.NewDataFolder();
            Security.SaveProxyCredentials(true, false, "proxyuser", "secret", "http://127.0.0.1", "3128");
            Security.SaveGUILessUserNameAndPassword("guiless", "pw");

            // The raw text must hold neither the proxyurl key nor the address in plain form; this
            // is how the test checks that the contents are encrypted.
            string raw = File.ReadAllText(Constants.PasswdFile);
            Assert.DoesNotContain("proxyurl", raw);
            Assert.DoesNotContain("127.0.0.1", raw);

            // Reading back must restore every value, including the two booleans saved as true and
            // false.
            proxyCredentials p = Security.GetProxyCredentials();
            Assert.True(p.useProxy);
            Assert.False(p.useIESettings);
            Assert.Equal("proxyuser", p.proxyUsername);
            Assert.Equal("secret", p.proxyPassword);
            Assert.Equal("http://127.0.0.1", p.proxyAddress);
            Assert.Equal("3128", p.proxyPort);
            // Both values come back through ref parameters, so they start as null and the asserts
            // show that they were set.
            string user = null, password = null;
            Security.GetGUILessUserNameAndPassword(ref user, ref password);
            Assert.Equal("guiless", user);
            Assert.Equal("pw", password);
        }

        [Fact]
        public void PasswdDefaultsWhenNoFileExists()
        {
            TestData.NewDataFolder();
            // With no passwd file, the defaults are proxy on, useIESettings on and an empty user
            // name.
            proxyCredentials p = Security.GetProxyCredentials();
            Assert.True(p.useProxy);
            Assert.True(p.useIESettings);
            Assert.Equal("", p.proxyUsername);
            // Reading the defaults does not create the file.
            Assert.False(File.Exists(Constants.PasswdFile));
        }

        [Fact]
        public void CsvPreProcessSkipsLinesAboveHeaderAndQuotesEveryField()
        {
            string folder = TestData.NewDataFolder();
            string input = TestData.WriteFile(folder, "in.csv",
                "Report title\nAdno,Surname,Address\n001,Smith,\"1, High St\"\n002,\"O\"\"Neil\",Town\n");
            string output = Path.Combine(folder, "out.csv");

            // PreProcess returns the output path. The last argument is the header line, 2 here, so
            // the "Report title" line above it is dropped.
            Assert.Equal(output, new MISSyncCore.PostProcess.Default(new Mapping()).PreProcess(input, output, 2));
            string[] lines = File.ReadAllLines(output);
            // Three lines remain: the header and two data rows.
            Assert.Equal(3, lines.Length);
            Assert.Equal("\"Adno\",\"Surname\",\"Address\"", lines[0]);
            // The quoted "1, High St" loses its comma and its quotes and is written as "1 High
            // St". Every field is then quoted again.
            Assert.Equal("\"001\",\"Smith\",\"1 High St\"", lines[1]);
            // The escaped quote in "O""Neil" is dropped entirely, giving ONeil.
            Assert.Equal("\"002\",\"ONeil\",\"Town\"", lines[2]);

            // A Tab separator is kept in config.xml and splits the data lines too.
            Mapping tab = new Mapping();
            tab.mappingName = "Tabs";
            tab.openAs = importType.csv;
            tab.mappingColumnSeparator = '\t';
            Mappings.SaveNewMapping(tab);
            tab = Mappings.GetMappingByName("Tabs");
            new MISSyncCore.PostProcess.Default(tab).PreProcess(TestData.WriteFile(folder, "tab.csv", "Adno\tSurname\n001\tSmith, Jr\n"), output, 1);
            Assert.Equal(new[] { "\"Adno\",\"Surname\"", "\"001\",\"Smith Jr\"" }, File.ReadAllLines(output));
        }
    }
}
