/*
 * Keeps an in-memory list of visitor records and persists it as XML at
 * Constants.VisitorsFileLocation between runs. Load replaces the list with the file's visitorlist
 * entries. Save writes the list back, holding the previous file as a .temp backup that is restored
 * on failure. AddVisitor, DeleteVisitor and ReplaceVisitor edit the list in place. ImportData is
 * overridden by subclasses that pull visitors from a spreadsheet or the web service, and the base
 * version throws.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using MISSyncCore.Configuration; 

namespace MISSyncCore.Visitors
{
	public class Import
	{
		/// <summary>
		/// Protected so subclasses can reach it directly. Holds VisitorRecord objects, and the
		/// constructor creates it empty.
		/// </summary>
		protected ArrayList visitorList; 
		#region Constructor 
		public Import()
		{
			visitorList = new ArrayList();  
		} 
		/// <summary>
		/// Like the staff record but without a date of birth. It has no Equals override, so list
		/// removal matches by reference.
		/// </summary>
		public class VisitorRecord
		{
			//
			// holds the information that is held about each visitor. 
			// 
			private string uID;
			private string surname;
			private string forename;
			private string yearGroup;
			private string classGroup;
			
			public string UID
			{
				get {return uID;}
				set {uID = value;}
			}
			public string Surname
			{
				get {return surname;}
				set {surname = value;}
			}
			public string Forename
			{
				get {return forename;}
				set {forename = value;}
			}
			public string YearGroup
			{
				get {return yearGroup;}
				set {yearGroup = value;}
			}
			public string ClassGroup
			{
				get {return classGroup;}
				set {classGroup = value;}
			}
		} 
		#endregion 
		#region Properties 
		public ArrayList VisitorList
		{
			get {return visitorList;}
			set {visitorList = value;}
		}
		#endregion
		#region Methods 
		/// <summary>
		/// Builds a VisitorRecord from the field values and hands it to the record overload.
		/// Arguments are stored as given, null included.
		/// </summary>
		public bool AddVisitor(string UID, string Surname, string Forename, string yg, string cg)
		{
			//
			// This method is passed each of the field values from the local database and it loads a structure with those values
			// Then sends the structure onto the AddVisitor method. 
			//
			VisitorRecord vis = new VisitorRecord(); 
			vis.UID = UID; 
			vis.Surname = Surname;
			vis.Forename = Forename; 
			vis.YearGroup = yg; 
			vis.ClassGroup = cg; 
			return (AddVisitor(vis)); 
		}
		/// <summary>
		/// No duplicate or null check is made. ArrayList.Add grows the count by exactly one, so
		/// this returns true unless Add throws.
		/// </summary>
		public bool AddVisitor(VisitorRecord newVis)
		{
			//
			// This is the real AddVisitor method, it adds a record to the end of the list
			// 
			int originalCount = visitorList.Count; 
			visitorList.Add(newVis); 
			if(visitorList.Count == (originalCount+1)) { return(true); } else { return(false); }
		}
		public bool DeleteVisitor(VisitorRecord oldVisRecord)
		{
            //
            // This deletes a visitor from the list, it does this by getting the list count and then
            // removing the specified record and checking the list            
            // as a way of verifying that the delete was successful. 
            // 
			int originalCount = visitorList.Count; 
			// Remove takes out the first element equal to the argument, here the same object. A
			// record not in the list leaves the count unchanged, e.g. 3 stays 3 against the
			// expected 2, giving false.
			visitorList.Remove(oldVisRecord); 
			if(visitorList.Count != (originalCount-1))
			{
				return(false);
			}
			else 
			{		
				return(true);
			}
		}
		/// <summary>
		/// Parameters are ordered old then new, the reverse of ReplaceStaff. The new record is
		/// appended at the end rather than at the old position, and nothing is added when the old
		/// one is not found.
		/// </summary>
		public bool ReplaceVisitor(VisitorRecord oldVisitorRecord, VisitorRecord newVisitorRecord)
		{
			//
			// This replaces a visitor in the list. 
			//
			if(DeleteVisitor(oldVisitorRecord))
			{
				return(AddVisitor(newVisitorRecord));
			} 
			else 
			{
				return(false);
			}
		}  
		#endregion
		#region Import / Export 
		public void Load()
		{
            // Without a file the current list is kept. Once the file exists the list is cleared
            // first, so a read error leaves it empty or partly loaded.
            if (File.Exists(Constants.VisitorsFileLocation) == false)
            {
                return;
            }
            
            //
			// loads the visitor list from the backup file created at the end of the last run.
			//
			visitorList.Clear(); 

			XmlReader xmlReader = null; 
            try
            {
                xmlReader = new XmlValidatingReader(new XmlTextReader(Constants.VisitorsFileLocation));
            
				XmlDocument xmlDoc = new XmlDocument(); 
				xmlDoc.Load(xmlReader); 

				// Entries must sit under a visitorlist root; any other root loads nothing.
				XmlNode nodeList = xmlDoc.SelectSingleNode("/visitorlist"); 
				if(nodeList == null) { return;}

                int count = nodeList.ChildNodes.Count;
				XmlNodeList childNodes = nodeList.ChildNodes; 
				for(int i = 0; i < count; i++)
				{
					XmlNode staff = childNodes.Item(i); 
					VisitorRecord vis = new VisitorRecord(); 
					// Fields are matched by element name in any order. Unknown names are skipped,
					// and absent ones stay null.
					foreach(XmlNode node in staff.ChildNodes)
					{
						switch(node.Name)
						{
							case "UID":
								vis.UID = node.InnerText; 
								break; 
							case "Surname":
								vis.Surname = node.InnerText; 
								break; 
							case "Forename":
								vis.Forename = node.InnerText; 
								break; 
							case "YearGroup":
								vis.YearGroup = node.InnerText; 
								break; 
							case "ClassGroup":
								vis.ClassGroup = node.InnerText; 
								break; 
						}
					}
					AddVisitor(vis); 
				}
			}
			catch(Exception ex) 
			{ 
				// The error is only logged, so callers cannot tell a failed load from an empty
				// file.
				LogFile.AddLog(ex); 				
			}
			finally
			{
				if(xmlReader != null) { xmlReader.Close(); } 
			}
		}
        public virtual void ImportData()
        {
            throw new ApplicationException("No import defined.");
        }
		public void Save()
		{
            try
            {

                // The existing file is moved aside to .temp so it can be restored if the write
                // fails. An old .temp is removed first, since File.Move will not overwrite.
                if (File.Exists(Constants.VisitorsFileLocation))
                {
                    if (File.Exists(Constants.VisitorsFileLocation + ".temp"))
                    {
                        File.Delete(Constants.VisitorsFileLocation + ".temp");
                    }
                    File.Move(Constants.VisitorsFileLocation, Constants.VisitorsFileLocation + ".temp");
                }

                XmlNode xmlDec;
                XmlElement rootNode, studentNode, dataNode;
                XmlText xmlText;
                XmlDocument xmlDoc = new XmlDocument();
                xmlDec = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                xmlDoc.AppendChild(xmlDec);

                rootNode = xmlDoc.CreateElement("", "visitorlist", "");

                foreach (VisitorRecord vis in visitorList)
                {
                    // Entries with neither a UID nor a Surname are not written, so they do not
                    // survive a Save and Load cycle.
                    if ((vis.UID != null && vis.UID != "") || (vis.Surname != null && vis.Surname != ""))
                    {
                        studentNode = xmlDoc.CreateElement("", "visitor", "");

                        dataNode = xmlDoc.CreateElement("", "UID", "");
                        xmlText = xmlDoc.CreateTextNode(vis.UID);
                        dataNode.AppendChild(xmlText);
                        studentNode.AppendChild(dataNode);

                        dataNode = xmlDoc.CreateElement("", "Surname", "");
                        xmlText = xmlDoc.CreateTextNode(vis.Surname);
                        dataNode.AppendChild(xmlText);
                        studentNode.AppendChild(dataNode);

                        dataNode = xmlDoc.CreateElement("", "Forename", "");
                        xmlText = xmlDoc.CreateTextNode(vis.Forename);
                        dataNode.AppendChild(xmlText);
                        studentNode.AppendChild(dataNode);

                        dataNode = xmlDoc.CreateElement("", "YearGroup", "");
                        xmlText = xmlDoc.CreateTextNode(vis.YearGroup);
                        dataNode.AppendChild(xmlText);
                        studentNode.AppendChild(dataNode);

                        dataNode = xmlDoc.CreateElement("", "ClassGroup", "");
                        xmlText = xmlDoc.CreateTextNode(vis.ClassGroup);
                        dataNode.AppendChild(xmlText);
                        studentNode.AppendChild(dataNode);

                        rootNode.AppendChild(studentNode);
                    }
                }

                xmlDoc.AppendChild(rootNode);
                xmlDoc.Save(Constants.VisitorsFileLocation);

                // Only reached after the save succeeds, when the backup is no longer needed.
                if (File.Exists(Constants.VisitorsFileLocation + ".temp"))
                {
                    File.Delete(Constants.VisitorsFileLocation + ".temp");
                }
            }
            catch (Exception ex)
            {
                LogFile.AddLog(ex);
                // Rollback: delete any partly written file, then move the backup back to the
                // original name.
                if (File.Exists(Constants.VisitorsFileLocation)) { File.Delete(Constants.VisitorsFileLocation); }
                if (File.Exists(Constants.VisitorsFileLocation + ".temp")) { File.Move(Constants.VisitorsFileLocation + ".temp", Constants.VisitorsFileLocation); }
            }
		}
		#endregion 
	}
}
