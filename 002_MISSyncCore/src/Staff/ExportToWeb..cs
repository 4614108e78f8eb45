/*
 * Uploads the staff document to the import web service and turns its reply into exportSuccess and
 * exportMessage. ExportTo builds the document, fetches credentials and calls HandleSimsUpload3. It
 * then adds the returned results to feedback and, line by line, to the log. Failures during the
 * upload are caught by the inner handler, which records the message without logging the exception.
 * Failures before it, such as building the document or reading credentials, reach the outer
 * handler, which also logs.
 */
using System;
using System.Web; 
using System.Web.Services.Protocols; 
using System.Xml; 
using System.Windows.Forms; 
using MISSyncCore.Configuration; 
using MISSyncCore.TALVORIA; 

namespace MISSyncCore.Staff
{
    public class ExportToWeb : Export
    {
        #region Members
        /// <summary>
        /// When true, the credentials' notify address is passed to the service; otherwise an empty
        /// address is sent.
        /// </summary>
        private bool notify;
        #endregion
        
        #region Constructor 
        public ExportToWeb(bool notify, System.Collections.ArrayList staffList) 
            : base(staffList) 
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
                webServiceCedentials credentials;
                string notificationEmail = "";
                
                // Read before the inner try block, so a failure here is handled by the outer
                // catch.
                credentials = Security.GetWebServiceCredentials();
                if (xmlDoc != null)
                {
                    try
                    {
                        ImportMethods importMethods = Configuration.WebService.ConnectToImportWebService();

                        // Add the notification data if needed. 
                        
                        if (notify) { notificationEmail = credentials.notifyEmail; }

                        // The document, the credential fields, the notify address and the client
                        // version string are sent together in one call.
                        ImportResults importResults = importMethods.HandleSimsUpload3(xmlDoc, credentials.username, credentials.password, credentials.orgid, notificationEmail, 4, MISSyncCore.Configuration.Constants.MISSyncClientVerion.ToString());
                        feedback.AddText(importResults);

                        // Write to the log file for debugging purposes.
                        string[] feedbackString = Feedback.ConvertImportResultsToStringArray(importResults);
                        foreach (string log in feedbackString)
                        {
                            LogFile.AddLog(log, LogFile.LogLevel.Info);
                        }

                        // Result values not listed here leave exportSuccess and exportMessage
                        // unchanged.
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
                        exportSuccess = false;
                        exportMessage = ex.Message;
                    }

                }
                else { throw new ApplicationException(); }
            }
            catch (Exception ex)
            {
                // Same reporting as the inner handler plus LogFile.AddLog, so errors before the
                // upload are also logged.
                feedback.AddText(ex.Message);
                LogFile.AddLog(ex);
                exportSuccess = false;
                exportMessage = ex.Message;
            }
        }
        #endregion
    }
}
