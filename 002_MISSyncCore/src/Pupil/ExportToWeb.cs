/*
 * Uploads the built XML document to an import web service and turns the service's reply into the
 * export outcome. ExportTo builds the document and passes it to SendToWebService. It then maps the
 * overall result onto ExportSuccess and ExportMessage, and copies the warning and error counts and
 * the full reply text into feedback and the log. SendToWebService reads stored credentials and
 * adds the notify email address only when notify was set at construction. Exceptions from either
 * step are caught in ExportTo, recorded as the failure message and reported by a false return.
 */
using System;
using System.Xml;
using MISSyncCore.TALVORIA;
using System.Net.NetworkInformation;
using MISSyncCore.Configuration;
using System.Security.Cryptography;

namespace MISSyncCore.Pupil {
    public class ExportToWeb : Export {
        /// <summary>
        /// When true, the configured notify email is sent with the upload; otherwise an empty
        /// string is sent.
        /// </summary>
        bool notify;
        MISSyncCore.Configuration.DataSource dataSource;

        public ExportToWeb(bool notify, SortableBindingList<MISSyncCore.Pupil.Import.ppRecord> recordsToExport, bool pupilFile, DataSource dataSource) : base(recordsToExport, pupilFile) {
            this.notify = notify;
            this.dataSource = dataSource;
        }


        public override bool ExportTo() {
            XmlDocument xmldoc = new XmlDocument();

            try {
                // The return value is true whenever no exception escapes, including when the
                // service reports Failed or the document could not be built; ExportSuccess carries
                // the outcome of the upload itself.
                if (CreateXmlDocument(ref xmldoc)) {

                    ImportResults importResults = SendToWebService(xmldoc);

                    switch (importResults.OverallResult) {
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

                    // Counts are set only when the reply includes the arrays; a null array leaves
                    // whatever count feedback already held.
                    if (importResults.Warnings != null) {
                        feedback.NumberOfWarnings = importResults.Warnings.Length;
                    }
                    if (importResults.Errors != null) {
                        feedback.NumberOfErrors = importResults.Errors.Length;
                    }
                    feedback.AddText(exportMessage, true);
                    feedback.AddText(importResults);

                    LogFile.AddLog(exportMessage, LogFile.LogLevel.Info);

                    foreach (string logText in MISSyncCore.Feedback.ConvertImportResultsToStringArray(importResults)) {
                        LogFile.AddLog(logText, LogFile.LogLevel.Info);
                    }
                }
            } catch (Exception e) {
                feedback.AddText(e.Message);
                LogFile.AddLog(e);
                exportSuccess = false;
                exportMessage = e.Message;
                return false;
            }
            return true;
        }

        private ImportResults SendToWebService(XmlDocument xmldoc) {
            webServiceCedentials wsCreds;
            string emailAddress = "";
            try {
                wsCreds = MISSyncCore.Configuration.Security.GetWebServiceCredentials();
                if (xmldoc.InnerText != "") {
                    try {
                        ImportMethods importWS = WebService.ConnectToImportWebService();
                        if (notify)
                            emailAddress = wsCreds.notifyEmail;

                        // The data source is sent as its integer enum value and the client version
                        // as text, alongside the stored username, password and organisation id.
                        return importWS.HandleSimsUpload3(xmldoc, wsCreds.username, wsCreds.password, wsCreds.orgid, emailAddress, (int)dataSource, MISSyncCore.Configuration.Constants.MISSyncClientVerion.ToString());
                    } catch {
                        //failed to post to web service
                        throw;
                    }
                } else {
                    throw new ApplicationException("Nothing to upload!");
                }
            } catch {
                throw;
            }
        }
    }
}
