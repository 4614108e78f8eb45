/*
 * Reads staff rows from a spreadsheet sheet through OLE DB and appends one StaffRecord per row.
 * ImportData copies the file via ODBCHelper and opens a connection on that copy, or on the
 * original path when no copy is returned. It fills a DataSet table named MemberData from the sheet
 * query and maps named columns onto record fields. Errors are logged along with the connection and
 * query strings. The temporary file is cleaned up and the row count logged whether or not the
 * import succeeds.
 */
using System;
using System.Data.OleDb;
using System.Data;
using System.Windows.Forms;
using MISSyncCore.Configuration; 

namespace MISSyncCore.Staff
{
    public class ImportFromXLSTemplate : Import
    {
        #region Members
        private string fileName;
        private string sheetName;
        #endregion
        #region Constructor 
        public ImportFromXLSTemplate(string fileName, string sheetName)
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
                        Import.StaffRecord staff = new StaffRecord();
                        // Each column is read in its own try, so a missing column blanks only that
                        // field. A DBNull cell also becomes an empty string through ToString.
                        try { staff.UID = line["Staff Identifier"].ToString(); } catch { staff.UID = ""; }
                        try { staff.Surname = line["Surname"].ToString(); } catch { staff.Surname = ""; }
                        try { staff.Forename = line["ChosenName"].ToString(); } catch { staff.Forename = ""; }
                        // Dates are normalised to yyyy-MM-dd. An empty or unparseable cell falls
                        // back to the fixed default in the catch.
                        try { staff.DOB = Convert.ToDateTime(line["DateOfBirth"]).ToString("yyyy-MM-dd"); } catch { staff.DOB = "1980-01-01"; }
                        try { staff.YearGroup = line["YearGroup"].ToString(); } catch { staff.YearGroup = ""; }
                        try { staff.ClassGroup = line["ClassGroup"].ToString(); } catch { staff.ClassGroup = ""; }
                        // Every row is added, including rows with no UID or Surname. Save and the
                        // export filter later drop those.
                        AddStaff(staff); 
                    }
                }
                catch { throw; }
                finally
                { 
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

                // count is the number of rows read before any failure, e.g. 0 if the connection
                // never opened.
                LogFile.AddLog("Finished import of " + count + " lines", LogFile.LogLevel.Info); 

            }
        }
        #endregion 
    }
}
