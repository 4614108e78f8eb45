/*
 * Reads visitor rows from a spreadsheet sheet through OLE DB and appends one VisitorRecord per
 * row. ImportData works on a temporary copy from ODBCHelper when one is returned. It fills a
 * MemberData table from the sheet query and maps the VisitorID, Surname, ChosenName, YearGroup and
 * ClassGroup columns. Errors are logged with the connection and query strings. The temporary file
 * is cleaned up and the row count logged whether or not the import succeeded.
 */
using System;
using System.Data.OleDb;
using System.Data;
using System.Windows.Forms;
using MISSyncCore.Configuration; 

namespace MISSyncCore.Visitors
{
    public class ImportFromFile : Import
    {
        #region Members
        private string fileName;
        private string sheetName;
        #endregion
        #region Constructor 
        public ImportFromFile(string fileName, string sheetName)
        {
            this.fileName = fileName;
            this.sheetName = sheetName;
        }
        #endregion
        #region Methods
        public override void ImportData()
        {
            string tempFile = null;
            string constr = "";
            string sqlstr = "";
            int count = 0;
            try
            {
                tempFile = ODBCHelper.CopyToTempFile(fileName);

                constr = ODBCHelper.GetConnectionString(tempFile ?? fileName);
                sqlstr = ODBCHelper.GetSqlString(sheetName);

                OleDbConnection myConn = new OleDbConnection(constr); 
                try
                {
                    if (myConn.State != ConnectionState.Open)
                        myConn.Open(); 
                    OleDbDataAdapter adapter = new OleDbDataAdapter(sqlstr, myConn);
                    DataSet data = new DataSet(sheetName);  
                    adapter.Fill(data, "MemberData"); 
                    foreach(DataRow line in data.Tables["MemberData"].Rows)
                    {
                        count++; 
                        Import.VisitorRecord vis = new VisitorRecord();
                        // Each column has its own try, so a missing column blanks only that field.
                        // A DBNull cell also becomes an empty string through ToString.
                        try { vis.UID = line["VisitorID"].ToString(); } catch { vis.UID = ""; }
                        try { vis.Surname = line["Surname"].ToString(); } catch { vis.Surname = ""; }
                        try { vis.Forename = line["ChosenName"].ToString(); } catch { vis.Forename = ""; }
                        try { vis.YearGroup = line["YearGroup"].ToString(); } catch { vis.YearGroup = ""; }
                        try { vis.ClassGroup = line["ClassGroup"].ToString(); } 
                            catch { vis.ClassGroup = ""; }
                        // Rows are added unfiltered, including ones with no VisitorID. Save later
                        // drops entries lacking both UID and Surname.
                        AddVisitor(vis); 
                    }
                }
                catch { throw; }
                finally
                { 
                    // Closes the connection whether filling succeeded or threw. The rethrow above
                    // hands the error on to the outer handler.
                    if(myConn.State != ConnectionState.Closed) 
                        myConn.Close(); 
                }
            }
            catch(Exception fault) 
            {
                LogFile.AddLog(fault);
                LogFile.AddLog("constr: " + constr + "\n\n\nsqlstr: " + sqlstr.ToString(), LogFile.LogLevel.Info);  				
            }
            finally
            {
                //
                // When it has finished cleanup the temporary files created 
                //
                ODBCHelper.DeleteTempFile(tempFile);

                // count reports the rows processed before any failure, e.g. 0 when the file could
                // not be opened.
                LogFile.AddLog("Finished import of " + count + " lines", LogFile.LogLevel.Info); 

            }
        }
        #endregion 
    }
}
