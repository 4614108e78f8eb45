using System;
using System.Data;
using System.Data.OleDb;

namespace MISSyncCore.Others
{
	/// <summary>
	/// Reads visitor records from one sheet of a spreadsheet through OLE DB.
	/// </summary>
	public class ImportFromFile : Import
	{
		private string fileName;
		private string sheetName;

		public ImportFromFile(string fileName, string sheetName)
		{
			this.fileName = fileName;
			this.sheetName = sheetName;
		}

		public override void ImportData()
		{
			//create a copy of the file to open
			string tempFile = null;

			//create a variable for the connection string
			string constr = "";
			//create a variable for the sql string
			string sqlstr = "";

            int line = 0;

			try
			{
				//copy the file and get the filename.
				tempFile = ODBCHelper.CopyToTempFile(fileName);

				//generate the connection string
				constr = ODBCHelper.GetConnectionString(tempFile ?? fileName);
				//generate the sql string
				sqlstr = ODBCHelper.GetSqlString(sheetName);
				//create a connection to the database
				OleDbConnection mycon = new OleDbConnection(constr);

				//open with a fail safe if opening fails leave the connection closed.
				try
				{
					//check that it isn't open first
					if (mycon.State != System.Data.ConnectionState.Open)
						//open it if that's the case.
						mycon.Open();

					//create a data adapter to open the database
					OleDbDataAdapter dta = new OleDbDataAdapter(sqlstr, mycon);
					//setup a data set
					DataSet dts = new DataSet(sheetName);
					//fill the data set with the database rows.
					dta.Fill(dts, "MemberData");

					// Rows are appended to whatever the list already holds; nothing is cleared
					// first.
					foreach (DataRow dtRow in dts.Tables["MemberData"].Rows)
					{
                        line++;
						OtherRecord othNew = new OtherRecord();

						// A missing column throws here, so that field becomes empty rather than
						// ending the import.
						try { othNew.UID = dtRow["VisitorID"].ToString(); }
						catch { othNew.UID = ""; }

						try { othNew.Surname = dtRow["Surname"].ToString(); }
						catch { othNew.Surname = ""; }

						try { othNew.Forename = dtRow["ChosenName"].ToString(); }
						catch { othNew.Forename = ""; }

						try { othNew.YearGroup = dtRow["YearGroup"].ToString(); }
						catch { othNew.YearGroup = ""; }

						try { othNew.ClassGroup = dtRow["ClassGroup"].ToString(); }
						catch { othNew.ClassGroup = ""; }

						AddOther(othNew);
					}
				}
				catch
				{
					throw;
				}
				finally
				{
					//make sure we close that connection
					if (mycon.State != System.Data.ConnectionState.Closed)
						mycon.Close();
				}
			}
			catch (Exception exp)
			{
				LogFile.AddLog(exp);
                // The connection string and query are logged to help trace why opening or reading
                // the sheet failed.
                LogFile.AddLog("constr: " + constr + "\n\n\nsqlstr: " + sqlstr.ToString(), LogFile.LogLevel.Info);
			}
			finally
			{
				//remove the temp file if it exists
				ODBCHelper.DeleteTempFile(tempFile);

				// The count includes rows read before a failure, so it can be non-zero after an
				// error.
				LogFile.AddLog("Finished import of " + line.ToString() + " lines", LogFile.LogLevel.Info);
			}
		}		
	}
}
