/*
 * Writes the built XML document to a file path given at construction. ExportTo builds the document
 * first and saves only if that succeeds. A save exception sets a failure message and returns
 * false.
 */
using System.Xml;
using System.IO;

namespace MISSyncCore.Pupil {
    public class ExportToFile : Export {
        private string fileName;

        public ExportToFile(string fileName, SortableBindingList<MISSyncCore.Pupil.Import.ppRecord> recordsToExport, bool pupilFile): base(recordsToExport, pupilFile) {
            this.fileName = fileName;
        }

        public override bool ExportTo() {
            XmlDocument xmldoc = new XmlDocument();
            bool success = CreateXmlDocument(ref xmldoc);

            try {
                // When building fails, nothing is saved, and ExportSuccess and ExportMessage keep
                // their constructor values.
                if (success) {
                    xmldoc.Save(fileName);
                    exportSuccess = true;
                    exportMessage = "File saved to " + fileName;
                }
                return success;
            } catch {
                exportSuccess = false;
                exportMessage = "File not saved";
                return false;
            }
        }
    }
}
