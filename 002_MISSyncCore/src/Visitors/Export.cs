/*
 * Builds an XML document of visitor records under a single root element. CreateXmlDoc adds the
 * declaration, the root and a RecordTypesToProcess header, then calls AppendRecords, which walks
 * the list given to the constructor and adds one Record element per qualifying visitor. The
 * feedback object, success flag and message start at their default values. The base ExportTo
 * throws, so a derived class has to supply the actual export.
 */
using System;
using System.Collections;
using System.Xml;



namespace MISSyncCore.Visitors
{
    public class Export
    {
        /// <summary>
        /// AppendRecords casts every element to Import.VisitorRecord, so any other object in this
        /// list throws InvalidCastException during the loop.
        /// </summary>
        protected ArrayList visitorList;
        protected Feedback feedback;
        protected bool exportSuccess;
        protected string exportMessage;
        public Feedback ExportResults { get => feedback; set => feedback = value; }
        public bool ExportSuccess { get => exportSuccess; }
        public string ExportMessage { get => exportMessage; }

        
        /// <summary>
        /// Keeps a reference to the caller's list rather than a copy, so items added before
        /// CreateXmlDoc runs still appear in the output.
        /// </summary>
        public Export(ArrayList visitorList)
        {
            this.visitorList = visitorList;
            feedback = new Feedback();
            exportSuccess = false;
            exportMessage = "";
        }

        public virtual void ExportTo()
        { throw (new ApplicationException("No export defined.")); }

        public XmlDocument CreateXmlDoc()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlNode docNode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            xmlDoc.AppendChild(docNode);
            XmlElement root = xmlDoc.CreateElement("", "SuperStarReport-Enhanced", "");
            xmlDoc.AppendChild(root);

            XmlElement childElement1 = xmlDoc.CreateElement("", "RecordTypesToProcess", "");
            // Item(1) is the root, because the declaration was appended first at index 0.
            // Inserting another node before the root would make this lookup target the wrong node.
            xmlDoc.ChildNodes.Item(1).AppendChild(childElement1);

            XmlElement gn1 = xmlDoc.CreateElement("", "RecordType", "");
            XmlText xt1 = xmlDoc.CreateTextNode("VISITOR");
            gn1.AppendChild(xt1);
            childElement1.AppendChild(gn1);

            AppendRecords(ref xmlDoc);
            return xmlDoc;
        }

        public void AppendRecords(ref XmlDocument xmlDoc)
        {
            foreach (Import.VisitorRecord p in visitorList)
            {
                // A visitor is written only if it has a non-empty UID or surname. For example, an
                // empty UID with a surname still produces a record, while both empty skips the
                // visitor without any message.
                if ((p.UID != null && p.UID != "") || (p.Surname != null && p.Surname != ""))
                {
                    //create record element
                    XmlElement recordElement = xmlDoc.CreateElement("", "Record", "");

                    
                    XmlElement gn = xmlDoc.CreateElement("", "RecordType", "");
                    XmlText xt = xmlDoc.CreateTextNode("VISITOR");
                    gn.AppendChild(xt);
                    recordElement.AppendChild(gn);

                    gn = xmlDoc.CreateElement("", "AdmissionNumber", "");
                    xt = xmlDoc.CreateTextNode(p.UID);
                    gn.AppendChild(xt);
                    recordElement.AppendChild(gn);

                    gn = xmlDoc.CreateElement("", "ChosenName", "");
                    xt = xmlDoc.CreateTextNode(p.Forename);
                    gn.AppendChild(xt);
                    recordElement.AppendChild(gn);

                    gn = xmlDoc.CreateElement("", "Surname", "");
                    xt = xmlDoc.CreateTextNode(p.Surname);
                    gn.AppendChild(xt);
                    recordElement.AppendChild(gn);

                    gn = xmlDoc.CreateElement("", "Salutation", "");
                    xt = xmlDoc.CreateTextNode(p.Surname);
                    gn.AppendChild(xt);
                    recordElement.AppendChild(gn);

                    // An empty year group leaves out group_code entirely rather than writing an
                    // empty element. The same rule applies to ClassGroup and RegGroup below.
                    if (p.YearGroup != "")
                    {
                        gn = xmlDoc.CreateElement("", "group_code", "");
                        xt = xmlDoc.CreateTextNode(p.YearGroup);
                        gn.AppendChild(xt);
                        recordElement.AppendChild(gn);
                    }

                    if (p.ClassGroup != "")
                    {
                        gn = xmlDoc.CreateElement("", "RegGroup", "");
                        xt = xmlDoc.CreateTextNode(p.ClassGroup);
                        gn.AppendChild(xt);
                        recordElement.AppendChild(gn);
                    }

                    // DateOfBirth and Gender are fixed literals written for every visitor, not
                    // values taken from the record.
                    gn = xmlDoc.CreateElement("", "DateOfBirth", "");
                    xt = xmlDoc.CreateTextNode("1980-01-01");
                    gn.AppendChild(xt);
                    recordElement.AppendChild(gn);

                    gn = xmlDoc.CreateElement("", "Gender", "");
                    xt = xmlDoc.CreateTextNode("F");
                    gn.AppendChild(xt);
                    recordElement.AppendChild(gn);

                   // Records go under the root after the header, in the same order as the list.
                   xmlDoc.ChildNodes.Item(1).AppendChild(recordElement);
                }
            }
        }
    }
}
