/*
 * Staff importer whose constructor and ImportData both do nothing, so running it adds no records.
 */
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Security.Cryptography;

namespace MISSyncCore.Staff {
    public class ImportSims : Import {
        public ImportSims() {
        }

        public override void ImportData() {
        }
    }
}
