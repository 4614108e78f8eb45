/*
 * Keeps an in-memory list of staff records and persists it between runs as XML at
 * Constants.StaffFileLocation. Load replaces the list with the file's contents. Save writes the
 * list back through a .temp backup that is restored if writing fails. The Add, Delete and Replace
 * methods edit the list in place. Subclasses override ImportData to fill the list from an outside
 * source, and the base version throws.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using MISSyncCore.Configuration; 

namespace MISSyncCore.Staff
{
	public class Import
	{
		/// <summary>
		/// Holds StaffRecord objects and is created empty by the constructor. The StaffList setter
		/// can swap in another list, and every method here then uses that one.
		/// </summary>
		private ArrayList staffList; 
		#region Members
        /// <summary>
        /// Plain holder of string fields with no Equals override, so list removal matches by
        /// reference.
        /// </summary>
        public class StaffRecord
        {   // holds the information that is held about each member of staff. 
            private string uID;
            private string surname;
            private string forename;
            private string dOB;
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
			public string DOB
			{
				get {return dOB;}
				set {dOB = value;}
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
		public ArrayList StaffList
		{
			get {return staffList;}
			set {staffList = value;}
		}
		#endregion
		#region Methods 
		/// <summary>
		/// Builds a StaffRecord from field values and passes it to the record overload. DOB is set
		/// to today's date formatted yyyy-MM-dd.
		/// </summary>
		public bool AddStaff(string UID, string AltUID, string Surname, string Forename, string DOB, string yg, string cg)
		{
			//
			// This method is passed each of the field values from the local database and it loads a structure with those values
			// Then sends the structure onto the AddStaff method. 
			//
			StaffRecord vis = new StaffRecord(); 
			vis.UID = UID; 
			vis.Surname = Surname; 
			vis.Forename = Forename; 
			vis.DOB = DateTime.Today.ToString("yyyy-MM-dd"); 
			vis.YearGroup = yg; 
			vis.ClassGroup = cg; 
			return (AddStaff(vis)); 
		}		
		/// <summary>
		/// Appends without any duplicate or null check. ArrayList.Add grows the count by one, so
		/// this returns true unless Add throws.
		/// </summary>
		public bool AddStaff(StaffRecord newStaff)
		{
			//
			// This is the real AddStaff method, it adds a record to the end of the list
			// 
			int originalCount = staffList.Count; 
			staffList.Add(newStaff); 
			if(staffList.Count == (originalCount+1)) { return(true); }
			else { return(false); } 
		}
		/// <summary>
		/// ArrayList.Remove drops the first element equal to the argument, here the same object. If
		/// none matches, the count is unchanged, e.g. 5 stays 5 against the expected 4, and false
		/// is returned.
		/// </summary>
		public bool DeleteStaff(StaffRecord oldStaffRecord)
		{
			int originalCount = staffList.Count; 
			staffList.Remove(oldStaffRecord); 
			if(staffList.Count != (originalCount-1))
			{
				return(false);
			}
			else 
			{		
				return(true);
			}
		}							
		/// <summary>
		/// Removes the old record, then appends the new one at the end rather than at the old
		/// position. If the old record is absent, nothing is added.
		/// </summary>
		public bool ReplaceStaff(StaffRecord newStaffRecord, StaffRecord oldStaffRecord)
		{
			//
			// This replaces a member of staff in the list. 
			//
			if(DeleteStaff(oldStaffRecord))
			{
				return(AddStaff(newStaffRecord)); 
			}
			else
			{
				return(false);
			}
		}  		
		#endregion 
		#region Import / Export 
		public void Load()
		{  // loads the staff list from the backup file created at the end of the last run.
            // A missing file leaves the current list untouched. The list is cleared only once the
            // file exists, so a read error after this leaves it empty or partly filled.
            if (File.Exists(Constants.StaffFileLocation) == false)
            {
                return;
            }
            
			staffList.Clear(); 

			XmlReader xmlReader = null; 
			try
			{
                xmlReader = new XmlValidatingReader(new XmlTextReader(Constants.StaffFileLocation));

				XmlDocument xmlDoc = new XmlDocument(); 
				xmlDoc.Load(xmlReader); 

				// Records must be children of a stafflist root; any other root loads nothing.
				XmlNode nodeList = xmlDoc.SelectSingleNode("/stafflist"); 
				if(nodeList == null) { return;}							 
                
                int count = nodeList.ChildNodes.Count;
				XmlNodeList childNodes = nodeList.ChildNodes; 
				for(int i = 0; i < count; i++)
				{
					XmlNode staff = childNodes.Item(i); 
					StaffRecord vis = new StaffRecord(); 
					// Fields are matched by element name in any order. Unknown names are ignored,
					// and missing ones leave the field null.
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
							case "DOB":
								vis.DOB = node.InnerText; 
								break; 
							case "YearGroup":
								vis.YearGroup = node.InnerText; 
								break; 
							case "ClassGroup":
								vis.ClassGroup = node.InnerText; 
								break; 
						}
					}
					AddStaff(vis); 
				}
			}
			catch(Exception ex) 
			{
				// Errors are logged and swallowed, so callers get no signal that loading failed.
				LogFile.AddLog(ex);  				 
			}
			finally
			{
				if(xmlReader != null) { xmlReader.Close(); } 
			}
		}
        public void Save()
        {  // save the list into the file backup.

            //
            // This saves the member staff out to file
            //
            try
            {

                // The current file is moved aside to .temp so it can be restored if the write
                // fails. An older .temp is deleted first because File.Move will not overwrite an
                // existing target.
                if (File.Exists(Constants.StaffFileLocation))
                {
                    if (File.Exists(Constants.StaffFileLocation + ".temp"))
                    {
                        File.Delete(Constants.StaffFileLocation + ".temp");
                    }
                    File.Move(Constants.StaffFileLocation, Constants.StaffFileLocation + ".temp");
                }


                XmlNode xmlDec;
                XmlElement rootNode, studentNode, dataNode;
                XmlText xmlText;
                XmlDocument xmlDoc = new XmlDocument();
                xmlDec = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                xmlDoc.AppendChild(xmlDec);

                rootNode = xmlDoc.CreateElement("", "stafflist", "");

                foreach (StaffRecord vis in staffList)
                {
                    // Same filter as the export: entries with neither a UID nor a Surname are not
                    // saved, so they are gone after the next Load.
                    if ((vis.UID != null && vis.UID != "") || (vis.Surname != null && vis.Surname != ""))
                    {
                        studentNode = xmlDoc.CreateElement("", "staff", "");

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

                        dataNode = xmlDoc.CreateElement("", "DOB", "");
                        xmlText = xmlDoc.CreateTextNode(vis.DOB);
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
                xmlDoc.Save(Constants.StaffFileLocation);

                // Reached only after a successful save, when the backup is no longer needed.
                if (File.Exists(Constants.StaffFileLocation + ".temp"))
                {
                    File.Delete(Constants.StaffFileLocation + ".temp");
                }
            }
            catch (Exception ex)
            {
                LogFile.AddLog(ex);
                // Rollback: any partly written file is removed, and the .temp backup, if present,
                // is moved back to the original name.
                if (File.Exists(Constants.StaffFileLocation)) { File.Delete(Constants.StaffFileLocation); }
                if (File.Exists(Constants.StaffFileLocation + ".temp")) { File.Move(Constants.StaffFileLocation + ".temp", Constants.StaffFileLocation); }
            }
        }
        public virtual void ImportData()
        {
            throw new ApplicationException("No import defined.");
        }
		#endregion
		#region Constructor 
		public Import()
		{
			staffList = new ArrayList(); 
		}
		#endregion
	}
}
