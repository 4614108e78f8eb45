/*
 * Holds an in-memory list of other records and persists it to the XML file at
 * Constants.OthersFileLocation. Load replaces the list with the records in that file, and Save
 * writes the list back after moving the old file aside so it can be restored if writing fails. The
 * add, delete and replace methods edit the list between the two calls. ImportData is the hook
 * subclasses override to fill the list from another source; the base version only throws.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using MISSyncCore.Configuration;

namespace MISSyncCore.Others
{
	public class Import
	{
		/// <summary>
		/// Plain holder for the five text fields of one record; any field left unset stays null.
		/// </summary>
		public class OtherRecord
		{
			private string uID;
			private string surname;
			private string forename;
			private string yearGroup;
			private string classGroup;

			public string UID
			{
				get { return uID; }
				set { uID = value; }
			}

			public string Surname
			{
				get { return surname; }
				set { surname = value; }
			}

			public string Forename
			{
				get { return forename; }
				set { forename = value; }
			}

			public string YearGroup
			{
				get { return yearGroup; }
				set { yearGroup = value; }
			}

			public string ClassGroup
			{
				get { return classGroup; }
				set { classGroup = value; }
			}
		}

		protected ArrayList otherList;

		public Import()
		{
			otherList = new ArrayList();
		}

		public ArrayList OtherList
		{
			get { return otherList; }
			set { otherList = value; }
		}

		public bool AddOther(string UID, string Surname, string Forename, string yg, string cg)
		{
			OtherRecord othNew = new OtherRecord();

			othNew.UID = UID;
			othNew.Surname = Surname;
			othNew.Forename = Forename;
			othNew.YearGroup = yg;
			othNew.ClassGroup = cg;

            return AddOther(othNew);
		}

		/// <summary>
		/// Appends the record and reports whether the count grew by exactly one; duplicates and
		/// null are accepted like any other item.
		/// </summary>
		public bool AddOther(OtherRecord newOth)
		{
			int iLength = otherList.Count;
			otherList.Add(newOth);
			if (otherList.Count == iLength + 1)
				return true;
			else
				return false;
		}

		/// <summary>
		/// ArrayList.Remove drops the first item equal to the argument, and OtherRecord does not
		/// override Equals, so only the same instance matches; if it is not in the list nothing is
		/// removed and false is returned.
		/// </summary>
		public bool DeleteOther(OtherRecord oldOthRecord)
		{
			int iLength = otherList.Count;
			otherList.Remove(oldOthRecord);
			if (otherList.Count != iLength - 1)
				return false;
			else
				return true;
		}

		/// <summary>
		/// The new record is appended at the end rather than put in the old one's position, and if
		/// the old record is not found the new one is not added.
		/// </summary>
		public bool ReplaceOther(OtherRecord oldOtherRecord, OtherRecord newOtherRecord)
		{
			if (!DeleteOther(oldOtherRecord))
				return false;
			return AddOther(newOtherRecord);
		}

		/// <summary>
		/// Loads the xml file containing the others data and converts it into the relevant other records.
		/// </summary>
		public void Load()
		{
			// A missing file leaves the current list as it is, while an existing file clears the
			// list before reading.
			if (!File.Exists(Configuration.Constants.OthersFileLocation))
			{
				return;
			}

			otherList.Clear();

			XmlReader r = null;

			try
			{
				XmlTextReader textReader = new XmlTextReader(Configuration.Constants.OthersFileLocation);
				// Clearing the resolver on both readers stops the parser from fetching external
				// DTDs or entities the file refers to.
				textReader.XmlResolver = null;
				XmlValidatingReader validatingReader = new XmlValidatingReader(textReader);
				validatingReader.XmlResolver = null;
				r = validatingReader;
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.Load(r);

				XmlNode xnRootNode = xmlDoc.SelectSingleNode("/otherlist");

				// With no otherlist root the list stays empty, since it was cleared above.
				if (xnRootNode == null)
				{
					return;
				}

				XmlNodeList nodeList;

				nodeList = xnRootNode.ChildNodes;

				// Every child of the root is read as one record whatever its element name; its
				// children are matched by exact, case-sensitive name, and unknown ones are
				// ignored.
				for (int i = 0; i < nodeList.Count; i++)
				{
					XmlNode node = nodeList.Item(i);

					OtherRecord othRecord = new OtherRecord();

					foreach (XmlNode cNode in node.ChildNodes)
					{
						switch (cNode.Name)
						{
							case "UID":
								othRecord.UID = cNode.InnerText;
								break;
							case "Surname":
								othRecord.Surname = cNode.InnerText;
								break;
							case "Forename":
								othRecord.Forename = cNode.InnerText;
								break;
							case "YearGroup":
								othRecord.YearGroup = cNode.InnerText;
								break;
							case "ClassGroup":
								othRecord.ClassGroup = cNode.InnerText;
								break;
						}
					}

					AddOther(othRecord);
				}
			}
			catch (Exception e)
			{
				// Errors are logged, not thrown, and records added before the error stay in the
				// list.
				LogFile.AddLog(e);
			}
			finally
			{
				if (r != null)
					r.Close();
			}
		}

		public void Save()
		{
			try
			{
				// create a backup of the previous others file.
				if (File.Exists(Configuration.Constants.OthersFileLocation))
				{
					// The previous file is moved to a .temp name so the catch block can delete a
					// partly written file and rename the backup back if saving fails.
					if (File.Exists(Configuration.Constants.OthersFileLocation + ".temp"))
						File.Delete(Configuration.Constants.OthersFileLocation + ".temp");
					File.Move(Configuration.Constants.OthersFileLocation, Configuration.Constants.OthersFileLocation + ".temp");
				}

				XmlNode docNode;

				XmlDocument doc = new XmlDocument();

				docNode = doc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
				doc.AppendChild(docNode);

				XmlElement othListElement = doc.CreateElement("", "otherlist", "");

				//save each other record
				foreach (OtherRecord othRecord in otherList)
				{
					// A record is written only when it has a UID or a Surname; records with both
					// null or empty are left out of the file.
					if ((othRecord.UID != null && othRecord.UID != "") || (othRecord.Surname != null && othRecord.Surname != ""))
					{
						XmlElement othElement = doc.CreateElement("", "other", "");

						XmlElement eleUID = doc.CreateElement("", "UID", "");
						XmlText textUID = doc.CreateTextNode(othRecord.UID);
						eleUID.AppendChild(textUID);
						othElement.AppendChild(eleUID);

						XmlElement eleSurname = doc.CreateElement("", "Surname", "");
						XmlText textSurname = doc.CreateTextNode(othRecord.Surname);
						eleSurname.AppendChild(textSurname);
						othElement.AppendChild(eleSurname);

						XmlElement eleForename = doc.CreateElement("", "Forename", "");
						XmlText textForename = doc.CreateTextNode((othRecord.Forename));
						eleForename.AppendChild(textForename);
						othElement.AppendChild(eleForename);

						XmlElement eleYearGroup = doc.CreateElement("", "YearGroup", "");
						XmlText textYearGroup = doc.CreateTextNode(othRecord.YearGroup);
						eleYearGroup.AppendChild(textYearGroup);
						othElement.AppendChild(eleYearGroup);

						XmlElement eleClassGroup = doc.CreateElement("", "ClassGroup", "");
						XmlText textClassGroup = doc.CreateTextNode(othRecord.ClassGroup);
						eleClassGroup.AppendChild(textClassGroup);
						othElement.AppendChild(eleClassGroup);

						othListElement.AppendChild(othElement);
					}
				}

				doc.AppendChild(othListElement);

				doc.Save(Configuration.Constants.OthersFileLocation);

				// delete the temp file
				if (File.Exists(Configuration.Constants.OthersFileLocation + ".temp"))
					File.Delete(Configuration.Constants.OthersFileLocation + ".temp");
			}
			catch (Exception exp)
			{
				// delete the new file
				if (File.Exists(Configuration.Constants.OthersFileLocation))
					File.Delete(Configuration.Constants.OthersFileLocation);
				// rename the temp file
				if (File.Exists(Configuration.Constants.OthersFileLocation + ".temp"))
					File.Move(Configuration.Constants.OthersFileLocation + ".temp", Configuration.Constants.OthersFileLocation);
				LogFile.AddLog(exp);
			}
		}

		/// <summary>
		/// Overridden by the file and web importers; calling it on the base class throws
		/// ApplicationException.
		/// </summary>
		public virtual void ImportData()
		{
			throw new ApplicationException("No import defined.");
		}
	}
}
