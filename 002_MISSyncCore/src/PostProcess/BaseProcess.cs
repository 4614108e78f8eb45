/*
 * Holds the row checks shared by post-processors that clean imported pupil data against a column
 * mapping. PreProcess rewrites a CSV file with every field quoted. PostProcess walks the imported
 * rows and calls isValid on each, then adds free-meal and duplicate-admission checks, flags
 * failures and drops blank rows. isValid runs StdChecks on each mapped field in turn, which may
 * blank, truncate, pad, reformat dates or replace ampersands, then applies free-meal date rules
 * and name character repairs. Subclasses must set colMap before PostProcess, since every check
 * reads it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace MISSyncCore.PostProcess
{
    public abstract class BaseProcess
    {
        /// <summary>
        /// Blank means every checked field is empty; it is the only state that removes a row from
        /// PostProcess output.
        /// </summary>
        public enum ValidityStates { Valid, Invalid, Blank }

        /// <summary>
        /// Each MappedField holds one column's rules; a field whose name is null is treated as
        /// unmapped and passes untouched.
        /// </summary>
        protected Configuration.Mapping colMap;

        /// <summary>
        /// Wraps every field of each line in double quotes by turning each comma between fields
        /// into "," and quoting both ends. A comma inside a quoted value stays in its field, so "Smith, J"
        /// becomes "Smith, J".
        /// </summary>
        public string PreProcess(string fileName, string tempFileName)
        {
            StreamReader sr = File.OpenText(fileName);
            StreamWriter sw = File.CreateText(tempFileName);
            String lineIn = "";

            while ((lineIn = sr.ReadLine()) != null)
            {
                // The pattern matches a comma only when the rest of the line holds whole pairs of
                // quotes, meaning the comma lies outside any quoted value; all quotes are then
                // stripped from each field. Example: a,"b,c",d gives the fields a, b,c and d,
                // written as "a","b,c","d".
                lineIn = string.Join("\",\"", Regex.Split(lineIn, ",(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))").Select(x => x.Replace("\"", "")));
                sw.WriteLine("\"" + lineIn + "\"");
            }

            sr.Close();
            sw.Close();

            return tempFileName;
        }

        /// <summary>
        /// Returns the checked rows with blank rows removed and failed rows kept but flagged with
        /// errorFlag. On an exception it returns the input list unchanged.
        /// </summary>
        public SortableBindingList<Pupil.Import.ppRecord> PostProcess(SortableBindingList<Pupil.Import.ppRecord> importedRows)
        {
            // Counts every row, blank ones included and starting at 1, so log messages give the
            // row's position in the input.
            int lineNumber = 0;
            SortableBindingList<Pupil.Import.ppRecord> importedRows_filtered = new SortableBindingList<MISSyncCore.Pupil.Import.ppRecord>();

            try
            {
                foreach (Pupil.Import.ppRecord row in importedRows)
                {
                    ValidityStates record_validityState = ValidityStates.Invalid;
                    bool duplicateAdmissionNumber = false;
                    // A foreach variable cannot be passed by ref, so the row goes into a local
                    // that isValid can update.
                    Pupil.Import.ppRecord importedLine = row;
                    lineNumber++;
                    // A row rejected partway through may already have some fields changed by
                    // StdChecks; it is still kept and flagged.
                    record_validityState = isValid(ref importedLine, lineNumber);

                    // now make record specific decisions
                    if (record_validityState != ValidityStates.Blank)
                    {
                        // The importers have already turned the mapped flags into "T"/"F".
                        if (importedLine.ppfree_meal == "T" && importedLine.ppfree_meal_start == "")
                        {
                            // This is tested after isValid, which fills an empty start date with
                            // today when an end date exists, so only a "T" row still without a
                            // start lands here.
                            record_validityState = ValidityStates.Invalid;
                        }

                        // Duplicate check
                        if (row.ppAdmissionNumber != "")
                        {
                            // lineNumber is already one past the current index, so only later rows
                            // are scanned. For three rows sharing a number, the first and second
                            // are flagged and the third finds no later match. The comparison uses
                            // input values, not values padded or truncated by StdChecks.
                            for (int i = lineNumber; i < importedRows.Count; i++)
                            {
                                if (importedRows[i].ppAdmissionNumber == row.ppAdmissionNumber)
                                {
                                    duplicateAdmissionNumber = true;
                                    LogFile.AddLog("Duplicate admission number " + row.ppAdmissionNumber + " in record " + lineNumber.ToString(), LogFile.LogLevel.Error);
                                    importedLine.errorFlag = true;
                                }
                            }
                        }
                    }

                    // Invalid and duplicate rows stay in the output with errorFlag set.
                    if (record_validityState != ValidityStates.Valid || duplicateAdmissionNumber)
                    {
                        importedLine.errorFlag = true;
                    }

                    if (record_validityState != ValidityStates.Blank)
                    {
                        importedRows_filtered.Add(importedLine);
                    }
                }
            }
            catch (Exception x)
            {
                LogFile.AddLog(x);
                return importedRows;
            }

            // An empty result is logged as an error but still returned, so the caller gets an
            // empty list rather than the input.
            if (importedRows_filtered == null || importedRows_filtered.Count == 0)
            {
                LogFile.AddLog("Nothing valid was found.", LogFile.LogLevel.Error);
                return importedRows_filtered;
            }

            return importedRows_filtered;
        }

        protected ValidityStates isValid(ref Pupil.Import.ppRecord importedLine)
        {
            return isValid(ref importedLine, 0);
        }

        /// <summary>
        /// The blank test comes first and returns before any field changes. Gender, meal end date
        /// and weekly meal pattern are not part of it, so a row with values only in those fields
        /// still counts as blank; email and mobile are tested together.
        /// </summary>
        protected ValidityStates isValid(ref Pupil.Import.ppRecord importedLine, int lineNumber)
        {
            ValidityStates result = ValidityStates.Valid;

            #region Blank check
            if (
                    (importedLine.ppAdmissionNumber == null || importedLine.ppAdmissionNumber == "")
                    && (importedLine.ppApartment == null || importedLine.ppApartment == "")
                    && (importedLine.ppChosenName == null || importedLine.ppChosenName == "")
                    && (importedLine.ppCounty == null || importedLine.ppCounty == "")
                    && (importedLine.ppDateOfBirth == null || importedLine.ppDateOfBirth == "")
                    && (importedLine.ppDiet == null || importedLine.ppDiet == "")
                    && (importedLine.ppDistrict == null || importedLine.ppDistrict == "")
                    && (importedLine.ppEthnicity == null || importedLine.ppEthnicity == "")
                    && (importedLine.ppfree_meal == null || importedLine.ppfree_meal == "")
                    && (importedLine.ppfree_meal_start == null || importedLine.ppfree_meal_start == "")
                    && (importedLine.ppgroup_code == null || importedLine.ppgroup_code == "")
                    && (importedLine.ppgroup_code1 == null || importedLine.ppgroup_code1 == "")
                    && (importedLine.ppHouseName == null || importedLine.ppHouseName == "")
                    && (importedLine.ppHouseNumber == null || importedLine.ppHouseNumber == "")
                    && (importedLine.ppMeal == null || importedLine.ppMeal == "")
                    && (importedLine.ppPostcode == null || importedLine.ppPostcode == "")
                    && (importedLine.ppRecoup == null || importedLine.ppRecoup == "")
                    && (importedLine.ppRegGroup == null || importedLine.ppRegGroup == "")
                    && (importedLine.ppReligion == null || importedLine.ppReligion == "")
                    && (importedLine.ppSalutation == null || importedLine.ppSalutation == "")
                    && (importedLine.ppStreet == null || importedLine.ppStreet == "")
                    && (importedLine.ppSurname == null || importedLine.ppSurname == "")
                    && (importedLine.ppTown == null || importedLine.ppTown == "")
                    && (importedLine.ppUPN == null || importedLine.ppUPN == "")
                    && (string.IsNullOrEmpty(importedLine.ppContactEmail) && string.IsNullOrEmpty(importedLine.ppContactMobile))
                    && (importedLine.ppFSMTransitionalProtection == null || importedLine.ppFSMTransitionalProtection == "")
                )
            {
                LogFile.AddLog("Record " + lineNumber.ToString() + " is blank", LogFile.LogLevel.Warning);
                return ValidityStates.Blank;
            }
            #endregion

            // StdChecks reports failure by throwing, never by returning false, so a required-field
            // or date failure lands in the catch below and the row becomes Invalid at the first
            // failing field. Errors such as a date substring beyond the value's length end there
            // too.
            try
            {
                if (!StdChecks(ref importedLine.ppAdmissionNumber, colMap.ppAdmissionNumber, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppApartment, colMap.ppApartment, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppChosenName, colMap.ppChosenName, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppCounty, colMap.ppCounty, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppDateOfBirth, colMap.ppDateOfBirth, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppDiet, colMap.ppDiet, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppDistrict, colMap.ppDistrict, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppEthnicity, colMap.ppEthnicity, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppfree_meal, colMap.ppfree_meal, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppfree_meal_start, colMap.ppfree_meal_start, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppfree_meal_end, colMap.ppfree_meal_end, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppGender, colMap.ppGender, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppgroup_code, colMap.ppgroup_code, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppgroup_code1, colMap.ppgroup_code1, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppHouseName, colMap.ppHouseName, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppHouseNumber, colMap.ppHouseNumber, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppMeal, colMap.ppMeal, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppPostcode, colMap.ppPostcode, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppRecoup, colMap.ppRecoup, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppRegGroup, colMap.ppRegGroup, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppReligion, colMap.ppReligion, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppSalutation, colMap.ppSalutation, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppStreet, colMap.ppStreet, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppSurname, colMap.ppSurname, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppTown, colMap.ppTown, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppUPN, colMap.ppUPN, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppWeeklyMealPattern, colMap.ppWeeklyMealPattern, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppContactEmail, colMap.ppContactEmail, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppContactMobile, colMap.ppContactMobile, lineNumber)) return ValidityStates.Invalid;
                if (!StdChecks(ref importedLine.ppFSMTransitionalProtection, colMap.ppFSMTransitionalProtection, lineNumber)) return ValidityStates.Invalid;

                // These rules run after StdChecks, so an excluded meal field is already "" here.
                // "F" with either date set is invalid, and "T" with neither date is invalid.
                if (importedLine.ppfree_meal == "F")
                    if (importedLine.ppfree_meal_start != "" || importedLine.ppfree_meal_end != "")
                        result = ValidityStates.Invalid;

                if (importedLine.ppfree_meal == "T"
                    && importedLine.ppfree_meal_start == ""
                    && importedLine.ppfree_meal_end == "")
                    result = ValidityStates.Invalid;

                // "T" with only an end date is accepted, and its start becomes today's date in
                // yyyy-MM-dd form.
                if (importedLine.ppfree_meal == "T"
                    && importedLine.ppfree_meal_start == ""
                    && importedLine.ppfree_meal_end != "")
                    importedLine.ppfree_meal_start = DateTime.Today.ToString("yyyy-MM-dd");

                // These calls run for every row that gets this far; a null surname or chosen name
                // makes Replace throw, and the catch then marks the row Invalid.
                importedLine.ppSurname = SimsUnicodeReplacements(importedLine.ppSurname);
                importedLine.ppChosenName = SimsUnicodeReplacements(importedLine.ppChosenName);
            }
            catch (Exception x)
            {
                LogFile.AddLog(x);
                LogFile.AddLog("exception thrown in record " + lineNumber.ToString(), LogFile.LogLevel.Info);
                result = ValidityStates.Invalid;
            }

            return result;
        }

        /// <summary>
        /// Applies one column's rules to a field in place, in this order: exclusion, required
        /// check, truncation, left padding, date rewrite, ampersand replacement. It returns true on
        /// every path that returns, and failure is a thrown exception.
        /// </summary>
        private bool StdChecks(ref String record, Configuration.MappedField checks, int lineNumber)
        {
            if (checks.name == null)
                return true;
            
            // An excluded field is emptied and accepted even when it is marked required, because
            // this check comes first.
            if (checks.excludeFromExport)
            {
                record = "";
                return true;
            }

            // Only a required field can throw here; an optional field with no value needs no
            // further checks.
            if (checks.required)
            {
                if (record == null || record == "")
                {
                    LogFile.AddLog("Required field missing " + checks.name + " in record " + lineNumber.ToString(), LogFile.LogLevel.Error);
                    throw new Exception("Row failed validation");
                }
            }
            if (record == null)
                return true;

            // Truncation comes before padding: with maxFieldSize 3, ABCDE becomes ABC, and a
            // maxFieldSize of 0 or less turns truncation off.
            if (checks.maxFieldSize > 0 && record.Length > checks.maxFieldSize)
            {
                record = record.Substring(0, checks.maxFieldSize);
                LogFile.AddLog("Had to truncate " + checks.name + " in record " + lineNumber.ToString(), LogFile.LogLevel.Warning);
            }

            // Only non-empty values shorter than fieldSize are padded on the left: fieldSize 6
            // with padWith 0 turns 123 into 000123. Convert.ToChar needs padWith to be exactly one
            // character, otherwise it throws and the row becomes Invalid.
            if (checks.padWith != "" && record.Length < checks.fieldSize && record.Length > 0)
            {
                record = record.PadLeft(checks.fieldSize, System.Convert.ToChar(checks.padWith));
                LogFile.AddLog("Field " + checks.name + " was padded in record " + lineNumber.ToString(), LogFile.LogLevel.Warning);
            }

            // A value DateTime.Parse already accepts is left as it is. Otherwise day, month and
            // year are cut from the first-to-last positions of d, m and y in dateFormat, ignoring
            // case. Example: format yyyymmdd with value 20210305 gives d 05, m 03 and y 2021, and
            // the value becomes 2021-Mar-05.
            if (checks.dateFormat != "" && record != null && record != "" && !IsDate(record))
            {
                string[] month = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
                string d = record.Substring(checks.dateFormat.ToLower().IndexOf("d"), checks.dateFormat.ToLower().LastIndexOf("d") - checks.dateFormat.ToLower().IndexOf("d") + 1);
                string m = record.Substring(checks.dateFormat.ToLower().IndexOf("m"), checks.dateFormat.ToLower().LastIndexOf("m") - checks.dateFormat.ToLower().IndexOf("m") + 1);
                string y = record.Substring(checks.dateFormat.ToLower().IndexOf("y"), checks.dateFormat.ToLower().LastIndexOf("y") - checks.dateFormat.ToLower().IndexOf("y") + 1);

                // A numeric month is replaced by its three-letter name, so 03 gives Mar; a number
                // outside 1 to 12 throws and the row becomes Invalid. A non-numeric month is kept
                // as cut.
                if (MISSyncCore.Configuration.Etc.IsNumeric(m))
                {
                    m = month[System.Convert.ToInt32(m) - 1];
                }

                // A year shorter than four characters gets a prefix: values below 50 get 20 and
                // others 19, so 21 gives 2021 and 75 gives 1975.
                if (y.Length < 4)
                {
                    if (System.Convert.ToInt32(y) < 50)
                        y = "20" + y;
                    else
                        y = "19" + y;
                }

                record = y + "-" + m + "-" + d;

                // If the rewritten value still does not parse, a required field fails the row,
                // while an optional one keeps the rewritten value and logs only a warning.
                if (!IsDate(record))
                {
                    if (checks.required)
                    {
                        LogFile.AddLog("Date field " + checks.name + " missing or invalid in record " + lineNumber.ToString(), LogFile.LogLevel.Error);
                        throw new Exception("Row failed validation");
                    }
                    else
                        LogFile.AddLog("Date field " + checks.name + " missing or invalid in record " + lineNumber.ToString(), LogFile.LogLevel.Warning);
                }
            }

            // Only an ampersand with a space on each side is replaced, so Tom & Jerry becomes Tom
            // and Jerry while A&B stays unchanged.
            if (checks.replaceAMP)
                record = record.Replace(" & ", " and ");

            return true;
        }

        /// <summary>
        /// DateTime.Parse follows the current culture, so which strings count as dates depends on
        /// the machine's settings; null or unparseable input gives false.
        /// </summary>
        protected bool IsDate(String sDate)
        {
            bool result = true;

            try
            {
                DateTime dummyDate = DateTime.Parse(sDate);
            }
            catch
            {
                result = false;
            }

            return result;
        }
        /// <summary>
        /// Maps each listed two-character sequence to the accented letter beside it, working
        /// through the list in order; characters not listed pass through unchanged.
        /// </summary>
        protected string SimsUnicodeReplacements(string name)
        {
            name = name.Replace("Ã€", "À");
            name = name.Replace("Ã\u0081", "Á");
            name = name.Replace("Ã‚", "Â");
            name = name.Replace("Ãƒ", "Ã");
            name = name.Replace("Ã„", "Ä");
            name = name.Replace("Ã…", "Å");
            name = name.Replace("Ãˆ", "È");
            name = name.Replace("Ã‰", "É");
            name = name.Replace("ÃŠ", "Ê");
            name = name.Replace("Ã‹", "Ë");
            name = name.Replace("ÃŒ", "Ì");
            name = name.Replace("Ã\u008D", "Í");
            name = name.Replace("ÃŽ", "Î");
            name = name.Replace("Ã\u008F", "Ï");
            name = name.Replace("Ã’", "Ò");
            name = name.Replace("Ã“", "Ó");
            name = name.Replace("Ã”", "Ô");
            name = name.Replace("Ã–", "Ö");
            name = name.Replace("Ã™", "Ù");
            name = name.Replace("Ãš", "Ú");
            name = name.Replace("Ã›", "Û");
            name = name.Replace("Ãœ", "Ü");
            name = name.Replace("Ã\u00A0", "à");
            name = name.Replace("Ã¡", "á");
            name = name.Replace("Ã¢", "â");
            name = name.Replace("Ã£", "ã");
            name = name.Replace("Ã¥", "å");
            name = name.Replace("Ã¨", "è");
            name = name.Replace("Ã©", "é");
            name = name.Replace("Ãª", "ê");
            name = name.Replace("Ã«", "ë");
            name = name.Replace("Ã¬", "ì");
            name = name.Replace("Ã\u00AD", "í");
            name = name.Replace("Ã®", "î");
            name = name.Replace("Ã¯", "ï");
            name = name.Replace("Ã²", "ò");
            name = name.Replace("Ã³", "ó");
            name = name.Replace("Ã´", "ô");
            name = name.Replace("Ãµ", "õ");
            name = name.Replace("Ã¶", "ö");
            name = name.Replace("Ã¹", "ù");
            name = name.Replace("Ãº", "ú");
            name = name.Replace("Ã»", "û");
            name = name.Replace("Ã¼", "ü");

            return name;
        }
    }
}
