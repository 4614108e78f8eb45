/*
 * Sends the others data as an XML document to the import web service and records the outcome in
 * the inherited feedback, exportSuccess and exportMessage members. ExportTo builds the document
 * with CreateXmlDoc, uploads it with the stored credentials, and logs each line of the results. It
 * then maps the overall result to a success flag and message. Failures at any step are caught,
 * logged and reported through the same members rather than thrown.
 */
using System;
using System.Collections;

namespace MISSyncCore.Others
{
	public class ExportToWeb : Export
	{
		private bool notify = false;
		private string fileName;

		public ExportToWeb(bool notify, ArrayList otherList)
			: base(otherList)
		{
			this.notify = notify;
			fileName = fileName;
		}

		public override void ExportTo()
		{
			try
			{
				System.Xml.XmlDocument xm = this.CreateXmlDoc();

				Configuration.webServiceCedentials wc;

				// Stays empty unless notify was set, so by default the service receives an empty
				// notification address.
				string notifyEmail = "";
				wc = Configuration.Security.GetWebServiceCredentials();

				if (xm != null)
				{
					try
					{
						MISSyncCore.TALVORIA.ImportMethods importWS;
						importWS = Configuration.WebService.ConnectToImportWebService();

						if (notify)
							notifyEmail = wc.notifyEmail;

						MISSyncCore.TALVORIA.ImportResults results = importWS.HandleSimsUpload3(
							xm,
							wc.username,
							wc.password,
							wc.orgid,
							notifyEmail,
							(int)MISSyncCore.TALVORIA.UploadSource.MIS,
                            Configuration.Constants.MISSyncClientVerion.ToString());

						feedback.AddText(results);
						foreach (string s in Feedback.ConvertImportResultsToStringArray(results))
						{
							LogFile.AddLog(s, LogFile.LogLevel.Info);
						}

                        // An overall result not listed here leaves exportSuccess and exportMessage
                        // as they were before the call.
                        switch (results.OverallResult)
                        {
                            case MISSyncCore.TALVORIA.OverallResultValues.Succeeded:
                                exportSuccess = true;
                                exportMessage = "Succeeded";
                                break;
                            case MISSyncCore.TALVORIA.OverallResultValues.SuccededWithWarnings:
                                exportSuccess = true;
                                exportMessage = "Succeded with warnings";
                                break;
                            case MISSyncCore.TALVORIA.OverallResultValues.Failed:
                                exportSuccess = false;
                                exportMessage = "Failed";
                                break;
                            case MISSyncCore.TALVORIA.OverallResultValues.FailedNewAcademicYearNeeded:
                                exportSuccess = false;
                                exportMessage = "Failed new academic year needed";
                                break;
                        }
					}
					catch (Exception exp)
					{
						// Upload or connection failures are handled here, so the outer catch does
						// not report the same error a second time.
						feedback.AddText(exp.Message);
						LogFile.AddLog(exp);
						exportSuccess = false;
						exportMessage = exp.Message;
					}
				}
				else
				{
					// Thrown inside the outer try so that a null document is reported through the
					// outer catch like any other failure.
					throw new ApplicationException("Create Failed");
				}
			}
			catch (Exception exp)
			{
				feedback.AddText(exp.Message);
				LogFile.AddLog(exp);
				exportSuccess = false;
				exportMessage = exp.Message;
			}
		}
	}
}
