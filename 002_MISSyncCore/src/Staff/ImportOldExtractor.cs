/*
 * Loads a staff list from an older XML extract file on disk and hands each parsed record to
 * AddStaff from the Import base. ImportData reads the header first and stops unless the version
 * and algorithm values match exactly. It then walks the data section and builds one StaffRecord
 * per matching element. A missing file, a missing section or a mismatched header ends the import
 * quietly with nothing added. Any exception is logged rather than thrown, and records added before
 * it remain.
 */
using System;
using System.Xml;
using System.IO;

namespace MISSyncCore.Staff {
    /// <summary>
    /// Reads a version 2.5, algorithm 2 extract and adds one staff record for each Pupil element
    /// found two levels under /AltaNix/PupilData.
    /// </summary>
    public class ImportOldExtractor : Import {
        private string fileName;
        public ImportOldExtractor(string fileName) {
            this.fileName = fileName;
        }

        public override void ImportData() {
            string _xmlVersion = "";
            string _xmlMatchingAlgorithm = "";
            string _xmlHeaderCreationDateTime = "";
            string _xmlDocumentName = "";

            // A missing file returns at once without logging anything.
            if (!File.Exists(fileName)) {
                return;
            }

            XmlReader xmlReader = null;
            try {
                XmlTextReader textReader = new System.Xml.XmlTextReader(fileName);
                // XmlResolver is cleared on the reader, the validating reader and the document, so
                // no external resources are fetched while the file is loaded.
                textReader.XmlResolver = null;
                XmlValidatingReader validatingReader = new System.Xml.XmlValidatingReader(textReader);
                validatingReader.XmlResolver = null;
                xmlReader = validatingReader;
                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(xmlReader);

                XmlNode srNode = xDoc.SelectSingleNode("/AltaNix/Header");
                if (srNode == null)
                    return;

                XmlNodeList headerRecords = srNode.ChildNodes;
                // Header children are matched by exact, case-sensitive name. Unrecognised names
                // are ignored, and a repeated name keeps its last value.
                for (int i = 0; i < headerRecords.Count; i++) {
                    XmlNode elementNode = headerRecords.Item(i);
                    switch (elementNode.Name) {
                        case "DocumentName":
                            _xmlDocumentName = elementNode.InnerText;
                            break;
                        case "version":
                            _xmlVersion = elementNode.InnerText;
                            break;
                        case "DocumentCreationDateTime":
                            _xmlHeaderCreationDateTime = elementNode.InnerText;
                            break;
                        case "Algorithm":
                            _xmlMatchingAlgorithm = elementNode.InnerText;
                            break;
                    }
                }

                // The comparison is exact string equality, so a header of "2.50" or a missing
                // version element, which leaves the value empty, stops the import.
                if (_xmlVersion != "2.5")   //version 2.5
                {
                    return;
                }

                if (_xmlMatchingAlgorithm != "2")
                {
                    return;
                }

                XmlNode schlClassInformation = xDoc.SelectSingleNode("/AltaNix/PupilData");
                if (schlClassInformation == null)
                    return;

                XmlNodeList nodes = schlClassInformation.ChildNodes;
                // Each direct child of PupilData is treated as a container. Only its children
                // named Pupil produce records; Title and Surname siblings are skipped.
                for (int i = 0; i < nodes.Count; i++) {
                    XmlNodeList nodeChildren = nodes.Item(i).ChildNodes;
                    foreach (XmlNode x in nodeChildren) {
                        switch (x.Name) {
                            case "Title":
                                break;
                            case "Surname":
                                break;
                            case "Pupil":
                                // A new record is created per Pupil element, and any field whose
                                // child element is absent keeps what StaffRecord sets by default.
                                // Year and Class fill YearGroup and ClassGroup. Action and any
                                // unlisted child are ignored, and a repeated child overwrites the
                                // earlier value.
                                Import.StaffRecord newRecord = new Import.StaffRecord();

                                //get data elements in a staff node
                                foreach (XmlNode childNode in x.ChildNodes) {
                                    switch (childNode.Name) {
                                        case "UID":
                                            newRecord.UID = childNode.InnerText;
                                            break;
                                        case "Surname":
                                            newRecord.Surname = childNode.InnerText;
                                            break;
                                        case "Forename":
                                            newRecord.Forename = childNode.InnerText;
                                            break;
                                        case "DOB":
                                            newRecord.DOB = childNode.InnerText;
                                            break;
                                        case "Year":
                                            newRecord.YearGroup = childNode.InnerText;
                                            break;
                                        case "Class":
                                            newRecord.ClassGroup = childNode.InnerText;
                                            break;
                                        case "Action":
                                            break;
                                    }
                                }

                                // Records are added one at a time, so those added before an
                                // exception stay added when the catch block logs it.
                                AddStaff(newRecord);
                                break;
                        }
                    }
                }
                return;
            } catch (Exception ex) {
                LogFile.AddLog(ex);
            } finally {
                // Runs on every exit, including the early returns above, so the file is released
                // once the reader has been created.
                if (xmlReader != null) {
                    xmlReader.Close();
                }
            }
        }
    }
}
