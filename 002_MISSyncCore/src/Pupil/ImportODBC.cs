using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Data;
using System.Configuration;
using MISSyncCore.Configuration;
using MISSyncCore.PostProcess;
using System.Linq;

namespace MISSyncCore.Pupil
{
    /// <summary>
    /// An import class for data from spreadsheets. It is derived from base Import class and uses ODBC to
    /// handle the file and then maps the data to an EDCS structure, ready for post processing.
    /// </summary>
    public class ImportODBC : Import
    {
        protected string fileName;                                              //!< Full path of spreadsheet.
        protected string tableName;                                             //!< Schema table name, defaulted and overridden in derived classes.
        protected string tempFile;                                              //!< Full path of temporary file.

        /// <summary>
        /// Separates several source column names, or several flag values, inside one mapping entry.
        /// </summary>
        private const char SplitChar = '|';
        private const string GenderMale = "M";
        private const string GenderFemale = "F";
        /// <summary>
        /// "F" is used both for false here and for female in GenderFemale. The meaning depends on
        /// which field holds it.
        /// </summary>
        private const string BooleanTrue = "T";
        private const string BooleanFalse = "F";
        /// <summary>
        /// Read once per process. Changing the setting needs a restart to take effect.
        /// </summary>
        private static readonly Boolean RemoveDuplicatedPupilsConfig = GetRemoveDuplicatedPupilsConfig();

        private static Boolean GetRemoveDuplicatedPupilsConfig()
        {
            Boolean result;

            // A missing or unparseable value counts as false, so duplicates are kept by default.
            return (Boolean.TryParse(ConfigurationSettings.AppSettings["RemoveDuplicatedPupils"], out result) && result);
        }

        /// <summary>
        /// Main constructor.
        /// </summary>
        /// <param name="mappings">A column map for local data to EDCS columns.</param>
        /// <param name="fileName">Full path of spreadsheet.</param>
        /// <param name="isPupilsImport">Name says it all...</param>
        public ImportODBC(Mapping mappings, string fileName, bool isPupilsImport)
            : base(mappings, isPupilsImport)
        {
            this.fileName = fileName;
            this.tableName = string.Empty;
            // Null here means no copy exists yet. The hash code relies on that to fall back to
            // fileName.
            this.tempFile = null;
        }

        private static void FixColumnNames(DataTable table)
        {
            foreach (DataColumn column in table.Columns)
            {
                // Headers are normalised the same way as the mapped names in GetMappedColumnNames,
                // so "Date of Birth" and "Date_Of_Birth" both match "DateofBirth". A rename is
                // skipped if it would clash with an existing column, and that column keeps its raw
                // name.
                string columnName = column.ColumnName.Trim().Replace(" ", string.Empty).Replace("_", string.Empty);

                if (!table.Columns.Contains(columnName))
                {
                    column.ColumnName = columnName;
                }
            }
        }

        private static IEnumerable<string> GetMappedColumnNames(MappedField mappedField)
        {
            // Uses the same trimming and removal of spaces and underscores as FixColumnNames. The
            // two must stay in step or mapped columns stop matching.
            return mappedField.name.Split(SplitChar)
                .Select(x => x.Trim().Replace(" ", string.Empty).Replace("_", string.Empty));
        }

        private static string GetField(DataRow row, MappedField mappedField)
        {
            try
            {
                // An unmapped field yields empty, which leaves that ppRecord field empty.
                if (string.IsNullOrEmpty(mappedField.name))
                {
                    return string.Empty;
                }

                string field = string.Empty;

                // When several columns are mapped, the last non-empty one wins. For example, with
                // "Email1|Email2" and both filled, Email2 is used.
                foreach (string columnName in GetMappedColumnNames(mappedField))
                {
                    if (row.Table.Columns.Contains(columnName))
                    {
                        string value = row[columnName].ToString();

                        if (!string.IsNullOrEmpty(value))
                        {
                            field = value;
                        }
                    }
                }

                return field.Trim();
            }
            catch (Exception)
            {
                // Any read error is treated as an empty cell rather than stopping the row.
                return string.Empty;
            }
        }

        /// <summary>
        /// found is false only when the cell is empty or missing, or the read failed. The result
        /// then defaults to female.
        /// </summary>
        private static string GetGenderField(DataRow row, MappedField mappedField, out bool found)
        {
            try
            {
                found = false;

                string field = GetField(row, mappedField);

                if (string.IsNullOrEmpty(field))
                {
                    return GenderFemale;
                }

                found = true;

                if (string.Equals(field, GenderMale, StringComparison.CurrentCultureIgnoreCase)
                    || string.Equals(field, "Male", StringComparison.CurrentCultureIgnoreCase))
                {
                    return GenderMale;
                }

                // Anything not recognised as male, including unknown codes, becomes female.
                // maleFlag must not be null, or the catch returns female with found set to false.
                return mappedField.maleFlag.Split(SplitChar)
                    .Any(flag => string.Equals(field, flag, StringComparison.CurrentCultureIgnoreCase))
                    ? GenderMale
                    : GenderFemale;
            }
            catch (Exception)
            {
                found = false;
                return GenderFemale;
            }
        }

        /// <summary>
        /// An empty or missing value gives "F" with found set to false. That drives the per-line
        /// warning in ImportData.
        /// </summary>
        private static string GetBooleanField(DataRow row, MappedField mappedField, out bool found)
        {
            try
            {
                found = false;

                string field = GetField(row, mappedField);

                if (string.IsNullOrEmpty(field))
                {
                    return BooleanFalse;
                }

                found = true;

                if (string.Equals(field, BooleanTrue, StringComparison.CurrentCultureIgnoreCase)
                    || string.Equals(field, "TRUE", StringComparison.CurrentCultureIgnoreCase)
                    || string.Equals(field, "Y", StringComparison.CurrentCultureIgnoreCase)
                    || string.Equals(field, "YES", StringComparison.CurrentCultureIgnoreCase))
                {
                    return BooleanTrue;
                }

                // trueFlag adds source-specific true values beyond T, TRUE, Y and YES, and is
                // compared case-insensitively.
                return mappedField.trueFlag.Split(SplitChar)
                    .Any(flag => string.Equals(field, flag, StringComparison.CurrentCultureIgnoreCase))
                    ? BooleanTrue
                    : BooleanFalse;
            }
            catch (Exception)
            {
                found = false;
                return BooleanFalse;
            }
        }

        /// <summary>
        /// Parses with the current culture, so "03/04/2010" means the 3rd of April in en-GB. The
        /// result is yyyy-MM-dd, or empty if it cannot be parsed; a value the mapping gives a date
        /// format for is then left as it is, for the post-process that applies that format.
        /// </summary>
        private static string FormatDate(string field, MappedField mappedField)
        {
            try
            {
                string date;

                if (!string.IsNullOrEmpty(field))
                {
                    DateTime sqlDate = Convert.ToDateTime(field);
                    date = sqlDate.ToString("yyyy-MM-dd");
                }
                else
                {
                    date = string.Empty;
                }

                return date;
            }
            catch (Exception)
            {
                return string.IsNullOrEmpty(mappedField.dateFormat) ? string.Empty : field;
            }
        }

        /// <summary>
        /// Gender, ethnicity, religion and free_meal are left out because they always carry a
        /// default or are set to empty. Counting them would make a blank row look populated.
        /// </summary>
        private static int CountPopulatedColumns(ppRecord record)
        {
            int populatedColumns = 0;

            if (!string.IsNullOrWhiteSpace(record.ppAdmissionNumber))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppApartment))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppChosenName))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppCounty))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppDateOfBirth))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppDistrict))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppgroup_code))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppgroup_code1))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppHouseName))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppHouseNumber))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppMeal))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppPostcode))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppRecoup))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppRegGroup))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppSalutation))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppStreet))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppSurname))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppTown))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppUPN))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppDiet))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppfree_meal_start))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppfree_meal_end))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppContactEmail))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppContactMobile))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppFSMTransitionalProtection))
            {
                populatedColumns += 1;
            }

            if (!string.IsNullOrWhiteSpace(record.ppMISID))
            {
                populatedColumns += 1;
            }

            return populatedColumns;
        }

        private static bool IsRecordEmpty(ppRecord record)
        {
            return CountPopulatedColumns(record) == 0;
        }

        /// <summary>
        /// A record counts as a duplicate when UPN, admission number, names and date of birth all
        /// match. The copy with more populated fields is kept. On a tie, the one added first stays.
        /// </summary>
        private static void AddReplacingDuplicates(ICollection<ppRecord> list, ppRecord record)
        {
            ppRecord duplicateRecord = list.FirstOrDefault(x => x.ppUPN == record.ppUPN && x.ppAdmissionNumber == record.ppAdmissionNumber && x.ppChosenName == record.ppChosenName && x.ppSurname == record.ppSurname && x.ppDateOfBirth == record.ppDateOfBirth);

            if (duplicateRecord == null)
            {
                list.Add(record);
            }
            else if (CountPopulatedColumns(record) > CountPopulatedColumns(duplicateRecord))
            {
                list.Remove(duplicateRecord);
                list.Add(record);
            }
        }

        #region Import process
        public override void ImportData()
        {
            // Call our pre-process function, said function is overrideable.
            Preprocess();

            // Jet reads from a copy, presumably so the source file is not opened by OLE DB
            // directly. The copy is deleted in finally.
            this.tempFile = ODBCHelper.CopyToTempFile(this.fileName);

            // Get connection method, said method is overrideable.
            string connectionString = GetConnectionString();
            // Create OLE DB Connector.
            OleDbConnection odbc = new OleDbConnection(connectionString);
            // Declared outside the try because the finally block reports it.
            int rows = 0;                                                       // DEBUG++

            try
            {
                // Open the connection unless it is already open.
                if (odbc.State != ConnectionState.Open)
                    odbc.Open();
                // Retrieve the data adapter using sql string method from overridden.
                OleDbDataAdapter da=new OleDbDataAdapter(GetSqlString(), odbc);
                // Load the data into a DataSet
                DataSet ds = new DataSet(tableName);
                // The table name "MemberData" is used by every lookup below and must match.
                da.Fill(ds, "MemberData");

                // Must run before the rows are read, because GetField looks up the normalised
                // names.
                FixColumnNames(ds.Tables["MemberData"]);

                // Count rows processed..
                // For each DataRow in the DataTable that has been returned as part of the DataSet, this does not follow the
                // normal convention because of the way dfes spread sheets operate, e.g. the preprocess step pulls it together
                // for easier handling within the ODBC framework.
                foreach (DataRow row in ds.Tables["MemberData"].Rows)
                {
                    rows++;                                                     // DEBUG++

                    bool found;
                    // Receives the free_meal found flag from GetBooleanField.
                    bool heeranddis;

                    // Create a new temporary record that will eventually be added to the imported rows list.
                    ppRecord newRow = new ppRecord();

                    // Fill theeDCS pp record with data from the column map, only fields that are via column map get populated. Eg ppFSMTransitionalProtection.
                    newRow.ppAdmissionNumber = GetField(row, colMap.ppAdmissionNumber);
                    newRow.ppApartment = GetField(row, colMap.ppApartment);
                    newRow.ppChosenName = GetField(row, colMap.ppChosenName);
                    newRow.ppCounty = GetField(row, colMap.ppCounty);
                    newRow.ppDateOfBirth = FormatDate(GetField(row, colMap.ppDateOfBirth), colMap.ppDateOfBirth);
                    newRow.ppDistrict = GetField(row, colMap.ppDistrict);
                    newRow.ppgroup_code = GetField(row, colMap.ppgroup_code);
                    newRow.ppgroup_code1 = GetField(row, colMap.ppgroup_code1);
                    newRow.ppHouseName = GetField(row, colMap.ppHouseName);
                    newRow.ppHouseNumber = GetField(row, colMap.ppHouseNumber);
                    newRow.ppMeal = GetField(row, colMap.ppMeal);
                    newRow.ppPostcode = GetField(row, colMap.ppPostcode);
                    newRow.ppRecoup = GetField(row, colMap.ppRecoup);
                    newRow.ppRegGroup = GetField(row, colMap.ppRegGroup);
                    newRow.ppSalutation = GetField(row, colMap.ppSalutation);
                    newRow.ppStreet = GetField(row, colMap.ppStreet);
                    newRow.ppSurname = GetField(row, colMap.ppSurname);
                    newRow.ppTown = GetField(row, colMap.ppTown);
                    newRow.ppUPN = GetField(row, colMap.ppUPN);
                    newRow.ppDiet = GetField(row, colMap.ppDiet);
                    newRow.ppfree_meal = GetBooleanField(row, colMap.ppfree_meal, out heeranddis);
                    newRow.ppfree_meal_start = FormatDate(GetField(row, colMap.ppfree_meal_start), colMap.ppfree_meal_start);
                    newRow.ppfree_meal_end = FormatDate(GetField(row, colMap.ppfree_meal_end), colMap.ppfree_meal_end);
                    // Ethnicity and religion are never read from ODBC sources, even when they are
                    // mapped.
                    newRow.ppEthnicity = string.Empty;
                    newRow.ppReligion = string.Empty;
                    newRow.ppGender = GetGenderField(row, colMap.ppGender, out found);
                    newRow.ppContactEmail = GetField(row, colMap.ppContactEmail);
                    newRow.ppContactMobile = GetField(row, colMap.ppContactMobile);
                    newRow.ppFSMTransitionalProtection = GetField(row, colMap.ppFSMTransitionalProtection);

                    // A warning is added per line, so a file with no free_meal column gives one
                    // message for every row.
                    if (!heeranddis)
                    {
                        // If this boolean has not been defined in the import file, it will be defaulted and flagged up here, not an error as such.
                        feedback.AddText("Line "+rows+" Column:"+colMap.ppfree_meal.name+" is not present, assuming "+newRow.ppfree_meal);
                        LogFile.AddLog("Column:" + colMap.ppfree_meal.name + " is not present, assuming " + newRow.ppfree_meal + " in record " + rows, LogFile.LogLevel.Warning);
                    }

                    if (!found)
                    {
                        // If the gender was not found in file, a default has been used and is flagged up here. Again not an error.
                        feedback.AddText("Line " + rows + " Column:" + colMap.ppGender.name + "is not present, assuming " + newRow.ppGender);
                        LogFile.AddLog("Column:" + colMap.ppGender.name + "is not present, assuming " + newRow.ppGender + " in record " + rows, LogFile.LogLevel.Warning);
                    }

                    // Add to list of imported pupil rows if available.
                    if (!IsRecordEmpty(newRow))
                    {
                        if (RemoveDuplicatedPupilsConfig)
                        {
                            AddReplacingDuplicates(importedRows, newRow);
                        }
                        else
                        {
                            this.importedRows.Add(newRow);
                        }
                    }
                }

                // Run the default post process over the imported records.
                feedback.AddText("Running default post process");
                LogFile.AddLog("Running default post process", LogFile.LogLevel.Info);

                Default postProcess = new Default(colMap);
                // The post process may return a different list, so the field is reassigned.
                importedRows = postProcess.PostProcess(importedRows);
            }
            catch(Exception ex)
            {
                // Oops
                feedback.AddText(ex.Message);
                LogFile.AddLog(ex);
                // The connection string and SQL are logged to help work out failures in the
                // provider or the sheet name.
                LogFile.AddLog("constr: " + connectionString + "\n\n\nsqlstr: " + GetSqlString(), LogFile.LogLevel.Info);
                // The exception is rethrown after the finally block runs, so the hash is still
                // computed on failure.
                throw;
            }
            finally
            {
                // If the connection is open, close it.
                if (odbc.State != ConnectionState.Closed)
                    odbc.Close();
                feedback.AddText("Finished import of " + rows + " lines");
                LogFile.AddLog("Finished import of " + rows + " lines", LogFile.LogLevel.Info);

                // Calculate the hash using either a temporary file or the origianl source file if no pre process happened.
                MD5CryptoServiceProvider getHash = new MD5CryptoServiceProvider();
                byte[] hash;
                // tempFile has been set by CopyToTempFile by this point. fileName is used only if
                // that returned null.
                FileStream readFile = File.OpenRead(tempFile ?? fileName);
                byte[] fileBytes = new byte[readFile.Length];   // ie. the whole file.
                // A single Read call and an int cast assume the file fits in one read below 2 GB.
                readFile.Read(fileBytes, 0, (int)readFile.Length);    // Read the entire file into a byte array
                hash = getHash.ComputeHash(fileBytes);
                // The raw MD5 bytes are decoded through the system code page, not hex. The stored
                // value only stays comparable on machines with the same default encoding.
                this.reportHash = Encoding.Default.GetString(hash);   // Hash Udders.. 
                readFile.Close();

                // Remove the temporary file from the disk.
                ODBCHelper.DeleteTempFile(this.tempFile);
                // Reset so the next call or GetExcelSheetNames does not reuse a deleted path.
                this.tempFile = null;

                // Remove any other temporary files.
                RemoveTempFile(); 
            }
        }
        #endregion

        /// <summary>
        /// The base returns empty, so subclasses must override these two before ImportData can open
        /// a connection.
        /// </summary>
        protected virtual string GetConnectionString()
        {
            return "";
        }

        protected virtual string GetSqlString()
        {
            return "";
        }

        protected override void Preprocess()
        {
        }

        public override ArrayList GetColumnHeadings()
        {
            return new ArrayList();
        }
    }
}
