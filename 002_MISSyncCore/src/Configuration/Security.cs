/*
 * Holds login state and credentials for a security web service, and reads and writes them in two
 * XML files. The configuration file at Constants.ConfigFile is loaded and saved as plain XML. The
 * file at Constants.PasswdFile is passed whole through Encryption before it is written and after
 * it is read. GetWebServiceCredentials joins the website username, password and org id, held in
 * static fields, with proxy settings from the password file and email flags from the config file,
 * and most web-service calls start from it. Login and LocalLogin set the static allowance fields
 * behind the read-only properties. Save methods load a document, remove any existing child, append
 * a fresh one and write the whole file back.
 */
using System;
using System.Xml;
using System.IO;

namespace MISSyncCore.Configuration
{
	public class Security 
	{
		/// <summary>
		/// Set to false by Login and to true by LocalLogin; it stays false until either runs.
		/// </summary>
		private static bool loginIsLocal;
	
		/// <summary>
		/// Written only by Login, cast from the numbers the web service returns, or by LocalLogin;
		/// before either runs it holds the enum's zero value.
		/// </summary>
		private static ModuleIds moduleAllowance;
		private static MisSystems misAllowance;
		private static MisSystems misSelection;
		/// <summary>
		/// These three website fields are set only through their properties and are never loaded
		/// from a file here; GetWebServiceCredentials reads them and turns null into "".
		/// </summary>
		private static string webSiteUsername;
		private static string websitePassword;
		private static string webSiteOrgID;
		public static bool LoginIsLocal
		{
			get { return loginIsLocal; }
		}
		public static ModuleIds ModuleAllowance
		{
			get { return moduleAllowance; }
		}
		public static MisSystems MisAllowance
		{
			get { return misAllowance; }
		}

		public static MisSystems MisSelection
		{
			get{ return misSelection; }
			set{ misSelection = value; }
		}

		public static string WebSiteUsername
		{
			get { return Security.webSiteUsername; }
			set { Security.webSiteUsername = value; }
		}

		public static string WebsitePassword
		{
			get { return Security.websitePassword; }
			set { Security.websitePassword = value; }
		}

		public static string WebSiteOrgID
		{
			get { return Security.webSiteOrgID; }
			set { Security.webSiteOrgID = value; }
		}

		/// <summary>
		/// Null website fields become "", so callers always receive strings. Proxy settings are
		/// read before the try, so a password-file failure reaches the caller unwrapped. The email
		/// values start as "" and false, and matching children of /config/webservice override them;
		/// other children are ignored. A flag counts as true only when its text is exactly "true".
		/// Any config read failure is logged and rethrown as an ApplicationException that does not
		/// carry the original exception.
		/// </summary>
		public static webServiceCedentials GetWebServiceCredentials()
		{
			webServiceCedentials wsc = new webServiceCedentials();
			wsc.username = webSiteUsername;
			wsc.password = websitePassword;
			wsc.orgid = webSiteOrgID;
			if (wsc.username == null) wsc.username = "";
			if (wsc.password == null) wsc.password = "";
			if (wsc.orgid == null) wsc.orgid = "";

			wsc.proxySettings = GetProxyCredentials();

			wsc.notifyEmail = "";
			wsc.autoEmail = false;
			wsc.manualEmail = false;

			XmlReader xmlReader = null;
			try
			{
				xmlReader = new XmlValidatingReader(new XmlTextReader(Constants.ConfigFile));

				XmlDocument doc = new XmlDocument();
				doc.Load(xmlReader);
              
				// A missing /config/webservice makes SelectSingleNode return null, so ChildNodes
				// throws and the catch turns that into the ApplicationException.
				XmlNodeList nodes =
					doc.SelectSingleNode("/config/webservice").ChildNodes;

				for(int i= 0; i<nodes.Count; i++)
				{
					XmlNode n = nodes.Item(i);
					switch(n.Name)
					{
						case "notifyemail":
							wsc.notifyEmail = n.InnerText;
							break;
						case "autoemail":
							wsc.autoEmail = (n.InnerText == "true");
							break;
						case "manualemail":
							wsc.manualEmail = (n.InnerText == "true");
							break;
					}
				}
				return wsc;
			}
			catch(Exception ue)
			{
				LogFile.AddLog(ue);
				throw new ApplicationException("Unable to load credentials from config file");
			}
			finally
			{
				if (xmlReader != null)
				{
					xmlReader.Close();
				}
			}
		}
		
		/// <summary>
		/// Each of the three elements is removed if present and then appended again, so afterwards
		/// they sit at the end of webservice in this order. /config/webservice must exist, because
		/// AppendChild on a null rootNode throws before the save. Nothing is caught, so load and
		/// save errors reach the caller.
		/// </summary>
		public static void SaveWSCredentials(string notifyEmail, bool autoEmail, bool manualEmail)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Constants.ConfigFile);
			string xPath = "/config/webservice";

			XmlNode rootNode = doc.SelectSingleNode(xPath);

			XmlNode node = doc.SelectSingleNode("/config/webservice/notifyemail");
			if (node != null)
			{
				rootNode.RemoveChild(node);
			}
			XmlNode newElem = doc.CreateElement("notifyemail");
			newElem.InnerText = notifyEmail;
			rootNode.AppendChild(newElem);

			node = doc.SelectSingleNode("/config/webservice/autoemail");
			if (node != null)
			{
				rootNode.RemoveChild(node);
			}
			newElem = doc.CreateElement("autoemail");
			newElem.InnerText = (autoEmail ? "true" : "false");
			rootNode.AppendChild(newElem);

			node = doc.SelectSingleNode("/config/webservice/manualemail");
			if (node != null)
			{
				rootNode.RemoveChild(node);
			}
			newElem = doc.CreateElement("manualemail");
			newElem.InnerText = (manualEmail ? "true" : "false");
			rootNode.AppendChild(newElem);

			doc.Save(Constants.ConfigFile);
		}

		/// <summary>
		/// Authenticates with the stored website credentials and sends the MIS username and
		/// password after Encryption.Encrypt. GetWebServiceCredentials runs outside the try, so its
		/// ApplicationException propagates; only failures of the web call become false, and they
		/// are not logged.
		/// </summary>
		public static bool SaveMisUserNameAndPassword(string username, string password)
		{
			webServiceCedentials wsc = Security.GetWebServiceCredentials();
			try
			{
				return WebService.ConnectToSecurityWebService().SaveMisCredentials(wsc.username, wsc.password, wsc.orgid, 
					Encryption.Encrypt(username),  Encryption.Encrypt(password));
			}
			catch(Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Makes the same call with website credentials and org id supplied by the caller, so the
		/// config file is not read. Failures are logged before false is returned.
		/// </summary>
		public static bool SaveMisUserNameAndPassword(string username, string password, string altaNixUserName, string altaNixPassword, string orgId)
		{
			try
			{
				return WebService.ConnectToSecurityWebService().SaveMisCredentials(altaNixUserName, altaNixPassword, orgId,
					Encryption.Encrypt(username),  Encryption.Encrypt(password));
			}
			catch(Exception error)
			{
				LogFile.AddLog(error);
				return false;
			}
		}	
		
		/// <summary>
		/// The server returns the stored name and password encrypted, and they are decrypted in
		/// place on the returned object. Any web-service or decryption failure gives null, so
		/// callers must check for it.
		/// </summary>
		public static MISSyncCore.SecWS.MisCredential GetMisUserNameAndPassword()
		{
			webServiceCedentials wsc = Security.GetWebServiceCredentials();
			try
			{
				MISSyncCore.SecWS.MisCredential credential = WebService.ConnectToSecurityWebService().GetMisCredentials(wsc.username, wsc.password, wsc.orgid);
				credential.UserName = Encryption.Decrypt(credential.UserName);
				credential.Password = Encryption.Decrypt(credential.Password);

				return credential;
			}
			catch(Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Uses the caller's username and password, but the org id still comes from the config
		/// file. A config read failure therefore throws even though only orgid is used.
		/// </summary>
		public static MISSyncCore.SecWS.MisCredential GetMisUserNameAndPassword(string ppUserName, string ppPassword)
		{
			webServiceCedentials wsc = Security.GetWebServiceCredentials();
			try
			{
				MISSyncCore.SecWS.MisCredential credential = WebService.ConnectToSecurityWebService().GetMisCredentials(ppUserName, ppPassword, wsc.orgid);
				credential.UserName = Encryption.Decrypt(credential.UserName);
				credential.Password = Encryption.Decrypt(credential.Password);

				return credential;
			}
			catch(Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Loads the password file, or the built-in template when the file is absent, and relies on
		/// /config being present. The name and password are each encrypted into their elements, and
		/// SavePasswordFile then encrypts the whole document again.
		/// </summary>
		public static void SaveGUILessUserNameAndPassword(string username, string password)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(Security.LoadPasswordFile());

			// reset guiless node
			XmlNode guilessNode = doc.SelectSingleNode("/config/guiless");
			if (guilessNode == null)
			{
				// The empty prefix and namespace keep the element un-namespaced, so the later
				// "/config/guiless/..." XPath matches it.
				guilessNode = doc.CreateElement("", "guiless", "");
				doc.SelectSingleNode("/config").AppendChild(guilessNode);
			}

			XmlNode node = doc.SelectSingleNode("/config/guiless/ppusername");
			if (node != null)
			{
				guilessNode.RemoveChild(node);
			}
			XmlElement newElem = doc.CreateElement("ppusername");
			newElem.InnerText = Encryption.Encrypt(username);
			guilessNode.AppendChild(newElem);

			node = doc.SelectSingleNode("/config/guiless/pppassword");
			if (node != null)
			{
				guilessNode.RemoveChild(node);
			}
			newElem = doc.CreateElement("pppassword");
			newElem.InnerText = Encryption.Encrypt(password);
			guilessNode.AppendChild(newElem);



			Security.SavePasswordFile(doc.OuterXml);
		}

		/// <summary>
		/// If the guiless node is missing, both ref arguments become "". If the node exists but a
		/// child is missing, that argument keeps the value the caller passed in. With the default
		/// template the children are empty, so Decrypt receives "".
		/// </summary>
		public static void GetGUILessUserNameAndPassword(ref string username, ref string password)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(Security.LoadPasswordFile());

			string xPath = "/config/guiless";

			XmlNode rootNode = doc.SelectSingleNode(xPath);

			if (rootNode == null)
			{
				username = "";
				password = "";
				return;
			}

			foreach (XmlNode node in rootNode.ChildNodes)
			{
				switch (node.Name)
				{
					case "ppusername":
						username = Encryption.Decrypt(node.InnerText);
						break;
					case "pppassword":
						password = Encryption.Decrypt(node.InnerText);
						break;
				}
			}
		}

		/// <summary>
		/// useProxy and useIESettings default to true and are returned unchanged when /config/proxy
		/// is missing. The default template's proxy node has no flag elements, so the flags stay
		/// true there as well. Username and password are decrypted; the url and port stay plain
		/// text. Parse errors are not caught.
		/// </summary>
		public static proxyCredentials GetProxyCredentials()
		{
			
			proxyCredentials proxySettings = new proxyCredentials();
			proxySettings.useProxy = true;
			proxySettings.useIESettings = true;
			
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(Security.LoadPasswordFile());

			string xPath = "/config/proxy";

			XmlNode rootNode = doc.SelectSingleNode(xPath);

			if (rootNode == null) return proxySettings;
			
			foreach (XmlNode node in rootNode.ChildNodes)
			{
				switch (node.Name)
				{
					case "useproxy":
						proxySettings.useProxy = (node.InnerText == "true");
						break;
					case "useiesettings":
						proxySettings.useIESettings = (node.InnerText == "true");
						break;
					case "proxyusername":
						proxySettings.proxyUsername = Encryption.Decrypt(node.InnerText);
						break;
					case "proxypassword":
						proxySettings.proxyPassword = Encryption.Decrypt(node.InnerText);
						break;
					case "proxyurl":
						proxySettings.proxyAddress = node.InnerText;
						break;
					case "proxyport":
						proxySettings.proxyPort = node.InnerText;
						break;
				}
			}
			return proxySettings;
		}
		
		public static void SaveProxyCredentials(proxyCredentials proxySettings)
		{
			SaveProxyCredentials(proxySettings.useProxy, proxySettings.useIESettings, proxySettings.proxyUsername,
				proxySettings.proxyPassword, proxySettings.proxyAddress, proxySettings.proxyPort);
		}

		/// <summary>
		/// Rewrites all six proxy children. Username and password are encrypted, while the url and
		/// port are stored plain. The booleans are written as lowercase "true" or "false", which is
		/// exactly what GetProxyCredentials compares against.
		/// </summary>
		public static void SaveProxyCredentials(bool useProxy, bool useIESettings, string username, string password, string url, string port)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(Security.LoadPasswordFile());

			// reset proxy node
			XmlNode proxyNode = doc.SelectSingleNode("/config/proxy");
			if (proxyNode == null)
			{
				proxyNode = doc.CreateElement("","proxy","");
				doc.SelectSingleNode("/config").AppendChild(proxyNode);
			}

			XmlNode node = doc.SelectSingleNode("/config/proxy/proxyusername");
			if (node != null)
			{
				proxyNode.RemoveChild(node);
			}
			XmlElement newElem = doc.CreateElement("proxyusername");
			newElem.InnerText = Encryption.Encrypt(username);
			proxyNode.AppendChild(newElem);

			node = doc.SelectSingleNode("/config/proxy/proxypassword");
			if (node != null)
			{
				proxyNode.RemoveChild(node);
			}
			newElem = doc.CreateElement("proxypassword");
			newElem.InnerText = Encryption.Encrypt(password);
			proxyNode.AppendChild(newElem);

			node = doc.SelectSingleNode("/config/proxy/proxyurl");
			if (node != null)
			{
				proxyNode.RemoveChild(node);
			}
			newElem = doc.CreateElement("proxyurl");
			newElem.InnerText = url;
			proxyNode.AppendChild(newElem);

			node = doc.SelectSingleNode("/config/proxy/proxyport");
			if (node != null)
			{
				proxyNode.RemoveChild(node);
			}
			newElem = doc.CreateElement("proxyport");
			newElem.InnerText = port;
			proxyNode.AppendChild(newElem);

			node = doc.SelectSingleNode("/config/proxy/useproxy");
			if (node != null)
			{
				proxyNode.RemoveChild(node);
			}
			newElem = doc.CreateElement("useproxy");
			newElem.InnerText = (useProxy ? "true" : "false");
			proxyNode.AppendChild(newElem);

			node = doc.SelectSingleNode("/config/proxy/useiesettings");
			if (node != null)
			{
				proxyNode.RemoveChild(node);
			}
			newElem = doc.CreateElement("useiesettings");
			newElem.InnerText = (useIESettings ? "true" : "false");
			proxyNode.AppendChild(newElem);

			// Only this call persists the change; until it runs, the edits exist only in the
			// in-memory document.
			Security.SavePasswordFile(doc.OuterXml);
		}

		/// <summary>
		/// Returns the decrypted XML of the password file. When the file is absent it returns a
		/// built-in template with empty proxy, guiless and savedloginpassword elements, so readers
		/// always get a document with /config. Nothing is written here; the file first appears on a
		/// save.
		/// </summary>
		public static string LoadPasswordFile()
		{
			string xmlString = "";
			if(File.Exists(Constants.PasswdFile))
			{
				StreamReader sr = File.OpenText(Constants.PasswdFile);
				xmlString = sr.ReadToEnd();
				sr.Close();
				// The file holds a single encrypted string, which must be decrypted as a whole
				// before it can be parsed as XML.
				xmlString = Encryption.Decrypt(xmlString);
			}
			else
			{
				xmlString = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + 
							"<config>" +
								"\t<proxy>" +
									"\t\t<proxyusername></proxyusername>" +
									"\t\t<proxypassword></proxypassword>" +
									"\t\t<proxyurl></proxyurl>" +
									"\t\t<proxyport></proxyport>"+
								"\t</proxy>" +
								"\t<guiless>" +
									"\t\t<ppusername></ppusername>" +
									"\t\t<pppassword></pppassword>" +
								"\t</guiless>" +
								"\t<savedloginpassword></savedloginpassword>" +
							"</config>";
			}
			return xmlString;
		}
		/// <summary>
		/// Expects the complete XML text and encrypts it as one string, which matches
		/// LoadPasswordFile decrypting the whole file before parsing. Any existing file is deleted
		/// first and then rewritten.
		/// </summary>
		public static void SavePasswordFile(string pwFile)
		{
			if(File.Exists(Constants.PasswdFile))
				File.Delete(Constants.PasswdFile);
			StreamWriter tw = new StreamWriter(Constants.PasswdFile);
			tw.Write(Encryption.Encrypt(pwFile));
			tw.Close();
		}

		/// <summary>
		/// Sends the stored website credentials and the MIS name to VerifyLogin and stores both
		/// allowances. Returns true when their sum is positive: MISAllowance 0 and ModuleAllowance
		/// 4 give 4 &gt; 0, which is true, while both 0 give false. If the call fails, the fields
		/// keep their previous values and false is returned. The config read runs outside the try
		/// and can still throw.
		/// </summary>
		public static bool Login(string mis)
		{
			webServiceCedentials wsc = Security.GetWebServiceCredentials();
			try
			{
				MISSyncCore.SecWS.MisSyncModuleOptions moduleOptions = 
					WebService.ConnectToSecurityWebService().VerifyLogin(wsc.username, wsc.password, wsc.orgid, mis);
				moduleAllowance = (ModuleIds) moduleOptions.ModuleAllowance;
				misAllowance = (MisSystems) moduleOptions.MISAllowance;

				loginIsLocal = false;

				return ((moduleOptions.MISAllowance + moduleOptions.ModuleAllowance) > 0);
			}
			catch(Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Grants a fixed offline allowance without contacting the server. The assignments cannot
		/// throw, so the result is true.
		/// </summary>
		public static bool LocalLogin()
		{
			try
			{
				moduleAllowance = ModuleIds.RollImport;
				misAllowance = MisSystems.Other;
				loginIsLocal = true;
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Reads /config/orgid from the config file. A missing node or any read or parse error
		/// gives "", whereas GetWebServiceCredentials throws in that case.
		/// </summary>
		public static string GetOrgId()
		{
			string orgId = "";
			XmlReader xmlReader = null;
			try
			{
				xmlReader = new XmlValidatingReader(new XmlTextReader(Constants.ConfigFile));

				XmlDocument doc = new XmlDocument();
				doc.Load(xmlReader);

				XmlNode orgIDNode = doc.SelectSingleNode("/config/orgid");
				if (orgIDNode != null && orgIDNode.InnerText != null)
				{
					orgId = orgIDNode.InnerText;
				}

				return orgId;
			}
			catch(Exception)
			{
				return "";
			}
			finally
			{
				if (xmlReader != null)
				{
					xmlReader.Close();
				}
			}
		}

		/// <summary>
		/// Follows the same pattern as GetOrgId for /config/username, returning "" when the node is
		/// missing or on any failure.
		/// </summary>
		public static string GetUserName()
		{
			string userName = "";
			XmlReader xmlReader = null;
			try
			{
				xmlReader = new XmlValidatingReader(new XmlTextReader(Constants.ConfigFile));

				XmlDocument doc = new XmlDocument();
				doc.Load(xmlReader);

				XmlNode userNameNode = doc.SelectSingleNode("/config/username");
				if (userNameNode != null && userNameNode.InnerText != null)
				{
					userName = userNameNode.InnerText;
				}

				return userName;
			}
			catch(Exception)
			{
				return "";
			}
			finally
			{
				if (xmlReader != null)
				{
					xmlReader.Close();
				}
			}
		}

		/// <summary>
		/// Decrypts savedloginpassword from the password file and gives "" when the node is
		/// missing. Load and parse errors are not caught. With the default template, Decrypt
		/// receives an empty string.
		/// </summary>
		public static string GetPassword()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(Security.LoadPasswordFile());

			string xPath = "/config/savedloginpassword";
			XmlNode savedPasswordNode = doc.SelectSingleNode(xPath);
			string savedPassword = "";
			if(savedPasswordNode != null)
				savedPassword = Encryption.Decrypt(savedPasswordNode.InnerText);

			return savedPassword;
		}

		/// <summary>
		/// Replaces /config/orgid, which ends up as the last child of /config; /config must exist.
		/// File errors reach the caller.
		/// </summary>
		public static void SaveOrgId(string orgId)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Constants.ConfigFile);

			XmlNode rootNode = doc.SelectSingleNode("/config");
			
			XmlNode node = doc.SelectSingleNode("/config/orgid");
			if (node != null)
			{
				rootNode.RemoveChild(node);
			}
			XmlNode newElem = doc.CreateElement("orgid");
			newElem.InnerText = orgId;
			rootNode.AppendChild(newElem);

			doc.Save(Constants.ConfigFile);
		}

		/// <summary>
		/// Follows the same replace-and-append pattern for /config/username in the config file.
		/// </summary>
		public static void SaveUserName(string userName)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Constants.ConfigFile);

			XmlNode rootNode = doc.SelectSingleNode("/config");
			
			XmlNode node = doc.SelectSingleNode("/config/username");
			if (node != null)
			{
				rootNode.RemoveChild(node);
			}
			XmlNode newElem = doc.CreateElement("username");
			newElem.InnerText = userName;
			rootNode.AppendChild(newElem);

			doc.Save(Constants.ConfigFile);
		}

		/// <summary>
		/// Counterpart of GetPassword: it stores the encrypted login password in the password file,
		/// where SavePasswordFile encrypts it a second time.
		/// </summary>
		public static void SavePassword(string password)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(Security.LoadPasswordFile());

			XmlNode rootNode = doc.SelectSingleNode("/config");
			
			XmlNode node = doc.SelectSingleNode("/config/savedloginpassword");
			if (node != null)
			{
				rootNode.RemoveChild(node);
			}
			XmlElement newElem = doc.CreateElement("savedloginpassword");
			newElem.InnerText = Encryption.Encrypt(password);
			rootNode.AppendChild(newElem);

			Security.SavePasswordFile(doc.OuterXml);
		}

		/// <summary>
		/// Returns false when the node is missing or the config file cannot be read or parsed.
		/// </summary>
		public static bool AllowGuilessOperation
		{
			get
			{
				bool allowGuiless = false;
				XmlReader xmlReader = null;
				try
				{
					xmlReader = new XmlValidatingReader(new XmlTextReader(Constants.ConfigFile));

					XmlDocument doc = new XmlDocument();
					doc.Load(xmlReader);

					XmlNode guilessOpNode = doc.SelectSingleNode("/config/allowguilessoperation");
					if (guilessOpNode != null && guilessOpNode.InnerText != null)
					{
						// The lowercase comparison matters because the setter writes
						// value.ToString(), which gives "True" or "False". An exact match on
						// "true" would never succeed for values saved by this property.
						allowGuiless = (guilessOpNode.InnerText.ToLower() == "true");
					}

					return allowGuiless;
				}
				catch(Exception)
				{
					return false;
				}
				finally
				{
					if (xmlReader != null)
					{
						xmlReader.Close();
					}
				}
			}
			set
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(Constants.ConfigFile);

				XmlNode rootNode = doc.SelectSingleNode("/config");
			
				XmlNode node = doc.SelectSingleNode("/config/allowguilessoperation");
				if (node != null)
				{
					rootNode.RemoveChild(node);
				}
				XmlNode newElem = doc.CreateElement("allowguilessoperation");
				// Writes "True" or "False", unlike the lowercase flags written elsewhere in the
				// config file.
				newElem.InnerText = value.ToString();
				rootNode.AppendChild(newElem);

				doc.Save(Constants.ConfigFile);
			
			}
		}

		/// <summary>
		/// Fetches the GUI-less website credentials from the server. When the web call fails, both
		/// ref arguments are set to "". Unlike GetMisUserNameAndPassword, the values are not
		/// decrypted. The config read runs before the try, so its exception propagates.
		/// </summary>
		public static void GetGuilessWebsiteUserCredentialsFromServer(ref string guilessAltaNixUserName, ref string guilessAltaNixPassword)
		{
			webServiceCedentials wsc = Security.GetWebServiceCredentials();
			try
			{
			
				MISSyncCore.SecWS.MisCredential credential = WebService.ConnectToSecurityWebService().GetGuilessWebsiteUserCredentials(wsc.username, wsc.password, wsc.orgid);
				guilessAltaNixUserName = credential.UserName;
				guilessAltaNixPassword = credential.Password;
			}
			catch(Exception)
			{
				guilessAltaNixUserName = "";
				guilessAltaNixPassword = "";
			}
		}
	}
}
