/*
 * Fills the others list from the import web service, appending one record per returned container
 * that has a non-empty ID. The list is not cleared first, and service errors are logged rather
 * than thrown.
 */
using System;
using MISSyncCore.TALVORIA;

using MISSyncCore.Configuration;

namespace MISSyncCore.Others
{
	public class ImportFromWeb : Import
	{
		public ImportFromWeb()
		{
		}

		public override void ImportData()
		{
			Configuration.webServiceCedentials wc;

			// Fetched outside the try, so a failure to read credentials reaches the caller instead
			// of being logged.
			wc = Configuration.Security.GetWebServiceCredentials(); 

			try
			{
				MISSyncCore.TALVORIA.OtherContainer[] oth = WebService.ConnectToImportWebService().HandleOtherDataRequest(wc.username, wc.password, wc.orgid);
				
				foreach (OtherContainer res in oth)
				{    
					Import.OtherRecord othNew = new Import.OtherRecord();
					//build the other record from the web data
					othNew.UID = res.ID;
					othNew.Forename = res.ForeName;
					othNew.Surname = res.LastName;
					othNew.YearGroup = res.YearGroup;
					othNew.ClassGroup = res.ClassGroup;
					if (othNew.UID != null && othNew.UID != "")
						AddOther(othNew);
				}
			}
			catch (Exception exp)
			{
				LogFile.AddLog(exp);
			}
		}
	}
}
