/*
 * Reads and writes three groups of settings in the XML file at Constants.ConfigFile: the pupil
 * meal-type map under /config/simsattendancemap, five integer levels under
 * /config/heuristiclevels, and the staff meal map under /config/staffattendancemap. It also
 * fetches the meal types offered by the attendance web service. Each save method loads the whole
 * file, makes sure its section exists under /config, removes the old value elements, appends new
 * ones and writes the file back. Each of the three getters loads the file afresh and falls back to
 * fixed defaults for absent elements, using the same element names its save writes, so no document
 * is cached between calls.
 */
using System;
using System.Xml;

namespace MISSyncCore.Configuration
{
	public class Attendance
	{
		/// <summary>
		/// Unpacks the twelve fields of the mapping into the positional overload, so both entry
		/// points write the same elements.
		/// </summary>
		public static void SaveMealTypeMappings(AttendanceMapping map)
		{
			Attendance.SaveMealTypeMappings(map.schoolMealID, map.schoolMealName, map.packedLunchID, map.packedLunchName, map.homeID, map.homeName, map.absentID, map.absentName, map.otherSchoolID, map.otherSchoolName, map.cashCafeteriaID, map.cashCafeteriaName);
		}

		/// <summary>
		/// Rewrites the twelve id and name elements of the pupil meal map. The file must already
		/// have a /config root, because the section is created under it when missing. Each old
		/// element is removed before its replacement is appended, so the new values replace the
		/// first match of each name rather than sit beside it, and they end up after any other
		/// children of the section.
		/// </summary>
		public static void SaveMealTypeMappings(int schoolMealID, string schoolMealName, int 	packedLunchID, string packedLunchName, int homeID, string homeName, int absentID, string absentName, int otherSchoolID, string otherSchoolName, int cashCafeteriaID, string cashCafeteriaName)
		{
			XmlDocument doc = new XmlDocument();

			doc.Load(Constants.ConfigFile);

			string xpathstring = "/config/simsattendancemap";
			XmlNode node = doc.SelectSingleNode(xpathstring);

			if (node == null)
			{
				XmlNode node1 = doc.SelectSingleNode("/config");
				XmlElement element = doc.CreateElement("simsattendancemap");
				node1.AppendChild(element);

				// Re-selects the section by path so that node refers to the element just added to
				// the document.
				node = doc.SelectSingleNode(xpathstring);
			}

			XmlNode tempnode;

			// Each lookup removes only the first element its path matches; an absent element is
			// simply skipped.
			tempnode = doc.SelectSingleNode("/config/simsattendancemap/schoolmealid");
			if (tempnode != null)
				node.RemoveChild(tempnode);

			tempnode = doc.SelectSingleNode("/config/simsattendancemap/schoolmealname");
			if (tempnode != null)
				node.RemoveChild(tempnode);

			tempnode = doc.SelectSingleNode("/config/simsattendancemap/packedlunchid");
			if (tempnode != null)
				node.RemoveChild(tempnode);

			tempnode = doc.SelectSingleNode("/config/simsattendancemap/packedlunchname");
			if (tempnode != null)
				node.RemoveChild(tempnode);

			tempnode = doc.SelectSingleNode("/config/simsattendancemap/homeid");
			if (tempnode != null)
				node.RemoveChild(tempnode);

			tempnode = doc.SelectSingleNode("/config/simsattendancemap/homename");
			if (tempnode != null)
				node.RemoveChild(tempnode);

			tempnode = doc.SelectSingleNode("/config/simsattendancemap/absentid");
			if (tempnode != null)
				node.RemoveChild(tempnode);

			tempnode = doc.SelectSingleNode("/config/simsattendancemap/absentname");
			if (tempnode != null)
				node.RemoveChild(tempnode);

			tempnode = doc.SelectSingleNode("/config/simsattendancemap/otherschoolid");
			if (tempnode != null)
				node.RemoveChild(tempnode);

			tempnode = doc.SelectSingleNode("/config/simsattendancemap/otherschoolname");
			if (tempnode != null)
				node.RemoveChild(tempnode);

			tempnode = doc.SelectSingleNode("/config/simsattendancemap/cashcafeteriaid");
			if (tempnode != null)
				node.RemoveChild(tempnode);

			tempnode = doc.SelectSingleNode("/config/simsattendancemap/cashcafeterianame");
			if (tempnode != null)
				node.RemoveChild(tempnode);

			XmlElement ele;

			// Ids are stored as decimal text so GetAttendanceMapping can parse them back with
			// Convert.ToInt32; names are stored as given.
			ele = doc.CreateElement("schoolmealid");
			ele.InnerText = schoolMealID.ToString();
			node.AppendChild(ele);

			ele = doc.CreateElement("schoolmealname");
			ele.InnerText = schoolMealName;
			node.AppendChild(ele);

			ele = doc.CreateElement("packedlunchid");
			ele.InnerText = packedLunchID.ToString();
			node.AppendChild(ele);

			ele = doc.CreateElement("packedlunchname");
			ele.InnerText = packedLunchName;
			node.AppendChild(ele);

			ele = doc.CreateElement("homeid");
			ele.InnerText = homeID.ToString();
			node.AppendChild(ele);

			ele = doc.CreateElement("homename");
			ele.InnerText = homeName;
			node.AppendChild(ele);

			ele = doc.CreateElement("absentid");
			ele.InnerText = absentID.ToString();
			node.AppendChild(ele);

			ele = doc.CreateElement("absentname");
			ele.InnerText = absentName;
			node.AppendChild(ele);

			ele = doc.CreateElement("otherschoolid");
			ele.InnerText = otherSchoolID.ToString();
			node.AppendChild(ele);

			ele = doc.CreateElement("otherschoolname");
			ele.InnerText = otherSchoolName;
			node.AppendChild(ele);

			ele = doc.CreateElement("cashcafeteriaid");
			ele.InnerText = cashCafeteriaID.ToString();
			node.AppendChild(ele);

			ele = doc.CreateElement("cashcafeterianame");
			ele.InnerText = cashCafeteriaName;
			node.AppendChild(ele);

			// Nothing reaches disk until this call, so an exception earlier in the method leaves
			// the file unchanged.
			doc.Save(Constants.ConfigFile);
		}

		/// <summary>
		/// Builds the pupil meal map from the config file. Every field starts as an empty name or
		/// an id of zero, and only elements present in the file overwrite those defaults, so a file
		/// with no simsattendancemap section yields all zeros and empty names.
		/// </summary>
		public static AttendanceMapping GetAttendanceMapping()
		{
			XmlDocument doc = new XmlDocument();

			doc.Load(Constants.ConfigFile);

			AttendanceMapping aMap = new AttendanceMapping();
			aMap.homeName = "";
			aMap.otherSchoolName = "";
			aMap.packedLunchName = "";
			aMap.schoolMealName = "";
			aMap.cashCafeteriaName = "";
			aMap.absentName = "";
			aMap.homeID = 0;
			aMap.otherSchoolID = 0;
			aMap.packedLunchID = 0;
			aMap.schoolMealID = 0;
			aMap.cashCafeteriaID = 0;
			aMap.absentID = 0;

			XmlNode node;

			// Convert.ToInt32 throws FormatException if an id element holds empty or non-numeric
			// text, and that exception leaves this method; a missing element keeps the zero
			// default instead.
			node = doc.SelectSingleNode("/config/simsattendancemap/schoolmealid");
			if (node != null)
				aMap.schoolMealID = System.Convert.ToInt32(node.InnerText);

			node = doc.SelectSingleNode("/config/simsattendancemap/schoolmealname");
			if (node != null)
				aMap.schoolMealName = node.InnerText;

			node = doc.SelectSingleNode("/config/simsattendancemap/packedlunchid");
			if (node != null)
				aMap.packedLunchID = System.Convert.ToInt32(node.InnerText);

			node = doc.SelectSingleNode("/config/simsattendancemap/packedlunchname");
			if (node != null)
				aMap.packedLunchName = node.InnerText;

			node = doc.SelectSingleNode("/config/simsattendancemap/homeid");
			if (node != null)
				aMap.homeID = System.Convert.ToInt32(node.InnerText);

			node = doc.SelectSingleNode("/config/simsattendancemap/homename");
			if (node != null)
				aMap.homeName = node.InnerText;

			node = doc.SelectSingleNode("/config/simsattendancemap/absentid");
			if (node != null)
				aMap.absentID = System.Convert.ToInt32(node.InnerText);

			node = doc.SelectSingleNode("/config/simsattendancemap/absentname");
			if (node != null)
				aMap.absentName = node.InnerText;

			node = doc.SelectSingleNode("/config/simsattendancemap/otherschoolid");
			if (node != null)
				aMap.otherSchoolID = System.Convert.ToInt32(node.InnerText);

			node = doc.SelectSingleNode("/config/simsattendancemap/otherschoolname");
			if (node != null)
				aMap.otherSchoolName = node.InnerText;

			node = doc.SelectSingleNode("/config/simsattendancemap/cashcafeteriaid");
			if (node != null)
				aMap.cashCafeteriaID = System.Convert.ToInt32(node.InnerText);

			node = doc.SelectSingleNode("/config/simsattendancemap/cashcafeterianame");
			if (node != null)
				aMap.cashCafeteriaName = node.InnerText;

			return aMap;
		}


		/// <summary>
		/// Asks the attendance web service for meal types and turns its flat string array into list
		/// entries. The reply is read as consecutive pairs, the first of each pair giving the
		/// entry's first argument and the second its value, and pairs with a null or empty part are
		/// dropped. An exception from fetching credentials or calling the service is not rethrown
		/// but replaced by a one-element array holding its message.
		/// </summary>
		public static System.Collections.ArrayList GetMealTypesFromAltaNix()
		{
			System.Collections.ArrayList retCleanList = new System.Collections.ArrayList();
			string[] retDirtyList;
			try 
			{
				Configuration.webServiceCedentials wc = Configuration.Security.GetWebServiceCredentials();
				retDirtyList = Configuration.WebService.ConnectToAttendanceWebService().GetMealTypes(wc.username, wc.password, wc.orgid);
			} 
			catch (Exception e)
			{
				// A single-element array sends control to the else branch below, so the message
				// itself becomes a list entry.
				retDirtyList = new string[]{e.Message};
			}
			
			// The first entry always has empty text and value "0", whether or not the call
			// succeeded, matching the zero id the getters fall back to.
			retCleanList.Add(new ListItem("", "0"));

			if (retDirtyList.Length>1)
			{
				// Index i is the second element of each pair: for a reply of length 5, i takes 1
				// and 3, pairing elements 0 with 1 and 2 with 3, and the unpaired element 4 is
				// ignored.
				for(int i = 1; i < retDirtyList.Length; i = i + 2)
				{
					if ((retDirtyList[i-1] != null && retDirtyList[i-1] != "") &&
						(retDirtyList[i] != null && retDirtyList[i] != ""))
						retCleanList.Add(new ListItem(retDirtyList[i-1],retDirtyList[i]));
				}
			}
			else
			{
				// we have a failure so add it to the list as a message from the web.
				foreach (string s in retDirtyList)
				{
					// These are added as plain strings, not ListItem objects, so callers get mixed
					// element types in this case; an empty reply adds nothing here, leaving only
					// the blank first entry.
					retCleanList.Add(s);
				}
				
			}
			return retCleanList;
		}

		/// <summary>
		/// Rewrites the five levels with the same remove-then-append sequence as the meal map; the
		/// parameter order matches the index order GetHeuristicLevels returns, from pppattern at
		/// index 0 to simsmealpattern at index 4.
		/// </summary>
		public static void SaveHeuristicLevels( int ppPattern, int ppManual, int simsAm, int simsPm, int simsMealPattern)
		{
			XmlDocument doc = new XmlDocument();

			doc.Load(Constants.ConfigFile);

			string xpathstring = "/config/heuristiclevels";
			XmlNode node = doc.SelectSingleNode(xpathstring);

			if (node == null)
			{
				XmlNode node1 = doc.SelectSingleNode("/config");
				XmlElement element = doc.CreateElement("heuristiclevels");
				node1.AppendChild(element);

				node = doc.SelectSingleNode(xpathstring);
			}

			XmlNode tempnode;

			tempnode = doc.SelectSingleNode("/config/heuristiclevels/pppattern");
			if (tempnode != null)
				node.RemoveChild(tempnode);

			tempnode = doc.SelectSingleNode("/config/heuristiclevels/ppmanual");
			if (tempnode != null)
				node.RemoveChild(tempnode);

			tempnode = doc.SelectSingleNode("/config/heuristiclevels/simsam");
			if (tempnode != null)
				node.RemoveChild(tempnode);

			tempnode = doc.SelectSingleNode("/config/heuristiclevels/simspm");
			if (tempnode != null)
				node.RemoveChild(tempnode);

			tempnode = doc.SelectSingleNode("/config/heuristiclevels/simsmealpattern");
			if (tempnode != null)
				node.RemoveChild(tempnode);

			XmlElement ele;

			ele = doc.CreateElement("pppattern");
			ele.InnerText = ppPattern.ToString();
			node.AppendChild(ele);

			ele = doc.CreateElement("ppmanual");
			ele.InnerText = ppManual.ToString();
			node.AppendChild(ele);

			ele = doc.CreateElement("simsam");
			ele.InnerText = simsAm.ToString();
			node.AppendChild(ele);

			ele = doc.CreateElement("simspm");
			ele.InnerText = simsPm.ToString();
			node.AppendChild(ele);

			ele = doc.CreateElement("simsmealpattern");
			ele.InnerText = simsMealPattern.ToString();
			node.AppendChild(ele);

			doc.Save(Constants.ConfigFile);

		}

		/// <summary>
		/// Returns the five levels in SaveHeuristicLevels parameter order. Each slot keeps its
		/// default unless its element exists, and a non-numeric element makes Convert.ToInt32 throw
		/// out of this method.
		/// </summary>
		public static int[] GetHeuristicLevels()
		{
			XmlDocument doc = new XmlDocument();

			doc.Load(Constants.ConfigFile);

			// Defaults used when an element is missing; with no heuristiclevels section at all the
			// result is {4, 10, 4, 5, 5}.
			int[] heu = new int[5];
			heu[0] = 4;
			heu[1] = 10;
			heu[2] = 4;
			heu[3] = 5;
            heu[4] = 5;

			XmlNode node;

			node = doc.SelectSingleNode("/config/heuristiclevels/pppattern");
			if (node != null)
				heu[0] = System.Convert.ToInt32(node.InnerText);

			node = doc.SelectSingleNode("/config/heuristiclevels/ppmanual");
			if (node != null)
				heu[1] = System.Convert.ToInt32(node.InnerText);

			node = doc.SelectSingleNode("/config/heuristiclevels/simsam");
			if (node != null)
				heu[2] = System.Convert.ToInt32(node.InnerText);

			node = doc.SelectSingleNode("/config/heuristiclevels/simspm");
			if (node != null)
				heu[3] = System.Convert.ToInt32(node.InnerText);

			node = doc.SelectSingleNode("/config/heuristiclevels/simsmealpattern");
			if (node != null)
				heu[4] = System.Convert.ToInt32(node.InnerText);

			return heu;
		}

		/// <summary>
		/// Reads the staff meal and free staff meal ids and names, defaulting to zero and empty
		/// text for any element the file lacks.
		/// </summary>
		public static StaffAttendanceMapping GetStaffMealTypeMapping()
		{
			XmlDocument doc = new XmlDocument();

			doc.Load(Constants.ConfigFile);
			
			StaffAttendanceMapping returnValue = new StaffAttendanceMapping();
			returnValue.staffFreeMealName = "";
			returnValue.staffMealName = "";
			
			returnValue.staffFreeMealID = 0;
			returnValue.staffMealID = 0;
			
			XmlNode node;
			
			node = doc.SelectSingleNode("/config/staffattendancemap/staffmealid");
			if (node != null)
				returnValue.staffMealID = System.Convert.ToInt32(node.InnerText);
			
			node = doc.SelectSingleNode("/config/staffattendancemap/staffmealname");
			if (node != null)
				returnValue.staffMealName = node.InnerText;
			
			node = doc.SelectSingleNode("/config/staffattendancemap/stafffreemealid");
			if (node != null)
				returnValue.staffFreeMealID = System.Convert.ToInt32(node.InnerText);
			
			node = doc.SelectSingleNode("/config/staffattendancemap/stafffreemealname");
			if (node != null)
				returnValue.staffFreeMealName = node.InnerText;
			
			return returnValue;
		}

		/// <summary>
		/// Writes the four staff meal elements under /config/staffattendancemap, creating the
		/// section if needed, with the same load, remove, append and save sequence as the pupil
		/// map.
		/// </summary>
		public static void SaveStaffMealTypeMappings(int staffMealID, string staffMealName, int staffFreeMealID, string staffFreeMealName)
		{
			XmlDocument doc = new XmlDocument();
			
			doc.Load(Constants.ConfigFile);
			
			string xpathstring = "/config/staffattendancemap";
			XmlNode node = doc.SelectSingleNode(xpathstring);
			
			if (node == null)
			{
				XmlNode node1 = doc.SelectSingleNode("/config");
				XmlElement element = doc.CreateElement("staffattendancemap");
				node1.AppendChild(element);
				
				node = doc.SelectSingleNode(xpathstring);
			}
			
			XmlNode tempnode;
			
			tempnode = doc.SelectSingleNode("/config/staffattendancemap/staffmealid");
			if (tempnode != null)
				node.RemoveChild(tempnode);
			
			tempnode = doc.SelectSingleNode("/config/staffattendancemap/staffmealname");
			if (tempnode != null)
				node.RemoveChild(tempnode);
			
			tempnode = doc.SelectSingleNode("/config/staffattendancemap/stafffreemealid");
			if (tempnode != null)
				node.RemoveChild(tempnode);
			
			tempnode = doc.SelectSingleNode("/config/staffattendancemap/stafffreemealname");
			if (tempnode != null)
				node.RemoveChild(tempnode);

			XmlElement ele;
			
			ele = doc.CreateElement("staffmealid");
			ele.InnerText = staffMealID.ToString();
			node.AppendChild(ele);
			
			ele = doc.CreateElement("staffmealname");
			ele.InnerText = staffMealName;
			node.AppendChild(ele);
			
			ele = doc.CreateElement("stafffreemealid");
			ele.InnerText = staffFreeMealID.ToString();
			node.AppendChild(ele);
			
			ele = doc.CreateElement("stafffreemealname");
			ele.InnerText = staffFreeMealName;
			node.AppendChild(ele);
			
			doc.Save(Constants.ConfigFile);
		}
	}
}
