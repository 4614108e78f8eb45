/*
 * Turns a list of imported pupil or pre-registration rows into one XML document, which subclasses
 * then deliver. The constructor stores the rows and the pupil/pre-reg flag, creates a fresh
 * Feedback and marks the export as not yet successful. A subclass's ExportTo calls
 * CreateXmlDocument, then sets exportSuccess and exportMessage, which the read-only properties
 * expose. CreateXmlDocument writes a header naming the single record type, then one Record element
 * per row in list order. Optional child elements are added only for populated values. Failures
 * while building are logged and reported through a false return rather than thrown.
 */
using System;
using System.Xml;

namespace MISSyncCore.Pupil {
    /// <summary>
    /// ExportToFile and ExportToWeb both build their output with CreateXmlDocument, so a change to
    /// the layout here changes what each of them produces.
    /// </summary>
    public abstract class Export {
        /// <summary>
        /// Rows to write, read by index in CreateXmlDocument; each row becomes one Record element
        /// in the same position.
        /// </summary>
        protected SortableBindingList<MISSyncCore.Pupil.Import.ppRecord> importedRows;
        /// <summary>
        /// Collects result text and counts for the caller. It is created in the constructor, so it
        /// is only null if a caller assigns null through ResultListForActivities.
        /// </summary>
        protected Feedback feedback;
        /// <summary>
        /// Stays false until a subclass's ExportTo records a successful delivery.
        /// </summary>
        protected bool exportSuccess;
        /// <summary>
        /// Starts empty; subclasses overwrite it with a readable outcome such as a saved path or a
        /// failure text.
        /// </summary>
        protected string exportMessage;
        /// <summary>
        /// Picks both the header RecordType text and the RecordType text inside each Record.
        /// </summary>
        protected bool pupilFile; //TRUE IF A PUPIL FILE, FALSE IF A PRE REG FILE

        /// <summary>
        /// Builds and delivers the document. Each subclass sets the returned flag and ExportSuccess
        /// by its own rules, so the two can differ.
        /// </summary>
        public abstract bool ExportTo();

        /// <summary>
        /// The setter lets a caller supply its own Feedback before exporting, so ExportTo adds its
        /// text and counts to that object instead of the one made by the constructor.
        /// </summary>
        public Feedback ResultListForActivities {
            get { return feedback; }
            set { feedback = value; }
        }

        public bool ExportSuccess {
            get { return exportSuccess; }
        }

        public string ExportMessage {
            get { return exportMessage; }
        }

        /// <summary>
        /// Every export starts in the not-yet-exported state: empty feedback, exportSuccess false
        /// and an empty message.
        /// </summary>
        public Export(SortableBindingList<MISSyncCore.Pupil.Import.ppRecord> recordsToExport, bool pupilFile) {
            importedRows = recordsToExport;
            feedback = new Feedback();
            exportSuccess = false;
            exportMessage = "";
            this.pupilFile = pupilFile;
        }

        /// <summary>
        /// Builds a new document into xmldoc, replacing whatever the caller passed in, and returns
        /// true once every row has been written. The new document is assigned before anything can
        /// throw, so on failure the caller's xmldoc holds the partly built tree alongside the false
        /// result.
        /// </summary>
        protected bool CreateXmlDocument(ref XmlDocument xmldoc) {
            try {
                xmldoc = new XmlDocument();

                // The declaration is appended first, so the root element that follows sits at
                // ChildNodes index 1; each later Item(1) call depends on that order.
                XmlNode child = xmldoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                xmldoc.AppendChild(child);

                XmlElement root = xmldoc.CreateElement("", "SuperStarReport-Enhanced", "");
                xmldoc.AppendChild(root);

                // This element is added empty and gets its single RecordType child only after
                // ReportVersion is placed, yet in the output it still comes before ReportVersion.
                XmlElement recordTypeNode = xmldoc.CreateElement("", "RecordTypesToProcess", "");
                xmldoc.ChildNodes.Item(1).AppendChild(recordTypeNode);

                XmlElement reportVersionNode = xmldoc.CreateElement("", "ReportVersion", "");
                // Fixed version text written into the header of each document, whatever the rows
                // contain.
                XmlText reportVersionValue = xmldoc.CreateTextNode("AltaNix2020");
                xmldoc.ChildNodes.Item(1).AppendChild(reportVersionNode);
                reportVersionNode.AppendChild(reportVersionValue);

                // The header record type uses mixed case (Pupil or PreReg), while each Record
                // below uses upper case (PUPIL or PREREG). Both spellings come from the same
                // pupilFile flag.
                if (pupilFile) {
                    XmlElement actualRecordType = xmldoc.CreateElement("", "RecordType", "");
                    XmlText actualRecordTypeValue = xmldoc.CreateTextNode("Pupil");
                    actualRecordType.AppendChild(actualRecordTypeValue);
                    recordTypeNode.AppendChild(actualRecordType);
                } else {
                    XmlElement actualRecordType = xmldoc.CreateElement("", "RecordType", "");
                    XmlText actualRecordTypeValue = xmldoc.CreateTextNode("PreReg");
                    actualRecordType.AppendChild(actualRecordTypeValue);
                    recordTypeNode.AppendChild(actualRecordType);
                }

                // One Record per row in list order; an empty list still yields a well-formed
                // document holding only the header elements.
                for (int row = 0; row < importedRows.Count; row++) {
                    MISSyncCore.Pupil.Import.ppRecord rowData = importedRows[row];

                    // Each Record is attached to the root before its children are added, so
                    // records keep the same order as importedRows.
                    XmlElement record = xmldoc.CreateElement("", "Record", "");
                    xmldoc.ChildNodes.Item(1).AppendChild(record);

                    XmlElement recordType = xmldoc.CreateElement("", "RecordType", "");
                    XmlText recordTypeValue;
                    if (!pupilFile) {
                        recordTypeValue = xmldoc.CreateTextNode("PREREG");
                    } else {
                        recordTypeValue = xmldoc.CreateTextNode("PUPIL");
                    }
                    recordType.AppendChild(recordTypeValue);
                    record.AppendChild(recordType);

                    // The scalar fields from here on share one rule: an element is written only
                    // when the value is neither null nor empty, and the text is copied unchanged.
                    // Whitespace-only values still pass. For example, ppAdmissionNumber " " gives
                    // an AdmissionNumber element holding one space, while "" gives no
                    // AdmissionNumber element at all.
                    if (rowData.ppAdmissionNumber != "" && rowData.ppAdmissionNumber != null) {
                        XmlElement admissionNumber = xmldoc.CreateElement("", "AdmissionNumber", "");
                        // CreateTextNode stores the raw text; characters such as & or < are
                        // escaped when the document is written out, so values need no escaping
                        // beforehand.
                        XmlText admissionNumberValue = xmldoc.CreateTextNode(rowData.ppAdmissionNumber);
                        admissionNumber.AppendChild(admissionNumberValue);
                        record.AppendChild(admissionNumber);
                    }
                    if (rowData.ppApartment != "" && rowData.ppApartment != null) {
                        XmlElement apartment = xmldoc.CreateElement("", "Apartment", "");
                        XmlText apartmentValue = xmldoc.CreateTextNode(rowData.ppApartment);
                        apartment.AppendChild(apartmentValue);
                        record.AppendChild(apartment);
                    }

                    // Element order inside a Record follows the order of these blocks, not the
                    // order of fields in the row type.
                    if (rowData.ppChosenName != "" && rowData.ppChosenName != null) {
                        XmlElement chosenName = xmldoc.CreateElement("", "ChosenName", "");
                        XmlText chosenNameValue = xmldoc.CreateTextNode(rowData.ppChosenName);
                        chosenName.AppendChild(chosenNameValue);
                        record.AppendChild(chosenName);
                    }

                    if (rowData.ppCounty != "" && rowData.ppCounty != null) {
                        XmlElement county = xmldoc.CreateElement("", "County", "");
                        XmlText countyValue = xmldoc.CreateTextNode(rowData.ppCounty);
                        county.AppendChild(countyValue);
                        record.AppendChild(county);
                    }

                    // The date of birth is written exactly as stored, with no parsing or
                    // reformatting, so its format is whatever the import produced.
                    if (rowData.ppDateOfBirth != "" && rowData.ppDateOfBirth != null) {
                        XmlElement dateOfBirth = xmldoc.CreateElement("", "DateOfBirth", "");
                        XmlText dateOfBirthValue = xmldoc.CreateTextNode(rowData.ppDateOfBirth);
                        dateOfBirth.AppendChild(dateOfBirthValue);
                        record.AppendChild(dateOfBirth);
                    }

                    if (rowData.ppDiet != "" && rowData.ppDiet != null) {
                        XmlElement diet = xmldoc.CreateElement("", "Diet", "");
                        XmlText dietValue = xmldoc.CreateTextNode(rowData.ppDiet);
                        diet.AppendChild(dietValue);
                        record.AppendChild(diet);
                    }

                    if (rowData.ppDistrict != "" && rowData.ppDistrict != null) {
                        XmlElement district = xmldoc.CreateElement("", "District", "");
                        XmlText districtValue = xmldoc.CreateTextNode(rowData.ppDistrict);
                        district.AppendChild(districtValue);
                        record.AppendChild(district);
                    }

                    if (rowData.ppEthnicity != "" && rowData.ppEthnicity != null) {
                        XmlElement ethnicity = xmldoc.CreateElement("", "Ethnicity", "");
                        XmlText ethnicityValue = xmldoc.CreateTextNode(rowData.ppEthnicity);
                        ethnicity.AppendChild(ethnicityValue);
                        record.AppendChild(ethnicity);
                    }

                    // free_meal, free_meal_start and free_meal_end keep lower-case, underscored
                    // element names. Element names, including their case, are part of the output
                    // format, so renaming one changes the produced XML.
                    if (rowData.ppfree_meal != "" && rowData.ppfree_meal != null) {
                        XmlElement free_meal = xmldoc.CreateElement("", "free_meal", "");
                        XmlText free_mealValue = xmldoc.CreateTextNode(rowData.ppfree_meal);
                        free_meal.AppendChild(free_mealValue);
                        record.AppendChild(free_meal);
                    }

                    // The start and end values are checked separately, so a Record can carry a
                    // start without an end or the reverse.
                    if (rowData.ppfree_meal_start != "" && rowData.ppfree_meal_start != null) {
                        XmlElement free_meal_start = xmldoc.CreateElement("", "free_meal_start", "");
                        XmlText free_meal_startValue = xmldoc.CreateTextNode(rowData.ppfree_meal_start);
                        free_meal_start.AppendChild(free_meal_startValue);
                        record.AppendChild(free_meal_start);
                    }

                    if (rowData.ppfree_meal_end != "" && rowData.ppfree_meal_end != null) {
                        XmlElement free_meal_end = xmldoc.CreateElement("", "free_meal_end", "");
                        XmlText free_meal_endValue = xmldoc.CreateTextNode(rowData.ppfree_meal_end);
                        free_meal_end.AppendChild(free_meal_endValue);
                        record.AppendChild(free_meal_end);
                    }

                    if (rowData.ppGender != "" && rowData.ppGender != null) {
                        XmlElement gender = xmldoc.CreateElement("", "Gender", "");
                        XmlText genderValue = xmldoc.CreateTextNode(rowData.ppGender);
                        gender.AppendChild(genderValue);
                        record.AppendChild(gender);
                    }

                    // group_code and group_code1 are tested independently; either can appear
                    // without the other.
                    if (rowData.ppgroup_code != "" && rowData.ppgroup_code != null) {
                        XmlElement group_code = xmldoc.CreateElement("", "group_code", "");
                        XmlText group_codeValue = xmldoc.CreateTextNode(rowData.ppgroup_code);
                        group_code.AppendChild(group_codeValue);
                        record.AppendChild(group_code);
                    }

                    if (rowData.ppgroup_code1 != "" && rowData.ppgroup_code1 != null) {
                        XmlElement group_code1 = xmldoc.CreateElement("", "group_code1", "");
                        XmlText group_code1Value = xmldoc.CreateTextNode(rowData.ppgroup_code1);
                        group_code1.AppendChild(group_code1Value);
                        record.AppendChild(group_code1);
                    }

                    if (rowData.ppHouseName != "" && rowData.ppHouseName != null) {
                        XmlElement housename = xmldoc.CreateElement("", "HouseName", "");
                        XmlText housenameValue = xmldoc.CreateTextNode(rowData.ppHouseName);
                        housename.AppendChild(housenameValue);
                        record.AppendChild(housename);
                    }

                    // HouseName and HouseNumber are separate elements and can both be present for
                    // one row.
                    if (rowData.ppHouseNumber != "" && rowData.ppHouseNumber != null) {
                        XmlElement housenumber = xmldoc.CreateElement("", "HouseNumber", "");
                        XmlText housenumberValue = xmldoc.CreateTextNode(rowData.ppHouseNumber);
                        housenumber.AppendChild(housenumberValue);
                        record.AppendChild(housenumber);
                    }

                    if (rowData.ppMeal != "" && rowData.ppMeal != null) {
                        XmlElement meal = xmldoc.CreateElement("", "Meal", "");
                        XmlText mealvalue = xmldoc.CreateTextNode(rowData.ppMeal);
                        meal.AppendChild(mealvalue);
                        record.AppendChild(meal);
                    }

                    if (rowData.ppPostcode != "" && rowData.ppPostcode != null) {
                        XmlElement postcode = xmldoc.CreateElement("", "Postcode", "");
                        XmlText postcodeValue = xmldoc.CreateTextNode(rowData.ppPostcode);
                        postcode.AppendChild(postcodeValue);
                        record.AppendChild(postcode);
                    }

                    if (rowData.ppRecoup != "" && rowData.ppRecoup != null) {
                        XmlElement recoup = xmldoc.CreateElement("", "Recoup", "");
                        XmlText recoupValue = xmldoc.CreateTextNode(rowData.ppRecoup);
                        recoup.AppendChild(recoupValue);
                        record.AppendChild(recoup);
                    }

                    // RegGroup is written from its own field and has no link to the group_code
                    // elements above.
                    if (rowData.ppRegGroup != "" && rowData.ppRegGroup != null) {
                        XmlElement reggroup = xmldoc.CreateElement("", "RegGroup", "");
                        XmlText reggroupValue = xmldoc.CreateTextNode(rowData.ppRegGroup);
                        reggroup.AppendChild(reggroupValue);
                        record.AppendChild(reggroup);
                    }

                    if (rowData.ppReligion != "" && rowData.ppReligion != null) {
                        XmlElement religion = xmldoc.CreateElement("", "Religion", "");
                        XmlText religionValue = xmldoc.CreateTextNode(rowData.ppReligion);
                        religion.AppendChild(religionValue);
                        record.AppendChild(religion);
                    }

                    if (rowData.ppSalutation != "" && rowData.ppSalutation != null) {
                        XmlElement salutation = xmldoc.CreateElement("", "Salutation", "");
                        XmlText salutationValue = xmldoc.CreateTextNode(rowData.ppSalutation);
                        salutation.AppendChild(salutationValue);
                        record.AppendChild(salutation);
                    }

                    if (rowData.ppStreet != "" && rowData.ppStreet != null) {
                        XmlElement street = xmldoc.CreateElement("", "Street", "");
                        XmlText streetValue = xmldoc.CreateTextNode(rowData.ppStreet);
                        street.AppendChild(streetValue);
                        record.AppendChild(street);
                    }

                    if (rowData.ppSurname != "" && rowData.ppSurname != null) {
                        XmlElement surname = xmldoc.CreateElement("", "Surname", "");
                        XmlText surnameValue = xmldoc.CreateTextNode(rowData.ppSurname);
                        surname.AppendChild(surnameValue);
                        record.AppendChild(surname);
                    }

                    if (rowData.ppTown != "" && rowData.ppTown != null) {
                        XmlElement town = xmldoc.CreateElement("", "Town", "");
                        XmlText townValue = xmldoc.CreateTextNode(rowData.ppTown);
                        town.AppendChild(townValue);
                        record.AppendChild(town);
                    }

                    // UPN uses the same null-or-empty test as the other scalar fields; no format
                    // check is applied to its text.
                    if (rowData.ppUPN != "" && rowData.ppUPN != null) {
                        XmlElement upn = xmldoc.CreateElement("", "UPN", "");
                        XmlText upnValue = xmldoc.CreateTextNode(rowData.ppUPN);
                        upn.AppendChild(upnValue);
                        record.AppendChild(upn);
                    }

                    // This is the last scalar field before the nested phone and contact blocks, so
                    // it comes before Telephones in each Record.
                    if (rowData.ppFSMTransitionalProtection != "" && rowData.ppFSMTransitionalProtection != null) {
                        XmlElement fsmTransitionalProtection = xmldoc.CreateElement("", "FSMTransitionalProtection", "");
                        XmlText fsmTransitionalProtectionValue = xmldoc.CreateTextNode(rowData.ppFSMTransitionalProtection);
                        fsmTransitionalProtection.AppendChild(fsmTransitionalProtectionValue);
                        record.AppendChild(fsmTransitionalProtection);
                    }

                    // The phone block is written whenever the list exists: an empty list still
                    // produces an empty Telephones element, while a null list produces none.
                    if (rowData.ppPhoneNumbers != null) {
                        XmlElement telephones = xmldoc.CreateElement("", "Telephones", "");
                        foreach (SimsPhonesImport.PhoneRecord phone in rowData.ppPhoneNumbers) {
                            // Each phone becomes a pupiltelephone holding main, location and
                            // telephone in that order. Unlike the scalar fields, these children
                            // are added without any emptiness test.
                            XmlElement pupilTelephone = xmldoc.CreateElement("", "pupiltelephone", "");

                            XmlElement main = xmldoc.CreateElement("", "main", "");
                            main.InnerText = phone.Main;
                            pupilTelephone.AppendChild(main);

                            XmlElement location = xmldoc.CreateElement("", "location", "");
                            location.InnerText = phone.Location;
                            pupilTelephone.AppendChild(location);

                            XmlElement telephone = xmldoc.CreateElement("", "telephone", "");
                            telephone.InnerText = phone.Telephone;
                            pupilTelephone.AppendChild(telephone);

                            telephones.AppendChild(pupilTelephone);
                        }
                        record.AppendChild(telephones);
                    }

                    // ContactList appears whenever ppParentDetails is non-null. A null list means
                    // no ContactList, and the fallback email and mobile below are not written
                    // either.
                    if (rowData.ppParentDetails != null) {
                        XmlElement contactlist = xmldoc.CreateElement("", "ContactList", "");

                        if (rowData.ppParentDetails.Count > 0) {
                            // Each parent yields one contact with fifteen child elements in fixed
                            // order, from id to Priority, each added without an emptiness test.
                            foreach (Parents.Import.ParentRecord parent in rowData.ppParentDetails) {
                                XmlElement contact = xmldoc.CreateElement("", "contact", "");

                                XmlElement id = xmldoc.CreateElement("", "id", "");
                                id.InnerText = parent.SimsId;
                                contact.AppendChild(id);

                                XmlElement email = xmldoc.CreateElement("", "email", "");
                                email.InnerText = parent.Email;
                                contact.AppendChild(email);

                                XmlElement mobile = xmldoc.CreateElement("", "mobile", "");
                                mobile.InnerText = parent.Mobile;
                                contact.AppendChild(mobile);

                                XmlElement telephone = xmldoc.CreateElement("", "telephone", "");
                                telephone.InnerText = parent.Telephone;
                                contact.AppendChild(telephone);

                                XmlElement lastname = xmldoc.CreateElement("", "lastname", "");
                                lastname.InnerText = parent.LastName;
                                contact.AppendChild(lastname);

                                XmlElement firstname = xmldoc.CreateElement("", "firstname", "");
                                firstname.InnerText = parent.FirstName;
                                contact.AppendChild(firstname);

                                XmlElement gender = xmldoc.CreateElement("", "gender", "");
                                gender.InnerText = parent.Gender;
                                contact.AppendChild(gender);

                                XmlElement housenumber = xmldoc.CreateElement("", "housenumber", "");
                                housenumber.InnerText = parent.HouseNumber;
                                contact.AppendChild(housenumber);

                                XmlElement street = xmldoc.CreateElement("", "street", "");
                                street.InnerText = parent.Street;
                                contact.AppendChild(street);

                                XmlElement town = xmldoc.CreateElement("", "town", "");
                                town.InnerText = parent.Town;
                                contact.AppendChild(town);

                                XmlElement county = xmldoc.CreateElement("", "county", "");
                                county.InnerText = parent.County;
                                contact.AppendChild(county);

                                XmlElement postcode = xmldoc.CreateElement("", "postcode", "");
                                postcode.InnerText = parent.Postcode;
                                contact.AppendChild(postcode);

                                XmlElement workEmail = xmldoc.CreateElement("", "workemail", "");
                                workEmail.InnerText = parent.WorkEmail;
                                contact.AppendChild(workEmail);

                                XmlElement salutation = xmldoc.CreateElement("", "salutation", "");
                                salutation.InnerText = parent.Salutation;
                                contact.AppendChild(salutation);

                                // Priority carries the parent's own value as text; the fallback
                                // contact below uses the fixed value 1 instead.
                                XmlElement priority = xmldoc.CreateElement("", "Priority", "");
                                priority.InnerText = parent.Priority;
                                contact.AppendChild(priority);

                                contactlist.AppendChild(contact);
                            }
                        } else {
                            // Used when the parent list exists but is empty: a single contact is
                            // built from the row's own email and mobile. At least one of them must
                            // contain non-whitespace text. For example, email "  " with mobile
                            // null gives no contact, leaving ContactList empty.
                            if (!string.IsNullOrWhiteSpace(rowData.ppContactEmail) || !string.IsNullOrWhiteSpace(rowData.ppContactMobile)) {
                                XmlElement contact = xmldoc.CreateElement("", "contact", "");

                                // Unlike the scalar fields, these checks use IsNullOrWhiteSpace,
                                // so a whitespace-only email or mobile is left out of the contact.
                                if (!string.IsNullOrWhiteSpace(rowData.ppContactEmail)) {
                                    XmlElement email = xmldoc.CreateElement("", "email", "");
                                    email.InnerText = rowData.ppContactEmail;
                                    contact.AppendChild(email);
                                }
                                if (!string.IsNullOrWhiteSpace(rowData.ppContactMobile)) {
                                    XmlElement mobile = xmldoc.CreateElement("", "mobile", "");
                                    mobile.InnerText = rowData.ppContactMobile;
                                    contact.AppendChild(mobile);
                                }

                                // The fallback contact is marked priority 1, since it is the only
                                // contact in the list.
                                XmlElement priority = xmldoc.CreateElement("", "Priority", "");
                                priority.InnerText = "1";
                                contact.AppendChild(priority);

                                contactlist.AppendChild(contact);
                            }
                        }
                        record.AppendChild(contactlist);
                    }

                    // Written after ContactList, so email_address follows the contact data in each
                    // Record.
                    if (rowData.ppParentEmails != "" && rowData.ppParentEmails != null) {
                        XmlElement emailaddress = xmldoc.CreateElement("", "email_address", "");
                        XmlText emailaddressValue = xmldoc.CreateTextNode(rowData.ppParentEmails);
                        emailaddress.AppendChild(emailaddressValue);
                        record.AppendChild(emailaddress);
                    }

                    // The weekly meal pattern is copied as one text value, with no splitting into
                    // days.
                    if (rowData.ppWeeklyMealPattern != null && rowData.ppWeeklyMealPattern != "") {
                        XmlElement weeklymealpattern = xmldoc.CreateElement("", "Weekly_meal_pattern", "");
                        XmlText weeklymealvalue = xmldoc.CreateTextNode(rowData.ppWeeklyMealPattern);
                        weeklymealpattern.AppendChild(weeklymealvalue);
                        record.AppendChild(weeklymealpattern);
                    }

                    // The value of ppMISID goes last in each Record, in an element named ID.
                    if (rowData.ppMISID != null && rowData.ppMISID != "") {
                        XmlElement mis_id = xmldoc.CreateElement("", "ID", "");
                        XmlText ID_value = xmldoc.CreateTextNode(rowData.ppMISID);
                        mis_id.AppendChild(ID_value);
                        record.AppendChild(mis_id);
                    }
                }

                // Reaching this point means every row was written without an exception.
                return true;
            } catch (Exception ex) {
                // Any exception, for example from a null row in the list, is logged and turned
                // into a false return, so it never reaches the caller.
                LogFile.AddLog(ex);
                return false;
            }
        }
    }
}
