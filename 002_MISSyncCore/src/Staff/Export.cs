/*
 * Builds the staff upload document. CreateXmlDoc writes an XML declaration and a
 * SuperStarReport-Enhanced root. Under that root goes a RecordTypesToProcess list naming the
 * single type Staff, and then AppendStaffRecords adds one Record element per staff entry.
 * Subclasses override ExportTo to send the document somewhere and report back through
 * exportSuccess, exportMessage and feedback, which the constructor resets to false, empty and a
 * new Feedback. ExportSuccess and ExportMessage only carry a result once ExportTo has run.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using MISSyncCore.Configuration; 

namespace MISSyncCore.Staff
{
    public class Export
    {
        #region Members 
        /// <summary>
        /// Expected to hold Import.StaffRecord objects. AppendStaffRecords casts each element, so
        /// any other type throws InvalidCastException during export.
        /// </summary>
        protected System.Collections.ArrayList staffList;
        protected Feedback feedback;
        protected bool exportSuccess;
        protected string exportMessage;
        #endregion

        #region Properties
        /// <summary>
        /// Settable so a caller can supply its own Feedback collector. The web export appends
        /// service results and error messages to whichever object is assigned here.
        /// </summary>
        public Feedback ExportResults
        {
            get { return feedback; } 
            set { feedback = value;} 
        }
        public bool ExportSuccess
        {
            get { return (exportSuccess); }
        }

        public string ExportMessage
        {
            get { return (exportMessage); }
        }
        #endregion
        #region Constructor 
        public Export(System.Collections.ArrayList staffList)
        {
            this.staffList = staffList;
            feedback = new Feedback(); 
            exportSuccess = false;
            exportMessage = ""; 
        } 
        #endregion 
        #region Xml Template Code
        public XmlDocument CreateXmlDoc()
        {
            XmlDocument xmlDoc = new XmlDocument();

            //
            // This function is common to all staff exports, so it is 
            // sitting in the base class.
            // 
            XmlNode xmlDec = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            // The declaration must be appended first. Later code reaches the root as
            // ChildNodes.Item(1), which only holds while the declaration sits at index 0.
            xmlDoc.AppendChild(xmlDec);
            XmlElement rootNode = xmlDoc.CreateElement("", "SuperStarReport-Enhanced", "");
            xmlDoc.AppendChild(rootNode);

            XmlElement recordTypesNode = xmlDoc.CreateElement("", "RecordTypesToProcess", "");
            // Item(1) is the root appended above, so RecordTypesToProcess becomes its first child,
            // ahead of every Record.
            xmlDoc.ChildNodes.Item(1).AppendChild(recordTypesNode);
            XmlElement recordTypeNode1 = xmlDoc.CreateElement("", "RecordType", "");
            XmlText recordTypeText1 = xmlDoc.CreateTextNode("Staff");
            recordTypeNode1.AppendChild(recordTypeText1);
            recordTypesNode.AppendChild(recordTypeNode1);

            // Runs after the header, so Record elements follow RecordTypesToProcess in document
            // order.
            AppendStaffRecords(ref xmlDoc);

            return xmlDoc;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Takes the document by ref but only appends to it. It needs a document whose second child
        /// node is the root, as CreateXmlDoc builds.
        /// </summary>
        public void AppendStaffRecords(ref XmlDocument xmlDoc)
        {
            //
            // Creating the guts of the file that contains the staff records,
            // make sure that you are working on the right root node and that you choose the correct
            // for each element.
            //
            XmlElement studentNode, dataNode;
            XmlText xmlText;
            foreach (Import.StaffRecord staff in staffList)
            {
                // Skips entries whose UID and Surname are both null or empty. An entry with only
                // one of them, e.g. empty UID but a Surname, is still exported.
                if ((staff.UID != null && staff.UID != "") || (staff.Surname != null && staff.Surname != ""))
                {
                    studentNode = xmlDoc.CreateElement("", "Record", "");

                    dataNode = xmlDoc.CreateElement("", "RecordType", "");
                    xmlText = xmlDoc.CreateTextNode("Staff");
                    dataNode.AppendChild(xmlText);
                    studentNode.AppendChild(dataNode);

                    // The staff UID goes into the AdmissionNumber element, and Forename goes into
                    // ChosenName below.
                    dataNode = xmlDoc.CreateElement("", "AdmissionNumber", "");
                    xmlText = xmlDoc.CreateTextNode(staff.UID);
                    dataNode.AppendChild(xmlText);
                    studentNode.AppendChild(dataNode);

                    dataNode = xmlDoc.CreateElement("", "ChosenName", "");
                    xmlText = xmlDoc.CreateTextNode(staff.Forename);
                    dataNode.AppendChild(xmlText);
                    studentNode.AppendChild(dataNode);

                    dataNode = xmlDoc.CreateElement("", "DateOfBirth", "");
                    xmlText = xmlDoc.CreateTextNode(staff.DOB);
                    dataNode.AppendChild(xmlText);
                    studentNode.AppendChild(dataNode);

                    dataNode = xmlDoc.CreateElement("", "Surname", "");
                    xmlText = xmlDoc.CreateTextNode(staff.Surname);
                    dataNode.AppendChild(xmlText);
                    studentNode.AppendChild(dataNode);

                    dataNode = xmlDoc.CreateElement("", "Salutation", "");
                    xmlText = xmlDoc.CreateTextNode(staff.Surname);
                    dataNode.AppendChild(xmlText);
                    studentNode.AppendChild(dataNode);

                    // An empty string skips the RegGroup element, and the same holds for
                    // group_code below, so a record may lack either one. Null is not equal to the
                    // empty string, so a null value does not skip it.
                    if (staff.ClassGroup != "")
                    {
                        dataNode = xmlDoc.CreateElement("", "RegGroup", "");
                        xmlText = xmlDoc.CreateTextNode(staff.ClassGroup);
                        dataNode.AppendChild(xmlText);
                        studentNode.AppendChild(dataNode);
                    }

                    if (staff.YearGroup != "")
                    {
                        dataNode = xmlDoc.CreateElement("", "group_code", "");
                        xmlText = xmlDoc.CreateTextNode(staff.YearGroup);
                        dataNode.AppendChild(xmlText);
                        studentNode.AppendChild(dataNode);
                    }

                    dataNode = xmlDoc.CreateElement("", "Gender", "");
                    xmlText = xmlDoc.CreateTextNode("F");
                    dataNode.AppendChild(xmlText);
                    studentNode.AppendChild(dataNode);

                    // Each record is attached to the root only after its children are built, so
                    // records appear in list order.
                    xmlDoc.ChildNodes.Item(1).AppendChild(studentNode);
                }
            }
        }
		#endregion 
        #region Broker Methods
        /// <summary>
        /// The base behaviour throws ApplicationException. ExportToFile and ExportToWeb override it
        /// with their own destination.
        /// </summary>
        public virtual void ExportTo()
        {
            throw new ApplicationException("No export defined.");
        }
        #endregion
    }
}
