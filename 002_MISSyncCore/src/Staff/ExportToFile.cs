/*
 * Exports staff by saving the CreateXmlDoc document to the given path. A failing save throws to
 * the caller before exportSuccess and exportMessage are set.
 */
using System.Xml; 
using System.Windows.Forms;
using MISSyncCore.Configuration; 

namespace MISSyncCore.Staff
{
    public class ExportToFile : Export
    {
        #region Members
        private string fileName; 
        #endregion
        #region Constructor 
        public ExportToFile(string fileName, System.Collections.ArrayList staffList) 
            : base(staffList) 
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
