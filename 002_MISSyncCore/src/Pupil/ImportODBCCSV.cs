using System;
using System.Collections;
using System.Text;
using System.Data.OleDb;
using System.IO;
using MISSyncCore.Configuration;
using MISSyncCore.PostProcess;

namespace MISSyncCore.Pupil
{
    /// <summary>
    /// ODBC import class for CSV files, inherits from ODBC rather than Import as the nuts and bolts of the handling 
    /// is the same.
    /// </summary>
    public class ImportODBCCSV : ImportODBC
    {
        /// <summary>
        /// Main constructor
        /// </summary>
        /// <param name="mappings">Base class import.</param>
        /// <param name="fileName">Absolute path of CSV file.</param>
        /// <param name="isPupilsImport">Specify if this import is for importing as well, as opposed to just retrieving.</param>
        public ImportODBCCSV(Mapping mappings, string fileName, bool isPupilsImport)
            : base(mappings, fileName, isPupilsImport)
        {
            // Unused for the query, which selects from the file name itself.
            tableName = "MyTable";                                                  // Set Default table OLEDB name.
            dataSource = DataSource.MisSyncImportCSV;                               // Data source type.
        }

        protected override string GetConnectionString()
        {
            // The Jet text driver takes the folder as its data source, and the file name becomes
            // the table name in GetSqlString. HDR=Yes makes the first line of the file supply the
            // column names.
            return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source='" 
                    + fileName.Substring(0, (fileName.LastIndexOf("\\") + 1)) 
                    + "';Extended Properties='Text;HDR=Yes;FMT=Delimited'";
        }

        protected override string GetSqlString()
        {
            StringBuilder sql=new StringBuilder();
            sql.Append("SELECT * FROM [");
            // Uses fileName after Preprocess, so it is the pre-processed temp file, not the user's
            // file.
            sql.Append(fileName.Substring(fileName.LastIndexOf("\\") + 1));
            sql.Append("]");
            return sql.ToString();
        }

        /// <summary>
        /// Our big external call for buisness from outside. External classes need to know what headers are present and 
        /// have no knowledge of how the source is read.
        /// </summary>
        /// <returns>ArrayList of header columns eg. fish,cavaich,nutting.</returns>
        public override System.Collections.ArrayList GetColumnHeadings()
        {
            ArrayList columnHeaders = new ArrayList();

            try
            {
                // Have to read first line, in case it has headers, makes mapping easier to check.
                StreamReader sr = File.OpenText(fileName);
                string line = "";
                // Reads headerLineOn lines and keeps the last. With headerLineOn at 0, line stays
                // empty and one empty heading comes back.
                for (int count = 0; count < colMap.headerLineOn; count++)//i.e. headers are on line 2
                    line = sr.ReadLine();
                sr.Close();
                // Remove quotation marks that dfes csv files have for some reason.
                line = line.Replace("\"", "");
                // The separator comes from the mapping, not from the comma Jet assumes by default.
                foreach (string header in line.Split(colMap.mappingColumnSeparator))
                    columnHeaders.Add(header);
            }
            catch
            {
            }
            return columnHeaders;
        }

        #region Overridden Preprocess
        /// <summary>
        /// Pre-process step that runs the default pre process over the original file into a temporary file
        /// to enable simple ODBC retrieval.
        /// </summary>
        protected override void Preprocess()
        {
            feedback.AddText("Running default pre process");
            LogFile.AddLog("Running default pre process", LogFile.LogLevel.Info);

            Default preProcess=new Default(colMap);
            // The rest of the import then reads the cleaned copy, and ImportData's hash is taken
            // from that copy rather than the user's file.
            string file=preProcess.PreProcess(fileName,AllocateATempFile(fileName), colMap.headerLineOn);
            fileName = file;
        }
        #endregion
    }
}
