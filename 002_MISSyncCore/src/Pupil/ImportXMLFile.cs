/*
 * Loads a report from a file into the shared document without resolving external resources. It
 * stores an MD5 hash of the document's XML text in reportHash, with each hash byte turned into a
 * character by the default encoding.
 */
namespace MISSyncCore.Pupil {
	using System.Text;
	using System.Windows.Forms;
	using System.Xml;
	using System.Security.Cryptography;
	using MISSyncCore.Configuration;

	//imports a SIMS report for use in syncing
	public class ImportXMLFile : ImportXML {
		public ImportXMLFile(Configuration.Mapping mappings, string fileName, bool isPupilsImport): base(mappings, isPupilsImport) {
			this.dataSource = DataSource.MisSyncImportXML;
			Preprocess();
			doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(fileName);
			MD5CryptoServiceProvider x = new MD5CryptoServiceProvider();
			byte[] diagBytes = ASCIIEncoding.Default.GetBytes(doc.InnerXml);
			byte[] hash = x.ComputeHash(diagBytes);
			reportHash = ASCIIEncoding.Default.GetString(hash);
		}
		protected override void Preprocess() {
		}
	}
}
