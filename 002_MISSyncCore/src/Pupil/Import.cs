using System;
using System.Collections;
using System.IO;
using MISSyncCore.Configuration;

namespace MISSyncCore.Pupil
{
    /// <summary>
    /// Base import class.
    /// </summary>
    public abstract class Import
    {
        #region EDCS Column Order
        /// <summary>
        /// Keeps the same field order as ppRecord, with errorFlag at zero. Nothing in these files
        /// reads it, so it has to be reordered by hand whenever a field is added to ppRecord.
        /// </summary>
        private enum colOrder
        {
            errorFlag = 0,
            ppAdmissionNumber,
            ppApartment,
            ppChosenName,
            ppCounty,
            ppDateOfBirth,
            ppDiet,
            ppDistrict,
            ppEthnicity,
            ppfree_meal,
            ppfree_meal_start,
            ppfree_meal_end,
            ppGender,
            ppgroup_code,
            ppgroup_code1,
            ppHouseName,
            ppHouseNumber,
            ppMeal,
            ppPostcode,
            ppRecoup,
            ppRegGroup,
            ppReligion,
            ppSalutation,
            ppStreet,
            ppSurname,
            ppTown,
            ppUPN,
            ppWeeklyMealPattern,
            ppMISID,
            ppContactEmail,
            ppContactMobile,
            ppFSMTransitionalProtection
        }
        #endregion

        /// <summary>
        /// EDCS columns.
        /// </summary>
        public class ppRecord
        {
            /// <summary>
            /// True marks a row that failed a check. It shows up only through grErrorFlag as "!" or
            /// a blank.
            /// </summary>
            public bool errorFlag;
            public string ppAdmissionNumber;
            public string ppApartment;
            public string ppChosenName;
            public string ppCounty;
            public string ppDateOfBirth;
            public string ppDiet;
            public string ppDistrict;
            public string ppEthnicity;
            public string ppfree_meal;
            public string ppfree_meal_start;
            public string ppfree_meal_end;
            public string ppGender;
            public string ppgroup_code;
            public string ppgroup_code1;
            public string ppHouseName;
            public string ppHouseNumber;
            public string ppMeal;
            public string ppPostcode;
            public string ppRecoup;
            public string ppRegGroup;
            public string ppReligion;
            public string ppSalutation;
            public string ppStreet;
            public string ppSurname;
            public string ppTown;
            public string ppUPN;
            /// <summary>
            /// The phone numbers, parent details and parent emails have no entry in colOrder and
            /// are never filled by the ODBC import. They are left for the virtual merge methods to
            /// fill.
            /// </summary>
            public ArrayList ppPhoneNumbers;
            public ArrayList ppParentDetails;
            public string ppParentEmails;
            public string ppWeeklyMealPattern;
            public string ppMISID;
            public string ppContactEmail;
            public string ppContactMobile;
            public string ppFSMTransitionalProtection;

            /// <summary>
            /// Read-only on purpose, since the grid shows the flag as a single character. Every
            /// other gr property is a plain pass-through to its pp field.
            /// </summary>
            public string grErrorFlag { get { return errorFlag ? "!" : " "; }}
            public string grAdmissionNumber { get { return ppAdmissionNumber; } set { ppAdmissionNumber = value; } }
            public string grApartment { get { return ppApartment; } set { ppApartment = value;}}
            public string grChosenName { get { return ppChosenName; } set { ppChosenName = value;}}
            public string grCounty { get { return ppCounty; } set { ppCounty = value;}}
            public string grDateOfBirth { get { return ppDateOfBirth; } set { ppDateOfBirth = value;}}
            public string grDiet { get { return ppDiet; } set { ppDiet = value;}}
            public string grDistrict { get { return ppDistrict; } set { ppDistrict = value;}}
            public string grEthnicity { get { return ppEthnicity; } set { ppEthnicity = value;}}
            public string grfree_meal { get { return ppfree_meal; } set { ppfree_meal = value;}}
            public string grfree_meal_start { get { return ppfree_meal_start; } set { ppfree_meal_start = value;}}
            public string grfree_meal_end { get { return ppfree_meal_end; } set { ppfree_meal_end = value;}}
            public string grGender { get { return ppGender; } set { ppGender = value;}}
            public string grgroup_code { get { return ppgroup_code; } set { ppgroup_code = value;}}
            public string grgroup_code1{ get { return ppgroup_code1; } set { ppgroup_code1 = value;}}
            public string grHouseName { get { return ppHouseName; } set { ppHouseName = value;}}
            public string grHouseNumber { get { return ppHouseNumber; } set { ppHouseNumber = value;}}
            public string grMeal { get { return ppMeal; } set { ppMeal = value;}}
            public string grPostcode { get { return ppPostcode; } set { ppPostcode = value;}}
            public string grRecoup { get { return ppRecoup; } set { ppRecoup = value;}}
            public string grRegGroup { get { return ppRegGroup; } set { ppRegGroup = value;}}
            public string grReligion { get { return ppReligion; } set { ppReligion = value;}}
            public string grSalutation { get { return ppSalutation; } set { ppSalutation = value;}}
            public string grStreet { get { return ppStreet; } set { ppStreet = value;}}
            public string grSurname { get { return ppSurname; } set { ppSurname = value;}}
            public string grTown { get { return ppTown; } set { ppTown = value;}}
            public string grUPN { get { return ppUPN; } set { ppUPN = value;}}
            public string grWeeklyMealPattern { get { return ppWeeklyMealPattern; } set { ppWeeklyMealPattern = value; } }
            public string grMISID { get { return ppMISID; } set { ppMISID = value; } }
            public string grContactEmail { get { return ppContactEmail; } set { ppContactEmail = value; } }
            public string grContactMobile { get { return ppContactMobile; } set { ppContactMobile = value; } }
            public string grFSMTransitionalProtection { get { return ppFSMTransitionalProtection; } set { ppFSMTransitionalProtection = value; } }

            /// <summary>
            /// Default constructor, initialises every field to an empty value.
            /// </summary>
            public ppRecord()
            {
                // Every string starts empty rather than null, so the emptiness and duplicate
                // checks can compare fields without null guards.
                errorFlag = false;
                ppAdmissionNumber = "";
                ppApartment = "";
                ppChosenName = "";
                ppCounty = "";
                ppDateOfBirth = "";
                ppDistrict = "";
                ppDiet = "";
                ppEthnicity = "";
                ppfree_meal = "";
                ppfree_meal_start = "";
                ppfree_meal_end = "";
                ppGender = "";
                ppgroup_code = "";
                ppgroup_code1 = "";
                ppHouseName = "";
                ppHouseNumber = "";
                ppMeal = "";
                ppPostcode = "";
                ppRecoup = "";
                ppRegGroup = "";
                ppReligion = "";
                ppSalutation = "";
                ppStreet = "";
                ppSurname = "";
                ppTown = "";
                ppUPN = "";
                // The lists are created here so callers can add to them without checking for null
                // first.
                ppPhoneNumbers = new ArrayList();
                ppParentDetails = new ArrayList();
                ppParentEmails = "";
                ppWeeklyMealPattern = "";
                ppMISID = "";
                ppContactEmail = "";
                ppContactMobile = "";
                ppFSMTransitionalProtection = "";
            }
        }

        /// <summary>
        /// Shared by every derived importer. It holds the source column names and the flag values
        /// used when reading each field.
        /// </summary>
        protected Mapping colMap;                                                   //!< Globally accessible column map for, well, everything really.
        protected SortableBindingList<ppRecord> importedRows;                       //!< List of imported pupils.
        /// <summary>
        /// Filled only at the end of an import, and written to config only when SaveReportHash is
        /// called.
        /// </summary>
        protected string reportHash;                                                //!< Hash value of file that can be used to determine changes in the source.
        /// <summary>
        /// Paths handed out by AllocateATempFile. RemoveTempFile deletes them and then clears the
        /// list.
        /// </summary>
        private ArrayList tempFiles;                                                //!< List of temporary file created during import process.
        protected Feedback feedback;                                                //!< List of messages.
        protected DataSource dataSource;                                            //!< Data source for import.

        public string ReportHash                                                   //!< Public property for getting hash value of source.
        {
            get { return reportHash; }
        }

        public SortableBindingList<ppRecord> ImportedRows                           //!< Public property for accessing list of imported pupils. 
        {
            get { return importedRows; }
        }

        /// <summary>
        /// The setter lets a caller swap in its own message list before an import runs.
        /// </summary>
        public Feedback ResultListForActivities                                            //!< Public property for sending list of messages to calling activity.
        {
            get { return feedback; }
            set { feedback = value; }
        }

        public DataSource DataSource                                               //!< Public property for getting data source.
        {
            get { return dataSource; }
        }

        /// <summary>
        /// Main constructor
        /// </summary>
        /// <param name="mappings">A map for source data to EDCS columns.</param>
        /// <param name="isPupilsImport">Specify if this import is for importing as well, as opposed to just retrieving.</param>
        public Import(Mapping mappings, bool isPupilsImport)
        {
            // The isPupilsImport argument is accepted but not stored here.
            colMap = mappings;                                                      // Global column map.
            importedRows=new SortableBindingList<ppRecord>();                       // Create empty list.
            tempFiles=new ArrayList();                                              // Create empty list.
            feedback=new Feedback();                                   // Crreate empty list.
            // Derived constructors overwrite this with their own source type.
            dataSource = DataSource.NotGiven;                                       // Set default not given.
        }

        /// <summary>
        /// Public method for an Import to call if there has been a successfull import and only then will the
        /// new hash value overwrite the old one.
        /// </summary>
        public void SaveReportHash()
        {
            // The caller has to decide that the import succeeded before calling this. Otherwise a
            // failed run would replace the stored hash, and later change detection would compare
            // against it.
            Sims.SaveHashToConfig(reportHash);                                    // Save it.
        }

        /// <summary>
        /// This should be called when someone needs a temporary file to write to.
        /// </summary>
        /// <param name="fileName">Absolute path of original file name, this will be used to help construct the temp file name.</param>
        /// <returns>Full path to temporay file.</returns>
        public string AllocateATempFile(string fileName)
        {
            // Any failure returns an empty path and adds feedback instead of throwing. Callers
            // must be ready for an empty string.
            try
            {
                // Get the our temp space.
                string path = Constants.TempPath;
                // Initialise current
                string current="";
                // Retrieve the trailing file name.
                try
                {
                    // Takes the text between the last backslash (or slash, as mono's file dialogs
                    // give) and the last dot. For example, C:\data\pupils.v2.csv gives "pupils.v2",
                    // which then becomes "pupils v2" with the dot removed. A name without a dot
                    // makes the length negative and falls through to the catch.
                    int folderEnd = fileName.LastIndexOfAny(new char[] { '\\', '/' });
                    current = fileName.Substring(folderEnd+1,fileName.LastIndexOf(".")-(folderEnd+1));
                    // Dots are stripped so the only dot left in the temp name is the one before
                    // .tmp.
                    current = current.Replace(".","");
                }
                catch
                {
                    // Covers a null fileName and a name without an extension.
                    current = "temp";
                }
                // If it is still empty we are havin' a lend, go graciously.
                if (current == null || current == "") current = "temp";
                // First pass at the temp file
                string tempFile=path+"\\"+current+".tmp";
                // In case it doesn't exist as yet, create it
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                // Keep trying until we get an unused temporary file.
                int count=1;
                // Appends (1), (2) and so on until a name is free. For example, pupils.tmp is
                // followed by pupils(1).tmp. The check and the later create are not atomic.
                while (File.Exists(tempFile))
                {
                    tempFile=path+"\\"+current+"("+count+").tmp";
                    count++;
                }
                // This will be used later to clean away temporary files.
                tempFiles.Add(tempFile);
                // return temp file
                return tempFile;
            }
            catch(Exception ex)                                                     // Oops.
            {
                // The same text goes both to feedback and to the log, so the user and support see
                // the same message.
                feedback.AddText("Unable to allocate a temporary file for this process.");    // Feedback to caller.
                LogFile.AddLog(ex);                       // Log this.
                LogFile.AddLog("Unable to allocate a temporary file for this process.",LogFile.LogLevel.Info); // Log.
                return "";                                                          // No file.
            }
        }

        /// <summary>
        /// Method for removing temporary files.
        /// </summary>
        public void RemoveTempFile()
        {
            // A failure on one delete stops the loop and skips the Clear. The remaining paths then
            // stay listed and are tried again on the next call.
            try
            {
                foreach (string tempFile in tempFiles)
                    File.Delete(tempFile);
                tempFiles.Clear();
            }
            catch(Exception ex)
            {
                feedback.AddText("Error removing temporary file, please do manually.");
                LogFile.AddLog(ex);
                LogFile.AddLog("Error removing temporary file, please do manually.",LogFile.LogLevel.Info);
            }

        }

        /// <summary>
        /// Does nothing by default. A subclass that has phone data overrides it.
        /// </summary>
        public virtual void MergePupilPhoneNumbers()
        {
        }

        public virtual void MergeContactDetails()
        {
        }

        /// <summary>
        /// Derived importers fill importedRows and set reportHash here.
        /// </summary>
        public abstract void ImportData();                                          //!< Pure virtual function for importing data.
        /// <summary>
        /// May return an empty list when the source has no header concept.
        /// </summary>
        public abstract ArrayList GetColumnHeadings();                              //!< Derived classes shall return a column header list or an empty one.

        /// <summary>
        /// Runs first in ImportData, before any connection string or SQL is built, so it may
        /// replace fileName.
        /// </summary>
        protected abstract void Preprocess();                                      //!< Pre-process fucntion for classes that require it.
    }
}
