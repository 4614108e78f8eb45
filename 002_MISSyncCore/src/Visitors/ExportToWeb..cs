/*
 * Uploads the visitor document to the import web service and maps its overall result onto
 * exportSuccess and exportMessage. ExportTo builds the document with the inherited CreateXmlDoc,
 * reads credentials and calls HandleSimsUpload3. It then writes the returned results to feedback
 * and to the log. The inner handler around the upload and the outer handler both record the
 * message in feedback, log the exception and set exportSuccess to false.
 */
using System;
using System.Web; 
using System.Web.Services.Protocols; 
using System.Xml; 
using System.Windows.Forms;
using MISSyncCore.Configuration; 
using MISSyncCore.TALVORIA; 

namespace MISSyncCore.Visitors
{
    public class ExportToWeb : Export
    {
        #region Members
        /// <summary>
        /// When true, the credentials' notify address is sent with the upload; otherwise an empty
        /// address is sent.
        /// </summary>
        private bool notify;
        private string fileName;
        #endregion
        #region Constructor 
        public ExportToWeb(bool notify, System.Collections.ArrayList visitorList)
            : base(visitorList)
        {
            this.notify = notify;
        }
        #endregion
        #region Broker Methods
        public override void ExportTo()
        {
            try
            {
                XmlDocument xmlDoc = CreateXmlDoc();
                webServiceCedentials credentials = Security.GetWebServiceCredentials();
                // A null document becomes an exception that the outer catch reports, so no upload
                // is attempted.
                if (xmlDoc == null)
                {
                    throw new ApplicationException("Null visitor file");
                }

                try
                {
                    ImportMethods importMethods = Configuration.WebService.ConnectToImportWebService();
                    
                    // Add the notification data if needed. 
                    string notificationEmail = "";
                    if (notify) { notificationEmail = credentials.notifyEmail; }

                    // The credential fields, notify address and client version string go to the
                    // service together with the document in one call.
                    ImportResults importResults = importMethods.HandleSimsUpload3(xmlDoc, credentials.username, credentials.password, credentials.orgid, notificationEmail, 4, Constants.MISSyncClientVerion.ToString());
                    feedback.AddText(importResults);

                    // Write to the log file for debugging purposes.
                    string[] feedbackString = Feedback.ConvertImportResultsToStringArray(importResults);
                    // Each line of the converted results is logged at Info level, after the raw
                    // results have gone to feedback.
                    foreach (string log in feedbackString)
                    {
                        LogFile.AddLog(log, LogFile.LogLevel.Info);
                    }

                    // Only these four results change the outcome fields; any other value leaves
                    // them as they were.
                    switch (importResults.OverallResult)
                    {
                        case OverallResultValues.Succeeded:
                            exportSuccess = true;
                            exportMessage = "Succeeded";
                            break;
                        case OverallResultValues.SuccededWithWarnings:
                            exportSuccess = true;
                            exportMessage = "Succeded with warnings";
                            break;
                        case OverallResultValues.Failed:
                            exportSuccess = false;
                            exportMessage = "Failed";
                            break;
                        case OverallResultValues.FailedNewAcademicYearNeeded:
                            exportSuccess = false;
                            exportMessage = "Failed new academic year needed";
                            break;
                    }

                }
                catch (Exception ex)
                {
                    feedback.AddText(ex.Message);
                    LogFile.AddLog(ex);
                    exportSuccess = false;
                    exportMessage = ex.Message;
                }
            }
            catch (Exception ex)
            {
                feedback.AddText(ex.Message);
                LogFile.AddLog(ex);
                exportSuccess = false;
                exportMessage = ex.Message;
            }
        }
        #endregion
    }
}
