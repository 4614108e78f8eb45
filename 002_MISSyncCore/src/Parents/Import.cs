/*
 * Defines the shared shape of a parent import: the ParentRecord fields an importer fills,
 * per-field exclusion flags, and the list that holds the results. A subclass implements ImportData
 * to populate parentList, which the constructor creates empty.
 */
using System.Collections;

namespace MISSyncCore.Parents
{
    public abstract class Import
    {
        /// <summary>
        /// A struct, so each ArrayList entry is boxed and a value cast out of the list is a copy;
        /// changing that copy does not change the stored entry.
        /// </summary>
        public struct ParentRecord
        {
            public string ParentID;
            public string PupilID;
            public string Email;
            public string SimsId;
            public string Telephone;
            public string Mobile;
            public string LastName;
            public string FirstName;
            public string Gender;
            public string IsAContact;
            public string HouseNumber;
            public string Street;
            public string Town;
            public string County;
            public string Postcode;
            public string WorkEmail;
            public string Salutation;
            public string Priority;
        }

        public struct ParentRecordExclusions
        {
            public bool Email;
            public bool Telephone;
            public bool Mobile;
            public bool LastName;
            public bool FirstName;
            public bool Gender;
            public bool HouseNumber;
            public bool Street;
            public bool Town;
            public bool County;
            public bool Postcode;
            public bool WorkEmail;
            public bool Salutation;
        }

        protected ArrayList parentList;
        public abstract void ImportData();

        public ArrayList ParentList
        {
            get { return parentList; }
            set { parentList = value; }
        }

        public Import()
        {
            parentList = new ArrayList();
        }
    }
}
