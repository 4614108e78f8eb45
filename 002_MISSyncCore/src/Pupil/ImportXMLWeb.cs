/*
 * Inherits the XML import unchanged; its constructor loads no document.
 */
namespace MISSyncCore.Pupil {
	using System.Windows.Forms;
	using MISSyncCore;

	public class ImportXMLWeb : ImportXML {
		public ImportXMLWeb(Configuration.Mapping mappings, bool isPupilsImport): base(mappings, isPupilsImport) {
		}
	}
}
