using System;
using System.Data.OleDb;
using System.Data;
using MISSyncCore.Configuration;
using MISSyncCore.PostProcess;

namespace MISSyncCore.Pupil
{
    // There are so many versions of MS Excel, it shalln't be playd wiv...
    /// <summary>
    /// ODBC import class intended for Microsoft Exce files, though it is expected that some work-arounds
    /// may well kick-in eventually, it is still possible using the various sources of ODBC connection available.
    /// </summary>
    public class ImportODBCXLS : ImportODBC
    {
        private string sheetName;                                       //!< Name of Worksheet being used in an EXCEL 
                                                                        //   file, usually Sheet 1 or Sheet 01, depends on the source.

        /// <summary>
        /// Main constructor for Excel based import.
        /// </summary>
        /// <param name="mappings">Local to EDCS column map.</param>
        /// <param name="fileName">Absolute path of XLS file.</param>
        /// <param name="sheetName">Name of Worksheet being used in an Excel file, usually Sheet 1 or Sheet 01, depends on the
        /// source, but we pass it in becuase it is user defined in the wizard.</param>
        /// <param name="isPupilsImport">Set true if this is not just a get.</param>
        public ImportODBCXLS(Mapping mappings, string fileName, string sheetName, bool isPupilsImport)
            : base(mappings, fileName, isPupilsImport)
        {
            this.sheetName = sheetName;
            // The sheet name is also used as the DataSet name in ImportData.
            this.tableName = sheetName;
            this.dataSource = DataSource.MisSyncImportXLS;
        }

        protected override string GetConnectionString()
        {
            // At ImportData time tempFile already holds the copy, so Jet opens the copy.
            return ODBCHelper.GetConnectionString(this.tempFile ?? this.fileName);
        }

        /// <summary>
        /// Returns a string that is used by the sql adapter to get data from an XLS file.
        /// </summary>
        /// <returns>Column headings.</returns>
        protected override string GetSqlString()
        {
            return ODBCHelper.GetSqlString(sheetName);
        }

        /// <summary>
        /// Method for enumerating a Excel workbook and passing back any worksheets available, which should be checked
        /// against user defined values in the column map. If the user defines a new sheet, it is likely a brand new file 
        /// has been created by the source, for requesting the latest dataset!
        /// </summary>
        /// <returns>ArrayList of worksheet names in workbook.</returns>
        public System.Collections.ArrayList GetExcelSheetNames()
        {
            OleDbConnection con = new OleDbConnection();
            DataTable dbSchema = new DataTable();

            try
            {
                // This reuses the same tempFile field as ImportData, so the two must not run at
                // the same time on one instance.
                this.tempFile = ODBCHelper.CopyToTempFile(this.fileName);

                con = new OleDbConnection(ODBCHelper.GetConnectionString(this.tempFile ?? this.fileName));
                con.Open();

                // Get schema...
                dbSchema = con.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                // A provider with no table schema yields an empty list rather than an error.
                if (dbSchema == null)
                    return new System.Collections.ArrayList();

                // Store this in an array list, because we want to close the connetion now, we're all done there.
                System.Collections.ArrayList returnSchema = new System.Collections.ArrayList();
                foreach (DataRow drSheet in dbSchema.Rows)
                    returnSchema.Add(drSheet["TABLE_NAME"].ToString());
                return returnSchema;
            }
            catch (Exception ex)
            {
                throw ex;
			}
            finally
            {
                con.Close();
                con.Dispose();
                
                // Runs even on return or throw, so the copy never outlives the call.
                ODBCHelper.DeleteTempFile(this.tempFile);
                this.tempFile = null;

                if (dbSchema != null)
                   dbSchema.Dispose();
            }
        }

        public override System.Collections.ArrayList GetColumnHeadings()
        {
            return new System.Collections.ArrayList(); ;
        }

        protected override void Preprocess()
        {
        }
    }
}
