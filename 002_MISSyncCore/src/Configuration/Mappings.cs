/*
 * Keeps import mappings, an export exclusion list and a parent contact exclusion list in the XML
 * file at Constants.ConfigFile, under /config/importtypes, /config/excludelist and
 * /config/contactexcludelist. Methods that read go through OpenSettingsReader into an XmlDocument.
 * Methods that write load the whole file into an XmlDocument with no resolver, edit the tree in
 * memory and save the whole file back, so nothing reaches disk until the final Save. LoadMapping
 * turns an importtype element into a Mapping by sending each field element's mapto text to a fixed
 * slot, and SaveMapping with SaveMappedField writes the same shape back using the same mapto
 * strings; that shared vocabulary is what lets GetMappingByName, ExportMapping and ImportMapping
 * round-trip a mapping. GetMappingByName also applies the shared exclusion list through
 * GetExclusions, whose switch keys are the slot names that FillMappingNamesWithDefaultNames
 * assigns.
 */
using System;
using System.Collections;
using System.Xml;
using System.Windows.Forms;

namespace MISSyncCore.Configuration
{
    /// <summary>
    /// Has no fields and only static methods, so no state is kept between calls and every call
    /// reads or rewrites the config file from disk.
    /// </summary>
    public class Mappings
    {
        /// <summary>
        /// Function to retrieve a list of the mappings stored in the XML file
        /// </summary>
        public static ArrayList GetMappings()
        {
            // Wrap this whole chunk in try..finally.. with an XmlValidating Reader so we're not fumbling with the raw XML as text
            // (which is prone to error!)
            ArrayList mappings = new ArrayList();

            // Declared outside the try so the finally block can reach it; it stays null if
            // OpenSettingsReader throws, which is why the close is guarded.
            XmlReader xmlR = null;
            try
            {
                xmlR = OpenSettingsReader(Constants.ConfigFile);
                XmlDocument xd = new XmlDocument();
                // Load pulls the whole file through the reader into memory, so the reader is no
                // longer needed once this returns.
                xd.Load(xmlR);
                // GetElementsByTagName searches the whole document at any depth and returns
                // matches in document order, so importtype elements are collected wherever they
                // sit, not only directly under /config/importtypes.
                XmlNodeList mapNodes = xd.GetElementsByTagName("importtype");
                for (int i = 0; i < mapNodes.Count; i++)
                {
                    XmlNode currentMapping = mapNodes.Item(i);
                    // Every importtype must carry a name attribute, otherwise the indexer returns
                    // null and reading Value throws NullReferenceException. Names are added in
                    // file order, a name that appears twice is listed twice, and a file with no
                    // importtype gives an empty list.
                    mappings.Add(currentMapping.Attributes["name"].Value);
                }
            }
            finally
            {
                if (xmlR != null)
                    xmlR.Close();
            }
            // Reached only when reading succeeded; an exception from OpenSettingsReader or Load is
            // not caught here and reaches the caller after the finally block has closed the
            // reader.
            return mappings;
        }

        /// <summary>
        /// Function to retrieve an individual mapping by its name
        /// </summary>
        /// <param name="name">Name of the mapping to retrieve</param>
        public static Mapping GetMappingByName(string name)
        {
            Mapping mapping;
            mapping = new Mapping();
            // Set before the search so that a name matching no importtype still yields a Mapping
            // that carries the requested name.
            mapping.mappingName = name;


            // Wrap this whole chunk in try..finally.. with an XmlValidating Reader so we're not fumbling with the raw XML as text
            // (which is prone to error!)
            XmlReader xmlR = null;
            try
            {
                xmlR = OpenSettingsReader(Constants.ConfigFile);
                XmlDocument xd = new XmlDocument();
                xd.Load(xmlR);
                XmlNodeList mapNodes = xd.GetElementsByTagName("importtype");
                for (int i = 0; i < mapNodes.Count; i++)
                {
                    // There is no break: when several importtype elements share the name, each is
                    // loaded in turn and the last one in file order is the one returned.
                    if (mapNodes.Item(i).Attributes["name"].Value == name)
                    {
                        mapping = LoadMapping(mapNodes.Item(i));
                        // LoadMapping starts from a fresh Mapping and never reads the name
                        // attribute, so the name is put back after it.
                        mapping.mappingName = name;
                    }
                }
                // Exclusion flags live in /config/excludelist, separate from any importtype, so
                // they are applied to whichever mapping was found, or to the name-only one when
                // none matched. GetExclusions opens the config file with its own reader.
                mapping = GetExclusions(mapping);
            }
            finally
            {
                if (xmlR != null) 
                    xmlR.Close();
            }
            return mapping;
        }

        /// <summary>
        /// Reads the direct children of one importtype element in any order; a child name that is
        /// not recognised is ignored, and a child that occurs twice overwrites the earlier value.
        /// Starting from FillMappingNamesWithDefaultDisplayNames gives every slot that no field
        /// element fills a default label.
        /// </summary>
        public static Mapping LoadMapping(XmlNode mapNode)
        {            
            Mapping mapping = FillMappingNamesWithDefaultDisplayNames(new Mapping());
            XmlNodeList mapNodeChildren = mapNode.ChildNodes;
            // ChildNodes also includes text, whitespace and comment nodes; their Name is never one
            // of the element names tested below, so they fall through every check.
            for (int i = 0; i < mapNodeChildren.Count; i++)
            {
                if (mapNodeChildren.Item(i).Name == "fileext")
                {
                    mapping.mappingExt = mapNodeChildren.Item(i).InnerText;
                }
                if (mapNodeChildren.Item(i).Name == "openas")
                {
                    // The text is compared case-sensitively, so only exactly xml, csv or xls
                    // select those types; anything else, including empty text, becomes
                    // importType.other, which SaveMapping writes back as other.
                    switch (mapNodeChildren.Item(i).InnerText)
                    {
                        case "xml":
                            mapping.openAs = importType.xml;
                            break;
                        case "csv":
                            mapping.openAs = importType.csv;
                            break;
                        case "xls":
                            mapping.openAs = importType.xls;
                            break;
                        default:
                            mapping.openAs = importType.other;
                            break;
                    }
                }
                if (mapNodeChildren.Item(i).Name == "postprocess")
                {
                    mapping.postProcess = mapNodeChildren.Item(i).InnerText;
                }

                if (mapNodeChildren.Item(i).Name == "preprocess")
                {
                    mapping.preProcess = mapNodeChildren.Item(i).InnerText;
                }                

                // The separator arrives as text but is stored as a single char, so the length
                // decides how it is reduced.
                if (mapNodeChildren.Item(i).Name == "columnseparator")
                {
                    // Example: text "||" gives '|', empty text gives ',', and ";" gives ';'
                    // through the final branch.
                    if (mapNodeChildren.Item(i).InnerText.Length > 1)
                    {
                        mapping.mappingColumnSeparator = Convert.ToChar(mapNodeChildren.Item(i).InnerText.Substring(0, 1)); // if character is longer then use the first character
                    }
                    else if (mapNodeChildren.Item(i).InnerText.Length < 1)
                    {
                        mapping.mappingColumnSeparator = Convert.ToChar(",");      // if character is nothing, then use a comma
                    }
                    else mapping.mappingColumnSeparator = Convert.ToChar(mapNodeChildren.Item(i).InnerText);
                }
                if (mapNodeChildren.Item(i).Name == "headerline")
                {
                    // Convert.ToInt32 throws FormatException on empty or non-numeric text, which
                    // is not caught in LoadMapping and reaches the caller. Example: headerline 2
                    // gives headerLineOn 2, which SaveMapping writes back because it is above
                    // zero.
                    mapping.headerLineOn = Convert.ToInt32(mapNodeChildren.Item(i).InnerText);
                }
                if (mapNodeChildren.Item(i).Name == "xmldoctag")
                {
                    mapping.xmlDocTag = mapNodeChildren.Item(i).InnerText;
                }
                if (mapNodeChildren.Item(i).Name == "xmlrectag")
                {
                    mapping.xmlRecTag = mapNodeChildren.Item(i).InnerText;
                }
                // Each field element describes one source column and, through its mapto child, the
                // slot of the Mapping it feeds.
                if (mapNodeChildren.Item(i).Name == "field")
                {
                    // Holds the mapto text. It stays empty when the field has no mapto child, in
                    // which case the switch below matches nothing and the whole field is dropped.
                    string pName = "";
                    MappedField currentMappedField;
                    // Every member is first given an empty string, zero or false, so any option
                    // the XML leaves out reads back with those values.
                    currentMappedField = new MappedField();
                    currentMappedField.fieldSize = 0;
                    currentMappedField.maxFieldSize = 0;
                    currentMappedField.name = "";
                    currentMappedField.displayName = "";
                    currentMappedField.padWith = "";
                    currentMappedField.trueFlag = "";
                    currentMappedField.falseFlag = "";
                    currentMappedField.dateFormat = "";
                    currentMappedField.required = false;
                    currentMappedField.replaceAMP = false;
                    currentMappedField.maleFlag = "";
                    currentMappedField.femaleFlag = "";
                    // The name attribute is required here; a field element without one throws
                    // NullReferenceException.
                    currentMappedField.name = mapNodeChildren.Item(i).Attributes["name"].Value;
                    if (mapNodeChildren.Item(i).Attributes["required"] != null)
                    {
                        // SaveMappedField writes bool.ToString(), which gives "True", so the text
                        // is compared without regard to case.
                        currentMappedField.required = mapNodeChildren.Item(i).Attributes["required"].Value.ToLower() == "true";
                    }
                    else currentMappedField.required = false;
                    // Only direct children of the field element are read, and a repeated child
                    // overwrites the earlier one.
                    XmlNodeList fieldChildren = mapNodeChildren.Item(i).ChildNodes;
                    for (int j = 0; j < fieldChildren.Count; j++)
                    {
                        if (fieldChildren.Item(j).Name == "mapto") pName = fieldChildren.Item(j).InnerText;
                        if (fieldChildren.Item(j).Name == "displayname") currentMappedField.displayName = fieldChildren.Item(j).InnerText;
                        if (fieldChildren.Item(j).Name == "padwith")
                        {
                            // A padwith child must carry a numeric fieldsize attribute, or
                            // Convert.ToInt32 or the null attribute throws. The size and the
                            // padding text are always set together, matching the single element
                            // SaveMappedField writes for both.
                            currentMappedField.fieldSize = Convert.ToInt32(fieldChildren.Item(j).Attributes["fieldsize"].Value);
                            currentMappedField.padWith = fieldChildren.Item(j).InnerText;
                        }
                        // Non-numeric text throws FormatException; when the element is absent the
                        // 0 set above stays.
                        if (fieldChildren.Item(j).Name == "maxfieldsize") currentMappedField.maxFieldSize = Convert.ToInt32(fieldChildren.Item(j).InnerText);
                        if (fieldChildren.Item(j).Name == "true") currentMappedField.trueFlag = fieldChildren.Item(j).InnerText;
                        if (fieldChildren.Item(j).Name == "false") currentMappedField.falseFlag = fieldChildren.Item(j).InnerText;
                        if (fieldChildren.Item(j).Name == "dateformat") currentMappedField.dateFormat = fieldChildren.Item(j).InnerText;
                        // Only yes, in any letter case, gives true; any other text, including no,
                        // gives false. SaveMappedField always writes yes or no.
                        if (fieldChildren.Item(j).Name == "replaceamp") currentMappedField.replaceAMP = fieldChildren.Item(j).InnerText.ToLower() == "yes";
                        if (fieldChildren.Item(j).Name == "male") currentMappedField.maleFlag = fieldChildren.Item(j).InnerText;
                        if (fieldChildren.Item(j).Name == "female") currentMappedField.femaleFlag = fieldChildren.Item(j).InnerText;
                    }
                    if (currentMappedField.displayName == "") currentMappedField.displayName = pName; // default to the mapped field name if display name isn't specified
                    // pName must equal one of these case-sensitive keys, which are the same
                    // strings SaveMapping passes as ppFieldName. An unknown key drops the field
                    // without notice, and a second field with the same key replaces the first. The
                    // whole slot is replaced, so a mapped slot loses the default label from
                    // FillMappingNamesWithDefaultDisplayNames and shows either its displayname
                    // text or pName.
                    switch (pName)
                    {
                        case "AdmissionNumber":
                            mapping.ppAdmissionNumber = currentMappedField;
                            break;
                        case "Apartment":
                            mapping.ppApartment = currentMappedField;
                            break;
                        case "ChosenName":
                            mapping.ppChosenName = currentMappedField;
                            break;
                        case "County":
                            mapping.ppCounty = currentMappedField;
                            break;
                        case "DateOfBirth":
                            mapping.ppDateOfBirth = currentMappedField;
                            break;
                        case "Diet":
                            mapping.ppDiet = currentMappedField;
                            break;
                        case "District":
                            mapping.ppDistrict = currentMappedField;
                            break;
                        case "Ethnicity":
                            mapping.ppEthnicity = currentMappedField;
                            break;
                        case "free_meal":
                            mapping.ppfree_meal = currentMappedField;
                            break;
                        case "free_meal_start":
                            mapping.ppfree_meal_start = currentMappedField;
                            break;
                        case "free_meal_end":
                            mapping.ppfree_meal_end = currentMappedField;
                            break;
                        case "Gender":
                            mapping.ppGender = currentMappedField;
                            break;
                        case "group_code":
                            mapping.ppgroup_code = currentMappedField;
                            break;
                        case "group_code1":
                            mapping.ppgroup_code1 = currentMappedField;
                            break;
                        case "HouseName":
                            mapping.ppHouseName = currentMappedField;
                            break;
                        case "HouseNumber":
                            mapping.ppHouseNumber = currentMappedField;
                            break;
                        case "Meal":
                            mapping.ppMeal = currentMappedField;
                            break;
                        case "Postcode":
                            mapping.ppPostcode = currentMappedField;
                            break;
                        case "Recoup":
                            mapping.ppRecoup = currentMappedField;
                            break;
                        case "RegGroup":
                            mapping.ppRegGroup = currentMappedField;
                            break;
                        case "Religion":
                            mapping.ppReligion = currentMappedField;
                            break;
                        case "Salutation":
                            mapping.ppSalutation = currentMappedField;
                            break;
                        case "Street":
                            mapping.ppStreet = currentMappedField;
                            break;
                        case "Surname":
                            mapping.ppSurname = currentMappedField;
                            break;
                        case "Town":
                            mapping.ppTown = currentMappedField;
                            break;
                        case "UPN":
                            mapping.ppUPN = currentMappedField;
                            break;
                        case "Weekly_meal_pattern":
                            mapping.ppWeeklyMealPattern = currentMappedField;
                            break;
                        // The key for ppMISID is ID, not the slot name; SaveMapping and
                        // FillMappingNamesWithDefaultNames use the same key.
                        case "ID":
                            mapping.ppMISID = currentMappedField;
                            break;
                        case "ContactEmail":
                            mapping.ppContactEmail = currentMappedField;
                            break;
                        case "ContactMobile":
                            mapping.ppContactMobile = currentMappedField;
                            break;
                        case "FSMTransitionalProtection":
                            mapping.ppFSMTransitionalProtection = currentMappedField;
                            break;
                    }
                }
            }
            return mapping;
        }

        /// <summary>
        /// Appends the mapping as a new importtype under /config/importtypes without looking for
        /// one of the same name, so saving a name twice leaves two entries; GetMappingByName then
        /// returns the later one and DeleteMapping removes the first.
        /// </summary>
        public static void SaveNewMapping(Mapping newMapping)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, Load does not fetch external resources such as a referenced
                // DTD.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(Constants.ConfigFile);
                string xpath = "/config/importtypes";
                // If the file has no /config/importtypes element this is null and AppendChild
                // below throws, which the catch logs and rethrows.
                XmlNode mapNode = xmlDoc.SelectSingleNode(xpath);

                // The element is created by xmlDoc itself because XmlDocument only accepts child
                // nodes that were created by the same document.
                XmlElement mapElement = SaveMapping(newMapping, ref xmlDoc);                
                // SaveMapping leaves naming to its callers, so the name attribute comes from
                // mappingName here.
                mapElement.SetAttribute("name", newMapping.mappingName);
                // The new entry goes after any existing ones, which is also the order GetMappings
                // lists them in.
                mapNode.AppendChild(mapElement);
                // Save rewrites the whole file, so every other section is written back as it was
                // loaded.
                xmlDoc.Save(Constants.ConfigFile);
            }
            catch (Exception e)
            {
                // The error is logged and then rethrown with a bare throw, which keeps the
                // original stack trace for the caller.
                LogFile.AddLog(e);
                throw;
            }
        }

        /// <summary>
        /// Builds an importtype element inside xmlDoc but neither names it nor attaches it; callers
        /// add the name attribute and choose the parent, which lets SaveNewMapping place it in the
        /// config file and ExportMapping make it the root of a separate file. Children go out as
        /// fileext, optional preprocess and postprocess, columnseparator, optional xmlrectag and
        /// xmldoctag, optional headerline, openas, then one field per named slot; LoadMapping does
        /// not depend on that order.
        /// </summary>
        private static XmlElement SaveMapping(Mapping newMapping, ref XmlDocument xmlDoc)
        {
            // Generate new mapping node here

            XmlElement importTypeEl = xmlDoc.CreateElement("importtype");

            XmlElement fileExtEl = xmlDoc.CreateElement("fileext");
            fileExtEl.InnerText = newMapping.mappingExt;
            importTypeEl.AppendChild(fileExtEl);
            // Null values are left out rather than written empty, so LoadMapping never sets them
            // on reload.
            if (newMapping.preProcess != null)
            {
                XmlElement preProcessEl = xmlDoc.CreateElement("preprocess");
                preProcessEl.InnerText = newMapping.preProcess;
                importTypeEl.AppendChild(preProcessEl);
            }

            if (newMapping.postProcess != null)
            {
                XmlElement postProcessEl = xmlDoc.CreateElement("postprocess");
                postProcessEl.InnerText = newMapping.postProcess;
                importTypeEl.AppendChild(postProcessEl);
            }

            if (newMapping.mappingColumnSeparator.ToString().Length != 1)
            {
                newMapping.mappingColumnSeparator = Convert.ToChar(",");     // if character is over 1 character then default to ','
            }
            XmlElement columnSeparatorEl = xmlDoc.CreateElement("columnseparator");
            // Written as a one-character string, which LoadMapping reads back through its
            // single-character branch.
            columnSeparatorEl.InnerText = newMapping.mappingColumnSeparator.ToString();
            // A Tab separator is whitespace, which is kept only where xml:space says so.
            columnSeparatorEl.SetAttribute("xml:space", "preserve");
            importTypeEl.AppendChild(columnSeparatorEl);

            // xmlrectag and xmldoctag are only written when set; otherwise LoadMapping leaves them
            // as a new Mapping holds them.
            if (newMapping.xmlRecTag != null)
            {
                XmlElement xmlRecTagEl = xmlDoc.CreateElement("xmlrectag");
                xmlRecTagEl.InnerText = newMapping.xmlRecTag.ToString();
                importTypeEl.AppendChild(xmlRecTagEl);
            }

            if (newMapping.xmlDocTag != null)
            {
                XmlElement xmlDocTagEl = xmlDoc.CreateElement("xmldoctag");
                xmlDocTagEl.InnerText = newMapping.xmlDocTag.ToString();
                importTypeEl.AppendChild(xmlDocTagEl);
            }

            // Zero or negative values are left out, so on reload LoadMapping does not set
            // headerLineOn and it keeps whatever a new Mapping holds.
            if (newMapping.headerLineOn > 0)
            {
                XmlElement headerLineEl = xmlDoc.CreateElement("headerline");
                headerLineEl.InnerText = newMapping.headerLineOn.ToString();
                importTypeEl.AppendChild(headerLineEl);
            }

            XmlElement openAsEl = xmlDoc.CreateElement("openas");
            // Mirrors the switch in LoadMapping, so xml, csv and xls round-trip unchanged and
            // every other value becomes other.
            switch (newMapping.openAs)
            {
                case importType.xml:
                    openAsEl.InnerText = "xml";
                    break;
                case importType.csv:
                    openAsEl.InnerText = "csv";
                    break;
                case importType.xls:
                    openAsEl.InnerText = "xls";
                    break;
                default:
                    openAsEl.InnerText = "other";
                    break;
            }
            importTypeEl.AppendChild(openAsEl);

            // A slot whose name is null is skipped. LoadMapping sets name only on slots that had a
            // field element, while FillMappingNamesWithDefaultNames sets it on every slot. The
            // string passed as ppFieldName becomes the mapto text and must equal the matching case
            // in LoadMapping, or the field is dropped on reload.
            if (newMapping.ppAdmissionNumber.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppAdmissionNumber, "AdmissionNumber"));

            if (newMapping.ppApartment.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppApartment, "Apartment"));

            if (newMapping.ppChosenName.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppChosenName, "ChosenName"));

            if (newMapping.ppCounty.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppCounty, "County"));

            if (newMapping.ppDateOfBirth.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppDateOfBirth, "DateOfBirth"));

            if (newMapping.ppDiet.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppDiet, "Diet"));

            if (newMapping.ppDistrict.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppDistrict, "District"));

            if (newMapping.ppEthnicity.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppEthnicity, "Ethnicity"));
            
            if (newMapping.ppfree_meal.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppfree_meal, "free_meal"));

            if (newMapping.ppfree_meal_start.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppfree_meal_start, "free_meal_start"));

            if (newMapping.ppfree_meal_end.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppfree_meal_end, "free_meal_end"));

            if (newMapping.ppGender.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppGender, "Gender"));

            if (newMapping.ppgroup_code.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppgroup_code, "group_code"));

            if (newMapping.ppgroup_code1.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppgroup_code1, "group_code1"));

            if (newMapping.ppHouseName.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppHouseName, "HouseName"));

            if (newMapping.ppHouseNumber.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppHouseNumber, "HouseNumber"));

            if (newMapping.ppMeal.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppMeal, "Meal"));

            if (newMapping.ppPostcode.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppPostcode, "Postcode"));

            if (newMapping.ppRecoup.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppRecoup, "Recoup"));

            if (newMapping.ppRegGroup.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppRegGroup, "RegGroup"));

            if (newMapping.ppReligion.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppReligion, "Religion"));

            if (newMapping.ppSalutation.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppSalutation, "Salutation"));

            if (newMapping.ppStreet.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppStreet, "Street"));

            if (newMapping.ppSurname.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppSurname, "Surname"));

            if (newMapping.ppTown.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppTown, "Town"));

            if (newMapping.ppUPN.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppUPN, "UPN"));

            if (newMapping.ppWeeklyMealPattern.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppWeeklyMealPattern, "Weekly_meal_pattern"));

            // Written with mapto ID so the ID case in LoadMapping routes it back to ppMISID.
            if (newMapping.ppMISID.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppMISID, "ID"));

            if (newMapping.ppContactEmail.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppContactEmail, "ContactEmail"));

            if (newMapping.ppContactMobile.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, newMapping.ppContactMobile, "ContactMobile"));

            if (newMapping.ppFSMTransitionalProtection.name != null)
                importTypeEl.AppendChild(SaveMappedField(ref xmlDoc, 
                                                         newMapping.ppFSMTransitionalProtection, 
                                                         "FSMTransitionalProtection"));

            // Returned with no name attribute and no parent; the caller supplies both.
            return importTypeEl;
        }

        /// <summary>
        /// Writes one field element: name and required become attributes and every other option
        /// becomes a child element that LoadMapping reads back by name. Options at their empty or
        /// zero value are mostly left out, which LoadMapping reads back as the same empty or zero
        /// value.
        /// </summary>
        private static XmlElement SaveMappedField(ref XmlDocument xmlDoc, MappedField field, string ppFieldName)
        {            
            XmlElement fieldEl = xmlDoc.CreateElement("field");
            fieldEl.SetAttribute("name", field.name);
            fieldEl.SetAttribute("required", field.required.ToString());
            XmlElement maptoEl = xmlDoc.CreateElement("mapto");
            // mapto holds the slot key while the name attribute holds field.name; LoadMapping
            // reads them back into pName and the field's name respectively.
            maptoEl.InnerText = ppFieldName;
            fieldEl.AppendChild(maptoEl);

            string displayName = "";
            // A null or empty display name is written as ppFieldName, the same fallback
            // LoadMapping applies, so a displayname element is always present.
            if (field.displayName != null && field.displayName != "") displayName = field.displayName;
            else displayName = ppFieldName;

            XmlElement displayNameEl = xmlDoc.CreateElement("displayname");
            displayNameEl.InnerText = displayName;
            fieldEl.AppendChild(displayNameEl);

            // fieldSize is stored only as an attribute of padwith, so a fieldSize with no padding
            // text is not written and reloads as 0.
            if (field.padWith != null && field.padWith != "")
            {
                XmlElement padWithEl = xmlDoc.CreateElement("padwith");
                padWithEl.SetAttribute("fieldsize", field.fieldSize.ToString());
                padWithEl.InnerText = field.padWith;
                fieldEl.AppendChild(padWithEl);
            }

            // A maxFieldSize of 0 or less is left out and reloads as 0.
            if (field.maxFieldSize > 0)
            {
                XmlElement maxFieldEl = xmlDoc.CreateElement("maxfieldsize");
                maxFieldEl.InnerText = field.maxFieldSize.ToString();
                fieldEl.AppendChild(maxFieldEl);
            }

            // true and false are written as a pair keyed on trueFlag alone: falseFlag is written
            // even when empty, and a falseFlag whose trueFlag is empty is not written at all and
            // reloads empty.
            if (field.trueFlag != null && field.trueFlag != "")
            {
                XmlElement trueFlagEl = xmlDoc.CreateElement("true");
                trueFlagEl.InnerText = field.trueFlag;
                fieldEl.AppendChild(trueFlagEl);

                XmlElement falseFlagEl = xmlDoc.CreateElement("false");
                falseFlagEl.InnerText = field.falseFlag;
                fieldEl.AppendChild(falseFlagEl);
            }
            if (field.dateFormat != null && field.dateFormat != "")
            {
                XmlElement DateEl = xmlDoc.CreateElement("dateformat");
                DateEl.InnerText = field.dateFormat;
                fieldEl.AppendChild(DateEl);
            }
            // replaceamp is always written, as yes or no, matching the yes test in LoadMapping.
            XmlElement ReplaceAMPEl = xmlDoc.CreateElement("replaceamp");
            ReplaceAMPEl.InnerText = field.replaceAMP ? "yes" : "no";

            fieldEl.AppendChild(ReplaceAMPEl);
            // Same pairing as true and false: keyed on maleFlag only, with femaleFlag written
            // alongside whatever it holds.
            if (field.maleFlag != null && field.maleFlag != "")
            {
                XmlElement maleEl = xmlDoc.CreateElement("male");
                maleEl.InnerText = field.maleFlag;
                fieldEl.AppendChild(maleEl);

                XmlElement femaleEl = xmlDoc.CreateElement("female");
                femaleEl.InnerText = field.femaleFlag;
                fieldEl.AppendChild(femaleEl);
            }
            return fieldEl;
        }

        /// <summary>
        /// Returns true both when the mapping was removed and when no mapping of that name exists.
        /// Any exception, such as an unreadable file or a failed save, gives false and is not
        /// logged.
        /// </summary>
        public static bool DeleteMapping(string mappingName)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(Constants.ConfigFile);
                XmlNode importType = null;
                // Only direct children of /config/importtypes are searched, unlike GetMappings,
                // which finds importtype at any depth. Entries without a name attribute are
                // skipped instead of throwing.
                foreach (XmlNode candidate in xmlDoc.SelectNodes("/config/importtypes/importtype"))
                {
                    if (candidate.Attributes["name"] != null && candidate.Attributes["name"].Value == mappingName)
                    {
                        importType = candidate;
                        // Stops at the first match, so with duplicate names only the first in file
                        // order is removed.
                        break;
                    }
                }
                if (importType == null)
                {
                    return true; //if the item to delete doesn't exist then it can be considered deleted
                }
                importType.ParentNode.RemoveChild(importType);
                // Reached only after a removal, so the file is not rewritten when the name was not
                // found.
                xmlDoc.Save(Constants.ConfigFile);
                return true;
            }
            catch
            {
                return false;
            }            
        }

        /// <summary>
        /// Builds the reader every load in this class uses. Both readers have their resolver set to
        /// null so no external resources are fetched while reading. The caller owns the returned
        /// reader; each caller here closes it in a finally block.
        /// </summary>
        private static XmlReader OpenSettingsReader(string fileName)
        {
            XmlTextReader textReader = new XmlTextReader(fileName);
            textReader.XmlResolver = null;
            XmlValidatingReader validatingReader = new XmlValidatingReader(textReader);
            validatingReader.XmlResolver = null;
            return validatingReader;
        }

        /// <summary>
        /// Import a mapping from a file
        /// </summary>
        /// <param name="fileName">Name of file to import mapping from</param>
        public static bool ImportMapping(string fileName)
        {
            Mapping mapping;
            mapping = new Mapping();

            XmlReader xmlR = null;
            try
            {
                // An imported file is opened with the same reader setup as the config file.
                xmlR = OpenSettingsReader(fileName);
                XmlDocument xd = new XmlDocument();
                xd.Load(xmlR);

                // Relative to the document node, the path importtype matches only a root element
                // with that name, which is the shape ExportMapping writes. Any other root gives
                // null, LoadMapping then throws, and the catch turns that into false.
                XmlNode importTypeNode = xd.SelectSingleNode("importtype");

                mapping = LoadMapping(importTypeNode);                
                // The imported mapping takes the name from the root's name attribute; if the
                // attribute is absent this throws and the result is also false.
                mapping.mappingName = importTypeNode.Attributes["name"].Value;
            }
            catch
            {
                // Returning inside the try still runs the finally block, so the reader is closed
                // on this path too.
                return false;
            }
            finally
            {
                if (xmlR != null)
                    xmlR.Close();
            }
            // Called outside the try, so a failure while writing the config file is logged by
            // SaveNewMapping and reaches the caller as an exception, not as false. No check is
            // made for an existing mapping of the same name.
            SaveNewMapping(mapping); 
            return true;
        }

        /// <summary>
        /// Export a mapping to a file
        /// </summary>
        /// <param name="fileName">Name of file to export the mapping to</param>
        /// <param name="mappingToExport">Name of mapping to export</param>
        public static bool ExportMapping(string fileName, string mappingToExport)
        {
            try
            {
                // An unknown name is not reported: GetMappingByName returns a mapping holding only
                // that name and the exclusion flags, and it is passed on to SaveMapping as is. The
                // exclusion flags are not written, since SaveMapping has no element for them.
                Mapping currentMapping = GetMappingByName(mappingToExport);
                // A new, separate document, so the exported file holds this one mapping and
                // nothing else from the config file.
                XmlDocument xmlDoc = new XmlDocument();

                // The declaration is appended first so it comes before the root element in the
                // saved file.
                XmlNode xmlNode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                xmlDoc.AppendChild(xmlNode);

                // Built in the new document, not the config file's, because a node can only be
                // added to the document that created it.
                XmlElement mapElement = SaveMapping(currentMapping, ref xmlDoc);
                mapElement.SetAttribute("name", currentMapping.mappingName);
                // The importtype element becomes the document root, the shape ImportMapping looks
                // for.
                xmlDoc.AppendChild(mapElement);
                // Save creates the file at fileName or overwrites it.
                xmlDoc.Save(fileName);
            }
            catch
            {
                // Any failure, including a bad path or an error while reading the config file,
                // gives false and nothing is logged.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets excludeFromExport on the slots of the given mapping from /config/excludelist and
        /// returns it; callers use the returned value. Exceptions are not caught here and reach the
        /// caller after the reader is closed.
        /// </summary>
        public static Mapping GetExclusions(Mapping selectedMap)
        {
            XmlReader xmlR = null;
            try
            {
                xmlR = OpenSettingsReader(Constants.ConfigFile);
                XmlDocument xd = new XmlDocument();
                xd.Load(xmlR);                
                // Only the first excludelist under /config is read.
                XmlNode excludeListNode = xd.SelectSingleNode("/config/excludelist");
                // With no excludelist the mapping comes back untouched, and the forced resets
                // after the loop are skipped too.
                if (excludeListNode == null) return selectedMap;

                XmlNodeList excludeListChildren = excludeListNode.ChildNodes;
                // Every child must be an element with a name attribute; a comment node has no
                // Attributes and an element without a name has no such attribute, and either one
                // makes the loop throw.
                for (int j = 0; j < excludeListChildren.Count; j++)
                {
                    XmlNode currentExclusion = excludeListChildren.Item(j);
                    string pName = currentExclusion.Attributes["name"].Value;
                    // Only the exact lower-case text true flags an exclusion; True or any other
                    // text reads as false. Both save methods write lower case.
                    bool exclusionFlagged = currentExclusion.InnerText == "true";
                    // Keys are the default slot names set by FillMappingNamesWithDefaultNames.
                    // SaveExclusions writes each slot's current name, so a stored entry is picked
                    // up here only when that name equals one of these keys. Entries for free_meal,
                    // free_meal_start, free_meal_end and FSMTransitionalProtection, which
                    // SaveExclusions also writes, have no case and are ignored.
                    switch (pName)
                    {
                        case "Apartment":
                            selectedMap.ppApartment.excludeFromExport = exclusionFlagged;
                            break;
                        case "ChosenName":
                            selectedMap.ppChosenName.excludeFromExport = exclusionFlagged;
                            break;
                        case "County":
                            selectedMap.ppCounty.excludeFromExport = exclusionFlagged;
                            break;
                        case "DateOfBirth":
                            selectedMap.ppDateOfBirth.excludeFromExport = exclusionFlagged;
                            break;
                        case "Diet":
                            selectedMap.ppDiet.excludeFromExport = exclusionFlagged;
                            break;
                        case "District":
                            selectedMap.ppDistrict.excludeFromExport = exclusionFlagged;
                            break;
                        case "Ethnicity":
                            selectedMap.ppEthnicity.excludeFromExport = exclusionFlagged;
                            break;
                        case "group_code1":
                            selectedMap.ppgroup_code1.excludeFromExport = exclusionFlagged;
                            break;
                        case "HouseName":
                            selectedMap.ppHouseName.excludeFromExport = exclusionFlagged;
                            break;
                        case "HouseNumber":
                            selectedMap.ppHouseNumber.excludeFromExport = exclusionFlagged;
                            break;
                        case "Meal":
                            selectedMap.ppMeal.excludeFromExport = exclusionFlagged;
                            break;
                        case "Postcode":
                            selectedMap.ppPostcode.excludeFromExport = exclusionFlagged;
                            break;
                        case "Recoup":
                            selectedMap.ppRecoup.excludeFromExport = exclusionFlagged;
                            break;
                        case "Religion":
                            selectedMap.ppReligion.excludeFromExport = exclusionFlagged;
                            break;
                        case "Salutation":
                            selectedMap.ppSalutation.excludeFromExport = exclusionFlagged;
                            break;
                        case "Street":
                            selectedMap.ppStreet.excludeFromExport = exclusionFlagged;
                            break;
                        case "Surname":
                            selectedMap.ppSurname.excludeFromExport = exclusionFlagged;
                            break;
                        case "Town":
                            selectedMap.ppTown.excludeFromExport = exclusionFlagged;
                            break;
                        case "UPN":
                            selectedMap.ppUPN.excludeFromExport = exclusionFlagged;
                            break;
                        case "ContactEmail":
                            selectedMap.ppContactEmail.excludeFromExport = exclusionFlagged;
                            break;
                        case "ContactMobile":
                            selectedMap.ppContactMobile.excludeFromExport = exclusionFlagged;
                            break;                 
                    }
                }
                // Add certain options here that can't be excluded, to ensure they don't get excluded:
                selectedMap.ppAdmissionNumber.excludeFromExport = false;
                // These resets run after the loop, so they override any stored entry.
                // ppWeeklyMealPattern and ppMISID are neither read above nor reset here and keep
                // the value they came in with.
                selectedMap.ppGender.excludeFromExport = false;
                selectedMap.ppgroup_code.excludeFromExport = false;
                selectedMap.ppRegGroup.excludeFromExport = false;
                selectedMap.ppfree_meal.excludeFromExport = false;
                selectedMap.ppfree_meal_start.excludeFromExport = false;
                selectedMap.ppfree_meal_end.excludeFromExport = false;
                selectedMap.ppFSMTransitionalProtection.excludeFromExport = false;
            }
            finally
            {
                if (xmlR != null) 
                    xmlR.Close();
            }
            return selectedMap;
        }

        /// <summary>
        /// Replaces /config/excludelist with one field element per listed slot, 25 in all, each
        /// named by the slot's current name and holding true or false. Errors are logged and not
        /// rethrown, so the caller cannot tell whether the save happened.
        /// </summary>
        public static void SaveExclusions(Mapping selectedMap)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(Constants.ConfigFile);
                string xpath = "/config/excludelist";
                XmlNode excludeListNode = xmlDoc.SelectSingleNode(xpath);

                if (excludeListNode == null)
                {
                    // If the file has no /config element, configNode is null and the append
                    // throws; the catch logs it and the file is not written.
                    XmlNode configNode = xmlDoc.SelectSingleNode("/config");
                    XmlElement newElement = xmlDoc.CreateElement("excludelist");
                    configNode.AppendChild(newElement);
                    // Selecting again returns the element just appended, which then receives the
                    // entries.
                    excludeListNode = xmlDoc.SelectSingleNode(xpath);
                }
                else
                {
                    // XmlNode.RemoveAll also drops any attributes on excludelist, not only its
                    // child entries.
                    excludeListNode.RemoveAll(); // Clear any records previously associated with this list as we are storing an entire new exclusion list
                }
               
                XmlElement exclusionEl = xmlDoc.CreateElement("field");
                // The name attribute takes the slot's name field, which GetExclusions recognises
                // only when it is the default slot name; FillMappingNamesWithDefaultNames sets
                // exactly those names.
                exclusionEl.SetAttribute("name", selectedMap.ppApartment.name);
                exclusionEl.InnerText = selectedMap.ppApartment.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppChosenName.name);
                exclusionEl.InnerText = selectedMap.ppChosenName.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppCounty.name);
                exclusionEl.InnerText = selectedMap.ppCounty.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppDateOfBirth.name);
                exclusionEl.InnerText = selectedMap.ppDateOfBirth.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppDiet.name);
                exclusionEl.InnerText = selectedMap.ppDiet.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppDistrict.name);
                exclusionEl.InnerText = selectedMap.ppDistrict.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppEthnicity.name);
                exclusionEl.InnerText = selectedMap.ppEthnicity.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppfree_meal.name);
                exclusionEl.InnerText = selectedMap.ppfree_meal.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppfree_meal_start.name);
                exclusionEl.InnerText = selectedMap.ppfree_meal_start.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppfree_meal_end.name);
                exclusionEl.InnerText = selectedMap.ppfree_meal_end.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppgroup_code1.name);
                exclusionEl.InnerText = selectedMap.ppgroup_code1.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppHouseName.name);
                exclusionEl.InnerText = selectedMap.ppHouseName.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppHouseNumber.name);
                exclusionEl.InnerText = selectedMap.ppHouseNumber.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppMeal.name);
                exclusionEl.InnerText = selectedMap.ppMeal.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppPostcode.name);
                exclusionEl.InnerText = selectedMap.ppPostcode.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppRecoup.name);
                exclusionEl.InnerText = selectedMap.ppRecoup.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppReligion.name);
                exclusionEl.InnerText = selectedMap.ppReligion.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppSalutation.name);
                exclusionEl.InnerText = selectedMap.ppSalutation.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppStreet.name);
                exclusionEl.InnerText = selectedMap.ppStreet.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppSurname.name);
                exclusionEl.InnerText = selectedMap.ppSurname.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppTown.name);
                exclusionEl.InnerText = selectedMap.ppTown.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppUPN.name);
                exclusionEl.InnerText = selectedMap.ppUPN.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppContactEmail.name);
                exclusionEl.InnerText = selectedMap.ppContactEmail.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppContactMobile.name);
                exclusionEl.InnerText = selectedMap.ppContactMobile.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", selectedMap.ppFSMTransitionalProtection.name);
                exclusionEl.InnerText = selectedMap.ppFSMTransitionalProtection.excludeFromExport == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);
                

                // All edits above are in memory only; if any of them throws, Save is never reached
                // and the file keeps its previous list.
                xmlDoc.Save(Constants.ConfigFile);
            }
            catch (Exception e)
            {
                LogFile.AddLog(e);
            }            
        }

        //*************************************
        // Sorting out contact excclusions here
        //*************************************

        public static Parents.Import.ParentRecordExclusions GetParentRecordExclusions()
        {
            // All 13 flags start false, so an absent list, an entry with an unknown name or a read
            // error leaves the affected flags at false.
            Parents.Import.ParentRecordExclusions contactExclusions = new Parents.Import.ParentRecordExclusions();
            contactExclusions.Email = false;
            contactExclusions.Telephone = false;
            contactExclusions.Mobile = false;
            contactExclusions.LastName = false;
            contactExclusions.FirstName = false;
            contactExclusions.Gender = false;
            contactExclusions.HouseNumber = false;
            contactExclusions.Street = false;
            contactExclusions.Town = false;
            contactExclusions.County = false;
            contactExclusions.Postcode = false;
            contactExclusions.WorkEmail = false;
            contactExclusions.Salutation = false;

            XmlReader xmlR = null;
            try
            {
                xmlR = OpenSettingsReader(Constants.ConfigFile);
                XmlDocument xd = new XmlDocument();
                xd.Load(xmlR);
                XmlNode listNode = xd.SelectSingleNode("/config/contactexcludelist");
                // Returning inside the try still runs the finally block, so the reader is closed.
                if (listNode == null) return contactExclusions;
                XmlNodeList exclusionNodeChildren = listNode.ChildNodes;
                for (int j = 0; j < exclusionNodeChildren.Count; j++)
                {
                    XmlNode currentExclusion = exclusionNodeChildren.Item(j);
                    string pName = currentExclusion.Attributes["name"].Value;
                    // Only the exact lower-case text true sets a flag, matching what
                    // SaveParentRecordExclusions writes.
                    bool exclusionFlagged = currentExclusion.InnerText == "true";
                    // Keys are the literal names SaveParentRecordExclusions writes, so any new
                    // flag has to be added to both methods with the same spelling.
                    switch (pName)
                    {
                        case "Email":
                            contactExclusions.Email = exclusionFlagged;
                            break;
                        case "Telephone":
                            contactExclusions.Telephone = exclusionFlagged; 
                            break;
                        case "Mobile":
                            contactExclusions.Mobile = exclusionFlagged; 
                            break;
                        case "LastName":
                            contactExclusions.LastName = exclusionFlagged; 
                            break;
                        case "FirstName":
                            contactExclusions.FirstName = exclusionFlagged; 
                            break;
                        case "Gender":
                            contactExclusions.Gender = exclusionFlagged; 
                            break;
                        case "HouseNumber":
                            contactExclusions.HouseNumber = exclusionFlagged;
                            break;
                        case "Street":
                            contactExclusions.Street = exclusionFlagged; 
                            break;
                        case "Town":
                            contactExclusions.Town = exclusionFlagged; 
                            break;
                        case "County":
                            contactExclusions.County = exclusionFlagged; 
                            break;
                        case "Postcode":
                            contactExclusions.Postcode = exclusionFlagged; 
                            break;
                        case "WorkEmail":
                            contactExclusions.WorkEmail = exclusionFlagged; 
                            break;
                        case "Salutation":
                            contactExclusions.Salutation = exclusionFlagged; 
                            break;
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors are logged and not rethrown; flags set before the failing entry keep
                // their values and the rest stay false.
                LogFile.AddLog(exc);
            }
            finally
            {
                if (xmlR != null)
                    xmlR.Close();
            }
            return contactExclusions;
        }

        /// <summary>
        /// Same replace-the-whole-list approach as SaveExclusions, for /config/contactexcludelist,
        /// but the 13 entry names are fixed strings, so every one matches a case in
        /// GetParentRecordExclusions whatever the caller passes.
        /// </summary>
        public static void SaveParentRecordExclusions(Parents.Import.ParentRecordExclusions exclusions)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(Constants.ConfigFile);
                string xpath = "/config/contactexcludelist";
                // Only the first contactexcludelist is used; when the file has no /config element
                // the append below throws and the error is logged.
                XmlNode excludeListNode = xmlDoc.SelectSingleNode(xpath);

                if (excludeListNode == null)
                {
                    XmlNode configNode = xmlDoc.SelectSingleNode("/config");
                    XmlElement newElement = xmlDoc.CreateElement("contactexcludelist");
                    configNode.AppendChild(newElement);
                    excludeListNode = xmlDoc.SelectSingleNode(xpath);
                }
                else
                {
                    excludeListNode.RemoveAll(); // Clear any records previously associated with this list as we are storing an entire new exclusion list
                }

                XmlElement exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", "Email");
                exclusionEl.InnerText = exclusions.Email == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", "Telephone");
                exclusionEl.InnerText = exclusions.Telephone == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", "Mobile");
                exclusionEl.InnerText = exclusions.Mobile == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", "LastName");
                exclusionEl.InnerText = exclusions.LastName == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", "FirstName");
                exclusionEl.InnerText = exclusions.FirstName == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", "Gender");
                exclusionEl.InnerText = exclusions.Gender == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", "HouseNumber");
                exclusionEl.InnerText = exclusions.HouseNumber == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", "Street");
                exclusionEl.InnerText = exclusions.Street == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", "Town");
                exclusionEl.InnerText = exclusions.Town == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", "County");
                exclusionEl.InnerText = exclusions.County == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", "Postcode");
                exclusionEl.InnerText = exclusions.Postcode == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", "WorkEmail");
                exclusionEl.InnerText = exclusions.WorkEmail == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);

                exclusionEl = xmlDoc.CreateElement("field");
                exclusionEl.SetAttribute("name", "Salutation");
                exclusionEl.InnerText = exclusions.Salutation == true ? "true" : "false";
                excludeListNode.AppendChild(exclusionEl);
                
                // Reached only if every entry was built; a failure before this leaves the file on
                // disk as it was.
                xmlDoc.Save(Constants.ConfigFile);
            }
            catch (Exception exc)
            {
                // Logged and not rethrown, so the caller gets no sign of a failed save.
                LogFile.AddLog(exc);
            }
        }

        /// <summary>
        /// Sets every slot's name to its mapto key, the same strings LoadMapping switches on,
        /// SaveMapping passes as ppFieldName and GetExclusions matches. After this no slot name is
        /// null, so SaveMapping writes a field element for all 31 slots.
        /// </summary>
        public static Mapping FillMappingNamesWithDefaultNames(Mapping selectedMap)
        {
            selectedMap.ppAdmissionNumber.name = "AdmissionNumber";
            selectedMap.ppApartment.name = "Apartment";
            selectedMap.ppChosenName.name = "ChosenName";
            selectedMap.ppCounty.name = "County";
            selectedMap.ppDateOfBirth.name = "DateOfBirth";
            selectedMap.ppDiet.name = "Diet";
            selectedMap.ppDistrict.name = "District";
            selectedMap.ppEthnicity.name = "Ethnicity";
            selectedMap.ppfree_meal.name = "free_meal";
            selectedMap.ppfree_meal_start.name = "free_meal_start";
            selectedMap.ppfree_meal_end.name = "free_meal_end";
            selectedMap.ppGender.name = "Gender";
            selectedMap.ppgroup_code.name = "group_code";
            selectedMap.ppgroup_code1.name = "group_code1";
            selectedMap.ppHouseName.name = "HouseName";
            selectedMap.ppHouseNumber.name = "HouseNumber";
            selectedMap.ppMeal.name = "Meal";
            selectedMap.ppPostcode.name = "Postcode";
            selectedMap.ppRecoup.name = "Recoup";
            selectedMap.ppRegGroup.name = "RegGroup";
            selectedMap.ppReligion.name = "Religion";
            selectedMap.ppSalutation.name = "Salutation";
            selectedMap.ppStreet.name = "Street";
            selectedMap.ppSurname.name = "Surname";
            selectedMap.ppTown.name = "Town";
            selectedMap.ppUPN.name = "UPN";
            selectedMap.ppWeeklyMealPattern.name = "Weekly_meal_pattern";
            // ppMISID's key is ID, matching LoadMapping and SaveMapping.
            selectedMap.ppMISID.name = "ID";
            selectedMap.ppContactEmail.name = "ContactEmail";
            selectedMap.ppContactMobile.name = "ContactMobile";
            selectedMap.ppFSMTransitionalProtection.name = "FSMTransitionalProtection";

            // The map is returned so the call can be nested, as LoadMapping does with the
            // display-name variant.
            return selectedMap;
        }

        /// <summary>
        /// Gives default labels to 27 slots; ppAdmissionNumber, ppGender, ppgroup_code and
        /// ppRegGroup are not set here. LoadMapping calls this on a new Mapping, and a field
        /// element later replaces its whole slot, so these labels remain only on slots the
        /// importtype leaves unmapped.
        /// </summary>
        public static Mapping FillMappingNamesWithDefaultDisplayNames(Mapping selectedMap)
        {
            selectedMap.ppApartment.displayName = "Apartment";
            selectedMap.ppChosenName.displayName = "First name";
            selectedMap.ppCounty.displayName = "County";
            selectedMap.ppDateOfBirth.displayName = "Date of birth";
            selectedMap.ppDiet.displayName = "Diet information";
            selectedMap.ppDistrict.displayName = "District";
            selectedMap.ppEthnicity.displayName = "Ethnicity";
            selectedMap.ppfree_meal.displayName = "Free meal allowance flag";
            selectedMap.ppfree_meal_start.displayName = "Free meal period start date";
            selectedMap.ppfree_meal_end.displayName = "Free meal period end date";
            selectedMap.ppgroup_code1.displayName = "Other groups";
            selectedMap.ppHouseName.displayName = "House name";
            selectedMap.ppHouseNumber.displayName = "House number";
            selectedMap.ppMeal.displayName = "Meal type flag";
            selectedMap.ppPostcode.displayName = "Post code";
            selectedMap.ppRecoup.displayName = "Recoupment authority";
            selectedMap.ppReligion.displayName = "Religion";
            selectedMap.ppSalutation.displayName = "Salutation";
            selectedMap.ppStreet.displayName = "Street address";
            selectedMap.ppSurname.displayName = "Last name";
            selectedMap.ppTown.displayName = "Town";
            selectedMap.ppUPN.displayName = "UPN";
            selectedMap.ppWeeklyMealPattern.displayName = "Weekly meal pattern";
            selectedMap.ppMISID.displayName = "MIS internal ID";
            selectedMap.ppContactEmail.displayName = "Parent/carer contact email address";
            selectedMap.ppContactMobile.displayName = "Parent/carer contact mobile number";
            selectedMap.ppFSMTransitionalProtection.displayName = "FSM Transitional Protection";

            return selectedMap;
        }
    }
}
