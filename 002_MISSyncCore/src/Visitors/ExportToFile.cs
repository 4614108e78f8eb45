/*
 * Exports visitors by saving the inherited CreateXmlDoc document to the given path. A failing save
 * throws to the caller before the success flag and message are set.
 */
using System.Xml; 
using System.Windows.Forms;
using MISSyncCore.Configuration; 

namespace MISSyncCore.Visitors
{
	public class ExportToFile : Export
	{		
		#region Members
		private string fileName; 
		#endregion
		#region Constructor 
		public ExportToFile(string fileName, System.Collections.ArrayList visitorList) : base(visitorList) 
		{
			this.fileName = fileName;  
		} 
		#endregion 
		#region Broker Methods
		public override void ExportTo()
		{
			XmlDocument reportDoc = CreateXmlDoc(); 
			reportDoc.Save(fileName); 
			exportSuccess = true; 
			exportMessage = "File saved to " + fileName; 		
		}
		#endregion
	}
}
