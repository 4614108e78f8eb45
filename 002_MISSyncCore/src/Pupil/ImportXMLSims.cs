/*
 * Fills the document by running the SIMS CommandReporter tool and parsing the XML it writes to
 * standard output, using the pupil report or the other configured report depending on
 * isPupilsImport. After the base ImportData builds the rows, the two merge overrides run further
 * SIMS reports. They attach phone records and parent records to rows whose admission number
 * matches, and collect parent e-mails into one comma-separated string. The constructor does all
 * the extraction, so a missing SIMS path, a non-NT platform or a failed load throws before the
 * object exists.
 */
namespace MISSyncCore.Pupil {
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Text;
	using System.Windows.Forms;
	using System.Xml;
	using MISSyncCore.Configuration;
	using System.Security.Cryptography;

	// imports from a SIMS report
	public class ImportXMLSims : ImportXML {
		public bool importPupils = false;
		public bool importPreads = false;
		public ImportXMLSims(Configuration.Mapping mappings, bool isPupilsImport) : base(mappings, isPupilsImport) {
			this.dataSource = DataSource.MisSyncImportSIMS;
			feedback.AddText("Begin sims extraction.");
			LogFile.AddLog("Begin sims extraction.", LogFile.LogLevel.Info);
			Preprocess();

			StreamReader reportOutputStream;

			// get sims credentials
			simsCredentials credentials = Sims.GetSimsCredentials();
			try {
				feedback.AddText("Connecting to SIMS.");
				if (credentials.SimsAPIPath == "" || !System.IO.Directory.Exists(credentials.SimsAPIPath))
					throw new System.ApplicationException("The SIMS location has not been set within settings");
				LogFile.AddLog("Connecting to SIMS.", LogFile.LogLevel.Info);
				if (Environment.OSVersion.Platform != PlatformID.Win32NT)
					throw new PlatformNotSupportedException("Supported on Windows NT or later only");
				string loginstr = "";
				// A trusted login passes no credentials. Otherwise the user and password are
				// always sent, and the server and database names only when set, each quoted by
				// Sims.QuoteArgument.
				if (credentials.useTrustedLogin) {
					loginstr = "/TRUSTED";
				} else {
					loginstr = "/USER:" + Sims.QuoteArgument(credentials.username) + " /PASSWORD:" + Sims.QuoteArgument(credentials.password);
					if (credentials.serverName != null && credentials.serverName != "") {
						loginstr = loginstr + " /SERVERNAME:" + Sims.QuoteArgument(credentials.serverName);
					}
					if (credentials.databaseName != null && credentials.databaseName != "") {
						loginstr = loginstr + " /DATABASENAME:" + Sims.QuoteArgument(credentials.databaseName);
					}
				}
				string reportName = "";
				if (isPupilsImport) {
					reportName = credentials.reportName;
				} else {
					reportName = credentials.preadReportName;
				}
				Process proc = Process.Start(new ProcessStartInfo {
					FileName = credentials.SimsAPIPath + "\\CommandReporter.exe",
					Arguments = loginstr + " /REPORT:" + Sims.QuoteArgument(reportName) + " /QUIET",
					UseShellExecute = false,
					RedirectStandardOutput = true,
					CreateNoWindow = true
				});

				reportOutputStream = proc.StandardOutput;

				if (reportOutputStream == null)
					throw new ApplicationException("SIMS has returned no information.");
				doc = new XmlDocument();
				doc.XmlResolver = null;
				// The output is read to the end before WaitForExit, so the tool cannot block on a
				// full output pipe while this process waits for it to exit.
				doc.Load(reportOutputStream);
				proc.WaitForExit();
				// generate a hash of the file, which gives us a way to test in the database if the file
				// has been imported before
				MD5CryptoServiceProvider x = new MD5CryptoServiceProvider();
				// The hash covers the document's InnerXml rather than the raw stream, with each
				// byte mapped to a character by the default encoding, as in the file importer.
				byte[] diagBytes = ASCIIEncoding.Default.GetBytes(doc.InnerXml);
				byte[] hash = x.ComputeHash(diagBytes);
				reportHash = ASCIIEncoding.Default.GetString(hash);
				reportOutputStream.Close();
				reportOutputStream = null;
			} catch (Exception ex) {
				feedback.AddText(ex.Message);
				LogFile.AddLog(ex);
				throw;
			}
		}
		/// <summary>
		/// Runs the phone report and adds each phone record to every row with the same admission
		/// number. A phone with no matching row is dropped, and one pupil may gain several numbers.
		/// </summary>
		public override void MergePupilPhoneNumbers() {
			try {
				SimsPhonesImport simsPhones = new SimsPhonesImport();
				simsPhones.ImportData();
				foreach (SimsPhonesImport.PhoneRecord pr in simsPhones.PhoneList) {
					for (int j = 0;j < importedRows.Count;j++) {
						Import.ppRecord ppr = (Import.ppRecord)importedRows[j];
						if (ppr.ppAdmissionNumber == pr.pupilAdmissionNumber) {
							ppr.ppPhoneNumbers.Add(pr);
							importedRows[j] = ppr;
						}
					}
				}
			} catch (Exception) {
				throw;
			}
		}
		/// <summary>
		/// Skipped entirely, so no parent report is run, when the contact e-mail column is excluded
		/// from export.
		/// </summary>
		public override void MergeContactDetails() { 
			if(Mappings.GetExclusions(colMap).ppContactEmail.excludeFromExport) {
				return;
			}
			try {
				Parents.ImportSims simsParents = new Parents.ImportSims();
				simsParents.ImportData();
				foreach (Parents.Import.ParentRecord pr in simsParents.ParentList) {
					for (int j = 0;j < importedRows.Count;j++) {
						Import.ppRecord ppr = (Import.ppRecord)importedRows[j];
						// Rows are matched by comparing the admission number with the parent
						// record's PupilID. Every parent record is kept, even when its e-mail is
						// already listed.
						if (ppr.ppAdmissionNumber == pr.PupilID) {
							ppr.ppParentDetails.Add(pr);
							// An e-mail already in the list is not added again, and addresses
							// are joined with ", ", e.g. "a@x, b@y".
							if(Array.IndexOf(ppr.ppParentEmails.Split(new string[] { ", " }, StringSplitOptions.None), pr.Email) < 0) {
								ppr.ppParentEmails = ppr.ppParentEmails + (ppr.ppParentEmails == null || ppr.ppParentEmails == "" ?"":", ") + pr.Email;
							}
							importedRows[j] = ppr;
						}
					}
				}
			} catch (ApplicationException ex) {
				feedback.AddText(ex.Message);
				LogFile.AddLog(ex);
				throw;
			} catch (Exception ex) {
				// Unexpected errors are shown and logged, then replaced by a generic
				// ApplicationException, which the base import displays and continues past.
				feedback.AddText(ex.Message);
				LogFile.AddLog(ex);
				throw new ApplicationException("An error while importing email addresses caused an abort.");
			}
		}
		protected override void Preprocess() {
		}
	}
}
