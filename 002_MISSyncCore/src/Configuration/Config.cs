/*
 * Reads and rewrites the XML settings file at Constants.ConfigFile, and keeps the data folder's
 * location in the current user's registry. ValidFile creates the temp and log folders and, when no
 * settings file exists, writes a skeleton with a /config root so later loads have something to
 * attach to. The writers load the whole document, remove the old element, append a new one under
 * /config and save, so a rewritten setting moves to the end of the root.
 * SaveConfigLocationToRegistry copies the data folder and repoints Constants.AppDataFilesLocation,
 * which changes every path derived from it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Microsoft.Win32;

namespace MISSyncCore.Configuration
{
    public class Config   {
        #region Methods
        /// <summary>
        /// Stores Constants.MISSyncClientVerion as the text of /config/version. Errors such as a
        /// missing file or no /config root are written to the console and not raised, so the caller
        /// cannot tell that the save failed.
        /// </summary>
        public static void SaveApplicationVersionToConfig()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(Constants.ConfigFile);
                string root = "/config";
                XmlNode rootNode = doc.SelectSingleNode(root);

                XmlNode nd = doc.SelectSingleNode("/config/version");
                if (nd != null)
                {
                    // Removing first keeps a single version element. Without it each call would
                    // add another, and SelectSingleNode in GetConfigVersion would keep returning
                    // the first, oldest one.
                    rootNode.RemoveChild(nd);
                }

                XmlElement ele = doc.CreateElement("version");
                ele.InnerText = Constants.MISSyncClientVerion.ToString();
                rootNode.AppendChild(ele);

                doc.Save(Constants.ConfigFile);
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message); 
            }
        }

        /// <summary>
        /// A missing file, a missing element or text that is not a valid version is logged and
        /// returns null. For example, 'abc' fails, and so does '3', because the Version constructor
        /// needs at least major.minor. Callers must check for null before comparing.
        /// </summary>
        public static System.Version GetConfigVersion()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(Constants.ConfigFile);

                return new System.Version(doc.SelectSingleNode("/config/version").InnerText);
            }
            catch (Exception ex)
            {
                LogFile.AddLog(ex);
                return null;
            }
        }

        public static bool ValidFile()
        {
            try
            {
                // The folders are created even when the settings file already exists, because
                // TempPath and LogFilePath are derived from the same AppDataFilesLocation.
                if (!Directory.Exists(Constants.TempPath))
                    Directory.CreateDirectory(Constants.TempPath);
                if (!Directory.Exists(Constants.LogFilePath))
                    Directory.CreateDirectory(Constants.LogFilePath);

                // An existing file is accepted without checking its contents, so a file with no
                // version or checkforupdates element still counts as valid.
                if (File.Exists(Constants.ConfigFile))
                    return true;

                try
                {
                    // File.CreateText creates the file or overwrites it. The skeleton holds empty
                    // outputlist, importtypes and webservice elements under /config.
                    StreamWriter sw = File.CreateText(Constants.ConfigFile);
                    sw.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                    sw.WriteLine("<config>");
                    sw.WriteLine("  <outputlist>");
                    sw.WriteLine("  </outputlist>");

                    sw.WriteLine("  <importtypes>");

                    sw.WriteLine("	</importtypes>");
                    sw.WriteLine("	<webservice>");
                    sw.WriteLine("	</webservice>");
                    sw.WriteLine("</config>");
                    sw.Close();
                }
                catch
                {
                    return false;
                }

                // Rechecks the disk, so the result reflects that the file is really there and not
                // only that no exception was raised.
                return File.Exists(Constants.ConfigFile);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// CreateSubKey opens the key or creates it empty. On a first run GetValue returns null,
        /// ToString throws, and the catch turns that into an empty string.
        /// </summary>
        public static String GetConfigLocationFromRegistry() 
        {
          String c;
          try
          {
            //find registry entry in HCKU
              using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\AltaNix\" + Constants.AutoUpdateAppTag))
                  c = key.GetValue("ConfigLocation").ToString(); 
          }
          catch 
          {
              c = "";
          }
          return c;
        }

        /// <summary>
        /// Does nothing when val equals the current location. When val has no config.xml, the
        /// current folder's contents are copied there first. Exceptions from that copy are outside
        /// the try and reach the caller, and the registry and location stay unchanged.
        /// </summary>
        public static void SaveConfigLocationToRegistry(String val)
        {
          // only do something if new path is different than current path
          if (val != Constants.AppDataFilesLocation) 
          {
              // if there is no config file at new path, copy the existing files to the new location
              if (!File.Exists(val + "\\config.xml")) 
              {
                  CopyFiles(val, Constants.AppDataFilesLocation);
              }
          
              try
              {
                  //make sure path exists
                  if (!Directory.Exists(val))
                  {
                      // Throwing into the local catch makes a missing target a silent no-op that
                      // leaves both the registry and the in-memory location as they were.
                      throw new System.ApplicationException("Location doesn't exist!");
                  }

                  //change registry entry in HCKU
                  using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\AltaNix\" + Constants.AutoUpdateAppTag))
                      key.SetValue("ConfigLocation", val);
                  
                  // Set only after SetValue succeeds, so if the registry write throws, neither the
                  // registry nor ConfigFile, PasswdFile or the other derived paths change.
                  Constants.AppDataFilesLocation = val;
              }
              catch
              {
                  return;
              }
          }
        }

        /// <summary>
        /// Migrates credentials from the older layout. It reads the encrypted webservice and sims
        /// values from the password file and the plain values from config.xml, rewrites the
        /// password file, and saves each value through Security. Every error is swallowed; one
        /// after the password file was rewritten is logged and puts the old file back.
        /// </summary>
        public static void UpdateConfig()
        {
            string username, password, misusername, mispassword, mis, orgid;
            // Every value starts as an empty string or false, so a missing element migrates as a
            // blank rather than as null.
            username = password = misusername = mispassword = mis = orgid = "";
            string proxyusername, proxypassword, proxyurl, proxyport, notifyemail;
            proxyusername = proxypassword = proxyurl = proxyport = notifyemail = "";
            bool autoemail, manualemail;
            autoemail = manualemail = false;
            string oldPasswordFile = null;
            bool templateSaved = false;

            try
            {
                XmlDocument doc = new XmlDocument();
                // Kept as raw text so the catch can write back exactly what was loaded.
                oldPasswordFile = Security.LoadPasswordFile();
                doc.LoadXml(oldPasswordFile);
                // This deletion and the later one of C:\cfgout.xml run only while no earlier step
                // has thrown.
                if (File.Exists("C:\\cfgin.xml"))
                    File.Delete("C:\\cfgin.xml");

                // A password file already in the new layout has only proxy and guiless elements.
                // SelectSingleNode then returns null and ChildNodes throws, so the migration stops
                // in the outer catch before writing anything, and nothing is logged because
                // templateSaved is still false.
                XmlNodeList nodes = doc.SelectSingleNode("/config/webservice").ChildNodes;
                for (int c = 0; c < nodes.Count; c++)
                {
                    XmlNode n = nodes.Item(c);
                    // Unknown elements are skipped, and a repeated element name keeps the last
                    // value read. orgid is stored as plain text, while the other fields go through
                    // Encryption.Decrypt.
                    switch (n.Name)
                    {
                        case "username":
                            username = Encryption.Decrypt(n.InnerText);
                            break;
                        case "password":
                            password = Encryption.Decrypt(n.InnerText);
                            break;
                        case "orgid":
                            orgid = n.InnerText;
                            break;
                        case "proxyusername":
                            proxyusername = Encryption.Decrypt(n.InnerText);
                            break;
                        case "proxypassword":
                            proxypassword = Encryption.Decrypt(n.InnerText);
                            break;
                    }
                }

                nodes = doc.SelectSingleNode("/config/sims").ChildNodes;
                for (int c = 0; c < nodes.Count; c++)
                {
                    XmlNode n = nodes.Item(c);
                    switch (n.Name)
                    {
                        case "simsusername":
                            misusername = Encryption.Decrypt(n.InnerText);
                            break;
                        case "simspassword":
                            mispassword = Encryption.Decrypt(n.InnerText);
                            break;
                    }
                }

                // The notification flags and proxy URL come from config.xml. This inner try lets a
                // missing or malformed config.xml leave them at their defaults instead of aborting
                // the credential migration.
                XmlValidatingReader reader = null;
                try
                {
                    reader = new XmlValidatingReader(new XmlTextReader(Constants.ConfigFile));
                    // A null resolver stops external DTDs and entities from being fetched while
                    // the document loads.
                    reader.XmlResolver = null;
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.Load(reader);
                    XmlNodeList nodes1 = xmldoc.SelectSingleNode("/config/webservice").ChildNodes;
                    for (int c = 0; c < nodes1.Count; c++)
                    {
                        XmlNode n = nodes1.Item(c);
                        switch (n.Name)
                        {
                            case "notifyemail":
                                notifyemail = n.InnerText;
                                break;
                            case "autoemail":
                                // Only the exact lowercase text 'true' sets the flag, so 'True' or
                                // '1' read as false.
                                if (n.InnerText == "true")
                                    autoemail = true;
                                else autoemail = false;
                                break;
                            case "manualemail":
                                if (n.InnerText == "true")
                                    manualemail = true;
                                else manualemail = false;
                                break;
                            case "proxyurl":
                                proxyurl = n.InnerText;
                                break;
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    if (reader != null)
                        reader.Close();
                }

                // Without a decrypted web service username, neither file is rewritten.
                if (username != null && username != "")
                {
                    // Overwrites the password file with an empty new-layout template. From here
                    // on, a failure restores the old text through templateSaved.
                    Security.SavePasswordFile("<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                   "<config>" +
                        "\t<proxy>" +
                        "\t\t<proxyusername></proxyusername>" +
                        "\t\t<proxypassword></proxypassword>" +
                        "\t\t<proxyurl></proxyurl>" +
                        "\t\t<proxyport></proxyport>" +
                        "\t</proxy>" +
                        "\t<guiless>" +
                        "\t\t<ppusername></ppusername>" +
                        "\t\t<pppassword></pppassword>" +
                        "\t</guiless>" +
                   "</config>");
                    templateSaved = true;

                    if (proxyurl.IndexOf(":") > 0)
                    {
                        string port = proxyurl.Substring(proxyurl.LastIndexOf(":") + 1);
                        if (Etc.IsNumeric(port))
                        {
                            proxyport = port;
                            proxyurl = proxyurl.Substring(0, proxyurl.LastIndexOf(":"));
                        }
                    }
                    // Proxy credentials are saved only when a proxy URL remains after the split.
                    if (proxyurl != null && proxyurl != "")
                    {
                        Security.SaveProxyCredentials(true, false, proxyusername, proxypassword, proxyurl, proxyport);
                    }

                    Security.SaveOrgId(orgid);

                    // A missing config.xml throws here, and the catch puts the old password file
                    // back. Otherwise outputlist and the old webservice element are removed and an
                    // empty webservice element is appended. The notification values read earlier
                    // go to Security.SaveWSCredentials just after.
                    XmlDocument cnfgdoc = new XmlDocument();
                    cnfgdoc.Load(Constants.ConfigFile);
                    XmlNode rootNode = cnfgdoc.SelectSingleNode("/config");

                    XmlNode nd = cnfgdoc.SelectSingleNode("/config/outputlist");
                    if (nd != null)
                    {
                        rootNode.RemoveChild(nd);
                    }

                    nd = cnfgdoc.SelectSingleNode("/config/webservice");
                    if (nd != null)
                    {
                        rootNode.RemoveChild(nd);
                    }

                    XmlNode node = cnfgdoc.CreateElement("webservice");
                    rootNode.AppendChild(node);
                    cnfgdoc.Save(Constants.ConfigFile);

                    Security.SaveWSCredentials(notifyemail, autoemail, manualemail);

                    // username is already known to be non-empty here, so this saves only when a
                    // sims username was also found.
                    if (username != "" && misusername != "")
                    {
                        Security.SaveMisUserNameAndPassword(misusername, mispassword, username, password, orgid);
                    }
                }

                if (File.Exists("C:\\cfgout.xml"))
                    File.Delete("C:\\cfgout.xml");

            }
            catch (Exception e)
            {
                // Once the blank template is written, a failure puts the old password file back,
                // so its credentials are kept and the migration runs again at the next start.
                if (templateSaved)
                {
                    LogFile.AddLog(e);
                    Security.SavePasswordFile(oldPasswordFile);
                }
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Parameters are destination first, then source. Subfolders are created under the target
        /// before recursing into them. FileInfo.CopyTo without overwrite throws when a file of the
        /// same name already exists at the target.
        /// </summary>
        private static void CopyFiles(string to, string from)
        {
            DirectoryInfo source = new DirectoryInfo(from);
            DirectoryInfo target = new DirectoryInfo(to);

            foreach (DirectoryInfo dirInfo in source.GetDirectories())
                CopyFiles(target.CreateSubdirectory(dirInfo.Name).FullName,
                          dirInfo.FullName);

            foreach (FileInfo fileInfo in source.GetFiles())
                fileInfo.CopyTo(Path.Combine(target.FullName, fileInfo.Name));
        }
        #endregion


    }
}
