/*
 * Fills the staff list from the import web service. ImportData fetches credentials, requests the
 * organisation's staff records and appends each one that has a UID to whatever the list already
 * holds.
 */
using System;
using System.Web; 
using System.Web.Services.Protocols; 
using System.Windows.Forms;
using MISSyncCore.Configuration; 
using MISSyncCore.TALVORIA;

namespace MISSyncCore.Staff
{
    public class ImportFromWeb : Import
    {
        #region Constructor 
        public ImportFromWeb()
        {
            
        }
        #endregion
        #region Methods
        public override void ImportData()
        {
            // Outside the try block, so a credentials failure propagates to the caller instead of
            // being logged.
            webServiceCedentials credentials = Security.GetWebServiceCredentials();

            try
            { 
                ImportMethods importMethods = Configuration.WebService.ConnectToImportWebService();

                StaffContainer[] results = importMethods.HandleStaffDataRequest(credentials.username, credentials.password, credentials.orgid);
                foreach (StaffContainer result in results)
                {
                    Import.StaffRecord staff = new StaffRecord();
                    staff.UID = result.ID;
                    staff.Forename = result.ForeName;
                    staff.Surname = result.LastName;
                    staff.DOB = result.DateOfBirth;
                    staff.ClassGroup = result.ClassGroup;
                    staff.YearGroup = result.YearGroup;
                    // Records without a UID are dropped here, unlike the spreadsheet import, which
                    // adds every row.
                    if ((staff.UID != null) && (staff.UID != "")) { AddStaff(staff); }
                }
                
            }
            catch (Exception ex)
            {
                // Any service or mapping error is logged and swallowed, and records added before
                // the failure stay in the list.
                LogFile.AddLog(ex);
            }
        }
		#endregion 
    }
}
