/*
 * Runs the SIMS phones report at construction and keeps its XML. ImportData then turns that XML
 * into PhoneRecord entries, which the SIMS pupil import attaches to pupils by admission number.
 * Construction throws if no phones report is named or the platform is not Windows NT, and
 * PhoneList stays empty until ImportData is called.
 */
namespace MISSyncCore.Pupil {
	using System;
	using System.Collections;
	using System.Diagnostics;
	using System.IO;
	using System.Windows.Forms;
	using System.Xml;
	using MISSyncCore.Configuration;
	using System.Security.Cryptography;

	public class SimsPhonesImport {
		/// <summary>
		/// ImportData sets all four fields to empty strings before parsing, so a missing tag reads
		/// as "" rather than null.
		/// </summary>
		public struct PhoneRecord {
			public string pupilAdmissionNumber;
			public string Telephone;
			public string Location;
			public string Main;
		}
		private XmlDocument doc;
		private ArrayList phoneList; // list of phone records
		public ArrayList PhoneList {
			get { return phoneList; }
		}
		/// <summary>
		/// Login arguments and process handling follow the pupil report, and the output is read
		/// fully before waiting for the tool to exit.
		/// </summary>
		public SimsPhonesImport() {
			phoneList = new ArrayList();
			StreamReader reportOutputStream;

			// get sims credentials
			simsCredentials credentials = Sims.GetSimsCredentials();
			if (credentials.phonesReportName == "")
				throw new System.ApplicationException("Missing phones report, please update report template.");
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				throw new PlatformNotSupportedException("Supported on Windows NT or later only");
			string loginstr = "";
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
			Process proc = Process.Start(new ProcessStartInfo {
				FileName = credentials.SimsAPIPath + "\\CommandReporter.exe",
				Arguments = loginstr + " /REPORT:" + Sims.QuoteArgument(credentials.phonesReportName) + " /QUIET",
				UseShellExecute = false,
				RedirectStandardOutput = true,
				CreateNoWindow = true
			});

			reportOutputStream = proc.StandardOutput;

			if (reportOutputStream == null)
				throw new ApplicationException("SIMS has returned no information.");
			doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(reportOutputStream);
			proc.WaitForExit();
			reportOutputStream.Close();
			reportOutputStream = null;
		}
		public void ImportData() {
			try {
				// test if root element of XML is the right one
				XmlNodeList rootChildren = doc.GetElementsByTagName("SuperStarReport");
				if (rootChildren == null || rootChildren.Count == 0) {
					rootChildren = doc.GetElementsByTagName("CommandReporterError");
					if (rootChildren == null || rootChildren.Count == 0) {
						throw new ApplicationException("unknown error");
					} else {
						throw new ApplicationException(rootChildren.Item(0).InnerText);
					}
				}
				if (rootChildren.Count == 0) {
					throw new ApplicationException(doc.DocumentElement.Name + " != SuperStarReport");
				}

				XmlNodeList _SuperStarReportChildren = rootChildren.Item(0).ChildNodes;
				for (int i = 0;i < _SuperStarReportChildren.Count;i++) {
					XmlNodeList pupilChildren = _SuperStarReportChildren.Item(i).ChildNodes;
					PhoneRecord pr = new PhoneRecord();
					pr.pupilAdmissionNumber = "";
					pr.Location = "";
					pr.Main = "";
					pr.Telephone = "";
					for (int j = 0;j < pupilChildren.Count;j++) {
						string nodeName = pupilChildren.Item(j).Name;
						string nodeValue = pupilChildren.Item(j).InnerText;
						// Only Adno, Location, Main and Tel. are read, matched exactly by element
						// name; other columns are ignored.
						switch (nodeName) {
							case "Adno":
								pr.pupilAdmissionNumber = nodeValue;
								break;
							case "Location":
								pr.Location = nodeValue;
								break;
							case "Main":
								pr.Main = nodeValue;
								break;
							case "Tel.":
								pr.Telephone = nodeValue;
								break;
							default:
								break;
						}
					}
					// Records without an admission number are dropped, since the merge could never
					// match them to a pupil.
					if (pr.pupilAdmissionNumber != "")
						phoneList.Add(pr);
				}
			} catch (Exception ex) {
				LogFile.AddLog(ex);
				throw new ApplicationException("Error during data processing.");
			}
		}
	}
}
