/*
 * Turns a list of other-type records into an XML document and, in the file-writing subclass, saves
 * it to a path. CreateXmlDoc lays down the declaration, the root element and a
 * RecordTypesToProcess header naming OTHER, then calls AppendRecords to add one Record element per
 * usable list item under that root. ExportTo is the entry point: the base version throws, while
 * ExportToFile builds the document, saves it and only then sets the success flag and message that
 * callers read back through the properties.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;

using MISSyncCore.Others;

namespace MISSyncCore.Others
{
    public class Export
    {
        /// <summary>
        /// Must hold only Import.OtherRecord items, because AppendRecords casts each entry in its
        /// foreach and any other type throws InvalidCastException.
        /// </summary>
        protected ArrayList otherList;
        protected Feedback feedback;
        /// <summary>
        /// Starts false and is set true only after a save completes, so a failed save leaves both
        /// this flag and the message at their initial values.
        /// </summary>
        protected bool exportSuccess;
        protected string exportMessage;

		public Feedback ExportResults { get { return feedback; } set { feedback = value; } }
		public bool ExportSuccess { get { return exportSuccess; } }
        public string ExportMessage { get { return exportMessage; } }

        public Export(ArrayList otherList)
        {
            this.otherList = otherList;
            feedback = new Feedback();
            exportSuccess = false;
            exportMessage = "";
        }

        public virtual void ExportTo()
        {
            throw new ApplicationException("No export defined.");
        }

        public XmlDocument CreateXmlDoc()
        {
            // set up XML doc
            XmlDocument xmlDoc = new XmlDocument();
            
            // set header declaration
            XmlNode docNode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            xmlDoc.AppendChild(docNode);

            // create tag into which all output is placed
            XmlElement parentTag = xmlDoc.CreateElement(string.Empty, "SuperStarReport-Enhanced", string.Empty);
            xmlDoc.AppendChild(parentTag);

            // these two records a boilerplate/mandatory for Sims to know how to handle the input
            XmlElement recTypeTag = xmlDoc.CreateElement("", "RecordTypesToProcess", "");

            // Item(1) is the root element because the declaration was appended first as Item(0);
            // AppendRecords uses the same index, so the declaration must stay the first child.
            xmlDoc.ChildNodes.Item(1).AppendChild(recTypeTag);

            XmlElement recordInside = xmlDoc.CreateElement("", "RecordType", "");
            XmlText recTypeContent = xmlDoc.CreateTextNode("OTHER");
            recordInside.AppendChild(recTypeContent);
            recTypeTag.AppendChild(recordInside);

            // Records are appended after the header, so RecordTypesToProcess stays the root's
            // first child.
            AppendRecords(ref xmlDoc);

            return xmlDoc;
        }

        public void AppendRecords(ref XmlDocument xmlDoc)
        {
            foreach (Import.OtherRecord record in otherList)
            {
                // A record is written when either its UID or its surname is non-empty; one with
                // both null or empty is skipped with no log entry.
                if ( (record.UID != null && record.UID != "") || (record.Surname != null && record.Surname != "") )
                {
                    XmlElement recordInside = xmlDoc.CreateElement("", "Record", "");

                    XmlElement recType = xmlDoc.CreateElement("", "RecordType", "");
                    XmlText recTypeContent = xmlDoc.CreateTextNode("OTHER");
                    recType.AppendChild(recTypeContent);
                    recordInside.AppendChild(recType);

                    recType = xmlDoc.CreateElement("", "AdmissionNumber", "");
                    recTypeContent = xmlDoc.CreateTextNode(record.UID);
                    recType.AppendChild(recTypeContent);
                    recordInside.AppendChild(recType);

                    recType = xmlDoc.CreateElement("", "ChosenName", "");
                    recTypeContent = xmlDoc.CreateTextNode(record.Forename);
                    recType.AppendChild(recTypeContent);
                    recordInside.AppendChild(recType);

                    recType = xmlDoc.CreateElement("", "Surname", "");
                    recTypeContent = xmlDoc.CreateTextNode(record.Surname);
                    recType.AppendChild(recTypeContent);
                    recordInside.AppendChild(recType);

                    recType = xmlDoc.CreateElement("", "Salutation", "");
                    recTypeContent = xmlDoc.CreateTextNode(record.Surname);
                    recType.AppendChild(recTypeContent);
                    recordInside.AppendChild(recType);

                    // Group elements are left out only when the value is exactly the empty string;
                    // the other elements are written for each kept record.
                    if (record.YearGroup != "")
                    {
                        recType = xmlDoc.CreateElement("", "group_code", "");
                        recTypeContent = xmlDoc.CreateTextNode(record.YearGroup);
                        recType.AppendChild(recTypeContent);
                        recordInside.AppendChild(recType);
                    }

                    if (record.ClassGroup != "")
                    {
                        recType = xmlDoc.CreateElement("", "RegGroup", "");
                        recTypeContent = xmlDoc.CreateTextNode(record.ClassGroup);
                        recType.AppendChild(recTypeContent);
                        recordInside.AppendChild(recType);
                    }
                   
                    recType = xmlDoc.CreateElement("", "DateOfBirth", "");
                    recTypeContent = xmlDoc.CreateTextNode("1980-01-01");
                    recType.AppendChild(recTypeContent);
                    recordInside.AppendChild(recType);

                    recType = xmlDoc.CreateElement("", "Gender", "");
                    recTypeContent = xmlDoc.CreateTextNode("F");
                    recType.AppendChild(recTypeContent);
                    recordInside.AppendChild(recType);
                    
                    xmlDoc.ChildNodes.Item(1).AppendChild(recordInside);
                }
            }
        }
    }

    public class ExportToFile : Export
    {
        private string fileName;

        public ExportToFile(string fileName, ArrayList otherList) : base(otherList)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// Save creates or overwrites the file at fileName; if CreateXmlDoc or Save throws, the
        /// exception propagates and the success flag stays false.
        /// </summary>
        public override void ExportTo()
        {
            // set up XML doc
            XmlDocument xmlDoc = CreateXmlDoc();
            xmlDoc.Save(fileName);

            exportSuccess = true;
            exportMessage = "File saved to " + fileName;
        }
    }
}
