/*
 * Checks the worksheet names the OleDb importer lists, each ending in $: two for the staff
 * workbook and one for the staff template shipped with the program. It also checks that importing
 * the template's only sheet, which holds headers only, gives an empty staff list. Files are copied
 * into a fresh data folder before use.
 */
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
        /// <summary>
        /// Copies a shipped data file into the given folder and returns the copy's path. File.Copy
        /// throws if the name already exists there.
        /// </summary>
        private static string DataFile(string folder, string name)
        {
            string copy = Path.Combine(folder, name);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name), copy);
            return copy;
        }

        [Fact]
        public void WorksheetNamesAreListedAsJetNamesThem()
        {
            string folder = TestData.NewDataFolder();
            ArrayList sheets = new ImportODBCXLS(new Mapping(), DataFile(folder, "staff.xls"), "", true).GetExcelSheetNames();
            // Names are listed in this order: Staff$, then Notes$.
            Assert.Equal(new object[] { "Staff$", "Notes$" }, sheets.ToArray());

            // The shipped staff import template: one sheet, headers only.
            Assert.True(File.Exists(Constants.StaffTemplateFile));
            string template = Path.Combine(folder, "template.xls");
            File.Copy(Constants.StaffTemplateFile, template);
            Assert.Equal(new object[] { "Sheet1$" }, new ImportODBCXLS(new Mapping(), template, "", true).GetExcelSheetNames().ToArray());
            MISSyncCore.Staff.ImportFromXLSTemplate empty = new MISSyncCore.Staff.ImportFromXLSTemplate(template, "Sheet1$");
            empty.ImportData();
            // A sheet with a header row and no data rows gives no staff records.
            Assert.Empty(empty.StaffList);
        }
    }
}
