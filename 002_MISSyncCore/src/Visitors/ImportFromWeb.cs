/*
 * Fills the visitor list from the import web service. ImportData requests the organisation's
 * visitors with the stored credentials and appends each returned record with a non-empty ID to the
 * existing list.
 */
using System;
using System.Web; 
using System.Web.Services.Protocols; 
using System.Windows.Forms;
using MISSyncCore.Configuration; 
using MISSyncCore.TALVORIA; 

namespace MISSyncCore.Visitors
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
            // Read outside the try, so a credentials failure reaches the caller rather than the
            // log.
            webServiceCedentials credentials = Security.GetWebServiceCredentials();

            try
            {
                ImportMethods importMethods = Configuration.WebService.ConnectToImportWebService();

                VisitorContainer[] results = importMethods.HandleVisitorDataRequest(credentials.username, credentials.password, credentials.orgid);
                foreach (VisitorContainer result in results)
                {
                    Import.VisitorRecord vis = new VisitorRecord();
                    vis.UID = result.ID;
                    vis.Forename = result.ForeName;
                    vis.Surname = result.LastName;
                    vis.YearGroup = result.YearGroup;
                    vis.ClassGroup = result.ClassGroup;
                    if ((vis.UID != null) && (vis.UID != "")) { AddVisitor(vis); }
                }
            }
            catch (Exception ex)
            {
                // Errors after the credentials step are logged and swallowed, and visitors added
                // before the failure remain.
                LogFile.AddLog(ex);
            }
        }
        #endregion 
    }
}
