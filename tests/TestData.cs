/*
 * Helpers that give each test fresh on-disk state and a standard CSV mapping. The assembly
 * attribute turns off parallel runs because NewDataFolder rewrites static Constants fields that
 * every test reads. SchoolMapping's column names match the CSV headers that the tests write.
 */
using System;
using System.IO;
using MISSyncCore.Configuration;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MISSync.Tests
{
    /// <summary>
    /// Points the program's data folder at a fresh temporary folder, as Main does with /config=.
    /// </summary>
    public static class TestData
    {
        public static string NewDataFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "missync-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Constants.AppDataFilesLocation = folder;
            // The client version is set from the main assembly before Config.ValidFile runs, and
            // the test requires ValidFile to return true for the new empty folder.
            Constants.MISSyncClientVerion = typeof(MISSyncMain).Assembly.GetName().Version;
            Assert.True(Config.ValidFile());
            return folder;
        }

        /// <summary>
        /// The "School CSV" mapping of a pupil CSV file with the columns of PupilImportTests.Csv.
        /// </summary>
        public static Mapping SchoolMapping()
        {
            Mapping m = new Mapping();
            m.mappingName = "School CSV";
            m.mappingExt = ".csv";
            m.openAs = importType.csv;
            m.mappingColumnSeparator = ',';
            m.headerLineOn = 1;
            m.ppAdmissionNumber.name = "Adno";
            m.ppAdmissionNumber.required = true;
            m.ppAdmissionNumber.padWith = "0";
            m.ppAdmissionNumber.fieldSize = 6;
            m.ppChosenName.name = "Forename";
            m.ppSurname.name = "Surname";
            m.ppSurname.required = true;
            m.ppgroup_code.name = "Year";
            m.ppRegGroup.name = "Reg";
            // In the CSV, FSM values Y and N stand for true and false, and Sex values Boy and Girl
            // stand for male and female.
            m.ppfree_meal.name = "FSM";
            m.ppfree_meal.trueFlag = "Y";
            m.ppfree_meal.falseFlag = "N";
            m.ppGender.name = "Sex";
            m.ppGender.maleFlag = "Boy";
            m.ppGender.femaleFlag = "Girl";
            m.ppDateOfBirth.name = "DOB";
            m.ppDateOfBirth.dateFormat = "yyyy-mm-dd";
            return m;
        }

        /// <summary>
        /// Returns the full path so callers can pass it straight to an import or to a /datafile=
        /// argument.
        /// </summary>
        public static string WriteFile(string folder, string name, string text)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }
    }
}
