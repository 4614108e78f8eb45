// Stand-in for the AltaNix web services' storage: accounts, uploaded diner records, attendance
// and report definitions kept as XML files in the stand-in's data folder.
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace AltaNixServer
{
    public class Account
    {
        public string UserName;
        public string Password;
        public string OrgId;
        public int ModuleAllowance;
        public int MisAllowance;
        public string GuilessUserName;
        public string GuilessPassword;
    }

    public static class Store
    {
        public const string DataFolderVariable = "ALTANIX_STUB_DATA";
        public static readonly object Lock = new object();

        /// <summary>
        /// Copies each seed file that the data folder does not hold yet.
        /// </summary>
        public static void Seed(string seedFolder, string dataFolder)
        {
            Directory.CreateDirectory(dataFolder);
            foreach (string file in Directory.GetFiles(seedFolder))
            {
                string target = Path.Combine(dataFolder, Path.GetFileName(file));
                if (!File.Exists(target))
                    File.Copy(file, target);
            }
        }

        public static string DataFolder
        {
            get { return Environment.GetEnvironmentVariable(DataFolderVariable); }
        }

        public static string DataFile(string name)
        {
            return Path.Combine(DataFolder, name);
        }

        /// <summary>
        /// The account with this user name, password and org id, or null.
        /// </summary>
        public static Account FindAccount(string userName, string password, string orgId)
        {
            XmlDocument doc = Load(DataFile("accounts.xml"), "accounts");
            foreach (XmlElement a in doc.DocumentElement.SelectNodes("account"))
            {
                if (a.GetAttribute("username") == userName && a.GetAttribute("password") == password && a.GetAttribute("orgid") == orgId)
                {
                    Account account = new Account();
                    account.UserName = userName;
                    account.Password = password;
                    account.OrgId = orgId;
                    account.ModuleAllowance = int.Parse(a.GetAttribute("moduleallowance"));
                    account.MisAllowance = int.Parse(a.GetAttribute("misallowance"));
                    account.GuilessUserName = a.GetAttribute("guilessusername");
                    account.GuilessPassword = a.GetAttribute("guilesspassword");
                    return account;
                }
            }
            return null;
        }

        public static Account RequireAccount(string userName, string password, string orgId)
        {
            Account account = FindAccount(userName, password, orgId);
            if (account == null)
                throw new UnauthorizedAccessException("Access denied");
            return account;
        }

        /// <summary>
        /// A file in the org's own folder; the org id is reduced to letters, digits, '-' and '_'.
        /// </summary>
        public static string OrgFile(string orgId, string name)
        {
            string folder = Path.Combine(DataFolder, "orgs", Regex.Replace(orgId, "[^A-Za-z0-9_-]", "_"));
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }

        public static XmlDocument Load(string path, string rootName)
        {
            XmlDocument doc = new XmlDocument();
            if (File.Exists(path))
                doc.Load(path);
            else
                doc.AppendChild(doc.CreateElement(rootName));
            return doc;
        }

        /// <summary>
        /// The stored records of one record type (PUPIL, PREREG, STAFF, VISITOR, OTHER).
        /// </summary>
        public static XmlDocument Records(string orgId, string recordType)
        {
            return Load(OrgFile(orgId, recordType + ".xml"), "records");
        }

        public static string Field(XmlNode record, string name)
        {
            XmlNode n = record.SelectSingleNode(name);
            return n == null ? "" : n.InnerText.Trim();
        }
    }
}
