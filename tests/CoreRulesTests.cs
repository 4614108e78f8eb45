using System.IO;
using MISSyncCore.Configuration;
using Xunit;

namespace MISSync.Tests
{
    public class CoreRulesTests
    {
        [Fact]
        public void MappingSavedIntoConfigReadsBackWithItsFlags()
        {
            TestData.NewDataFolder();
            Mapping m = Mappings.FillMappingNamesWithDefaultNames(new Mapping());
            m.mappingName = "School CSV";
            m.mappingExt = "csv";
            m.openAs = importType.csv;
            m.mappingColumnSeparator = ';';
            m.headerLineOn = 2;
            m.ppSurname.name = "Last";
            m.ppSurname.required = true;
            m.ppAdmissionNumber.name = "Adno";
            m.ppAdmissionNumber.fieldSize = 6;
            m.ppAdmissionNumber.padWith = "0";
            m.ppfree_meal.name = "FSM";
            m.ppfree_meal.trueFlag = "Y";
            m.ppfree_meal.falseFlag = "N";
            Mappings.SaveNewMapping(m);

            Assert.Contains("School CSV", Mappings.GetMappings().ToArray());
            Mapping back = Mappings.GetMappingByName("School CSV");
            Assert.Equal(importType.csv, back.openAs);
            Assert.Equal(';', back.mappingColumnSeparator);
            Assert.Equal(2, back.headerLineOn);
            Assert.Equal("Last", back.ppSurname.name);
            Assert.True(back.ppSurname.required);
            Assert.False(back.ppAdmissionNumber.required);
            Assert.Equal(6, back.ppAdmissionNumber.fieldSize);
            Assert.Equal("0", back.ppAdmissionNumber.padWith);
            Assert.Equal("Y", back.ppfree_meal.trueFlag);
            Assert.Equal("N", back.ppfree_meal.falseFlag);

            Assert.True(Mappings.DeleteMapping("School CSV"));
            Assert.DoesNotContain("School CSV", Mappings.GetMappings().ToArray());
        }

        [Fact]
        public void PasswdFileIsEncryptedAndReadsBack()
        {
            TestData.NewDataFolder();
            Security.SaveProxyCredentials(true, false, "proxyuser", "secret", "http://127.0.0.1", "3128");
            Security.SaveGUILessUserNameAndPassword("guiless", "pw");

            string raw = File.ReadAllText(Constants.PasswdFile);
            Assert.DoesNotContain("proxyurl", raw);
            Assert.DoesNotContain("127.0.0.1", raw);

            proxyCredentials p = Security.GetProxyCredentials();
            Assert.True(p.useProxy);
            Assert.False(p.useIESettings);
            Assert.Equal("proxyuser", p.proxyUsername);
            Assert.Equal("secret", p.proxyPassword);
            Assert.Equal("http://127.0.0.1", p.proxyAddress);
            Assert.Equal("3128", p.proxyPort);
            string user = null, password = null;
            Security.GetGUILessUserNameAndPassword(ref user, ref password);
            Assert.Equal("guiless", user);
            Assert.Equal("pw", password);
        }

        [Fact]
        public void PasswdDefaultsWhenNoFileExists()
        {
            TestData.NewDataFolder();
            proxyCredentials p = Security.GetProxyCredentials();
            Assert.True(p.useProxy);
            Assert.True(p.useIESettings);
            Assert.Equal("", p.proxyUsername);
            Assert.False(File.Exists(Constants.PasswdFile));
        }

        [Fact]
        public void CsvPreProcessSkipsLinesAboveHeaderAndQuotesEveryField()
        {
            string folder = TestData.NewDataFolder();
            string input = TestData.WriteFile(folder, "in.csv",
                "Report title\nAdno,Surname,Address\n001,Smith,\"1, High St\"\n002,\"O\"\"Neil\",Town\n");
            string output = Path.Combine(folder, "out.csv");

            Assert.Equal(output, new MISSyncCore.PostProcess.Default(new Mapping()).PreProcess(input, output, 2));
            string[] lines = File.ReadAllLines(output);
            Assert.Equal(3, lines.Length);
            Assert.Equal("\"Adno\",\"Surname\",\"Address\"", lines[0]);
            Assert.Equal("\"001\",\"Smith\",\"1 High St\"", lines[1]);
            Assert.Equal("\"002\",\"ONeil\",\"Town\"", lines[2]);
        }
    }
}
