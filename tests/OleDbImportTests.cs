using System;
using System.Collections;
using System.IO;
using MISSyncCore.Configuration;
using MISSyncCore.Pupil;
using Xunit;

namespace MISSync.Tests
{
    /// <summary>
    /// The program's own importers reading through System.Data.OleDb (the stand-in off Windows).
    /// </summary>
    public class OleDbImportTests
    {
        private static string DataFile(string folder, string name)
        {
            string copy = Path.Combine(folder, name);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name), copy);
            return copy;
        }

        [Fact]
        public void StaffTemplateWorksheetImports()
        {
            string folder = TestData.NewDataFolder();
            MISSyncCore.Staff.ImportFromXLSTemplate import = new MISSyncCore.Staff.ImportFromXLSTemplate(DataFile(folder, "staff.xls"), "Staff$");
            import.ImportData();

            Assert.Equal(2, import.StaffList.Count);
            MISSyncCore.Staff.Import.StaffRecord first = (MISSyncCore.Staff.Import.StaffRecord)import.StaffList[0];
            Assert.Equal("S001", first.UID);
            Assert.Equal("Jones", first.Surname);
            Assert.Equal("Anne", first.Forename);
            Assert.Equal("1975-03-14", first.DOB);
            Assert.Equal("Kitchen", first.ClassGroup);
        }

        [Fact]
        public void WorksheetNamesAreListedAsJetNamesThem()
        {
            string folder = TestData.NewDataFolder();
            ArrayList sheets = new ImportODBCXLS(new Mapping(), DataFile(folder, "staff.xls"), "", true).GetExcelSheetNames();
            Assert.Equal(new object[] { "Staff$", "Notes$" }, sheets.ToArray());

            // The shipped staff import template: one sheet, headers only.
            Assert.True(File.Exists(Constants.StaffTemplateFile));
            string template = Path.Combine(folder, "template.xls");
            File.Copy(Constants.StaffTemplateFile, template);
            Assert.Equal(new object[] { "Sheet1$" }, new ImportODBCXLS(new Mapping(), template, "", true).GetExcelSheetNames().ToArray());
            MISSyncCore.Staff.ImportFromXLSTemplate empty = new MISSyncCore.Staff.ImportFromXLSTemplate(template, "Sheet1$");
            empty.ImportData();
            Assert.Empty(empty.StaffList);
        }

        [Fact]
        public void CsvWithQuotedCommasImportsOneValuePerColumn()
        {
            string folder = TestData.NewDataFolder();
            string csv = TestData.WriteFile(folder, "pupils.csv",
                "Adno,Surname,Forename,Street\r\n001,Smith,Ann,\"1, High St\"\r\n002,Jones,Bob,Mill Lane\r\n");
            Mapping m = Mappings.FillMappingNamesWithDefaultNames(new Mapping());
            m.openAs = importType.csv;
            m.mappingColumnSeparator = ',';
            m.headerLineOn = 1;
            m.ppAdmissionNumber.name = "Adno";
            m.ppSurname.name = "Surname";
            m.ppChosenName.name = "Forename";
            m.ppStreet.name = "Street";

            ImportODBCCSV import = new ImportODBCCSV(m, csv, true);
            import.ImportData();

            Assert.Equal(2, import.ImportedRows.Count);
            Assert.Equal("001", import.ImportedRows[0].ppAdmissionNumber);
            Assert.Equal("Ann", import.ImportedRows[0].ppChosenName);
            Assert.Equal("1 High St", import.ImportedRows[0].ppStreet);
            Assert.Equal("Mill Lane", import.ImportedRows[1].ppStreet);
        }
    }
}
