/*
 * Builds pupil records from the XML held in doc, which the loading subclasses fill before
 * ImportData is called. ImportData takes the first element whose tag the mapping names, treats
 * each of its children as one record and each grandchild as a field, and matches fields to mapped
 * columns by element name. It then lets the subclass merge phone numbers and contact details, and
 * the default post-process rewrites importedRows. GetColumnHeadings walks the same tree to list
 * the field names found, and ReadDate normalises date fields as they are copied.
 */
namespace MISSyncCore.Pupil {
	using System;
	using System.Collections;
	using System.Windows.Forms;
	using System.Xml;
	using System.Security.Cryptography;
	using MISSyncCore.Configuration;
	using MISSyncCore.PostProcess;

	public class ImportXML : Import {
		/// <summary>
		/// The subclass constructors that load data replace this document; until then it has no
		/// elements.
		/// </summary>
		protected System.Xml.XmlDocument doc;
		public ImportXML(Configuration.Mapping mappings, bool isPupilsImport) : base(mappings, isPupilsImport) {
			doc = new XmlDocument();
		}
		public override void ImportData() {
			try {
				feedback.AddText("Beginning data import.");
				LogFile.AddLog("Beginning data import.", LogFile.LogLevel.Info);
				XmlNodeList rootChildren = doc.GetElementsByTagName(colMap.xmlDocTag);
				if (rootChildren == null || rootChildren.Count == 0) {
					// A report that lacks the expected root but carries a CommandReporterError
					// element raises that error text instead, so the user sees the reporter's
					// message rather than a tag mismatch.
					rootChildren = doc.GetElementsByTagName("CommandReporterError");
					if (rootChildren == null || rootChildren.Count == 0) {
						throw new ApplicationException(doc.DocumentElement.Name + " != " + colMap.xmlDocTag);
					} else {
						throw new ApplicationException("SIMS reported:\n" + rootChildren.Item(0).InnerText);
					}
				}

				// Only the first matching element is read, and its direct children are the
				// records. Any later elements with the same tag are ignored.
				XmlNodeList _rootChildren = rootChildren.Item(0).ChildNodes;
				for (int i = 0;i < _rootChildren.Count;i++) {
					XmlNodeList pupilChildren = _rootChildren.Item(i).ChildNodes;
					ppRecord ppr = new ppRecord();
					// Each grandchild is tested against every mapped field. A name mapped to two
					// fields fills both, an unmapped name is dropped, and a repeated name leaves
					// its last value. A field whose mapping has a null name is never filled.
					for (int j = 0;j < pupilChildren.Count;j++) {
						string nodeName = pupilChildren.Item(j).Name;
						string nodeValue = pupilChildren.Item(j).InnerText;

						if (colMap.ppAdmissionNumber.name != null && colMap.ppAdmissionNumber.name == nodeName) {
							ppr.ppAdmissionNumber = nodeValue;
						}
						if (colMap.ppApartment.name != null && colMap.ppApartment.name == nodeName) {
							ppr.ppApartment = nodeValue;
						}
						if (colMap.ppChosenName.name != null && colMap.ppChosenName.name == nodeName) {
							ppr.ppChosenName = nodeValue;
						}
						if (colMap.ppCounty.name != null && colMap.ppCounty.name == nodeName) {
							ppr.ppCounty = nodeValue;
						}
						if (colMap.ppDateOfBirth.name != null && colMap.ppDateOfBirth.name == nodeName) {
							ppr.ppDateOfBirth = ReadDate(nodeValue, colMap.ppDateOfBirth);
						}
						if (colMap.ppDistrict.name != null && colMap.ppDistrict.name == nodeName) {
							ppr.ppDistrict = nodeValue;
						}
						if (colMap.ppDiet.name != null && colMap.ppDiet.name == nodeName) {
							ppr.ppDiet = nodeValue;
						}
						if (colMap.ppEthnicity.name != null && colMap.ppEthnicity.name == nodeName) {
							ppr.ppEthnicity = nodeValue;
						}
						// The free-meal text is reduced to T or F by comparing it with the
						// mapping's trueFlag and falseFlag. Text matching neither flag is reported
						// and stored as F.
						if (colMap.ppfree_meal.name != null && colMap.ppfree_meal.name == nodeName) {
							ppr.ppfree_meal = nodeValue;
							if (ppr.ppfree_meal == colMap.ppfree_meal.trueFlag) {
								ppr.ppfree_meal = "T";
							} else if (ppr.ppfree_meal == colMap.ppfree_meal.falseFlag) {
								ppr.ppfree_meal = "F";
							} else {
								feedback.AddText(colMap.ppfree_meal.name + " tag is not present.");
								LogFile.AddLog(colMap.ppfree_meal.name + " tag is not present.", LogFile.LogLevel.Warning);
								ppr.ppfree_meal = "F";
							}
						}
						if (colMap.ppfree_meal_start.name != null && colMap.ppfree_meal_start.name == nodeName) {
							ppr.ppfree_meal_start = ReadDate(nodeValue, colMap.ppfree_meal_start);
						}
						if (colMap.ppfree_meal_end.name != null && colMap.ppfree_meal_end.name == nodeName) {
							ppr.ppfree_meal_end = ReadDate(nodeValue, colMap.ppfree_meal_end);
						}
						// Gender is normalised in the same way to M or F. A value matching neither
						// maleFlag nor femaleFlag is reported and stored as F.
						if (colMap.ppGender.name != null && colMap.ppGender.name == nodeName) {
							ppr.ppGender = nodeValue;
							if (ppr.ppGender == colMap.ppGender.maleFlag) {
								ppr.ppGender = "M";
							} else if (ppr.ppGender == colMap.ppGender.femaleFlag) {
								ppr.ppGender = "F";
							} else {
								feedback.AddText(colMap.ppGender.name + " tag is not present.");
								LogFile.AddLog(colMap.ppGender.name + " tag is not present.", LogFile.LogLevel.Warning);
								ppr.ppGender = "F";
							}
						}
						if (colMap.ppgroup_code.name != null && colMap.ppgroup_code.name == nodeName) {
							ppr.ppgroup_code = nodeValue;
						}
						if (colMap.ppgroup_code1.name != null && colMap.ppgroup_code1.name == nodeName) {
							ppr.ppgroup_code1 = nodeValue;
						}
						if (colMap.ppHouseName.name != null && colMap.ppHouseName.name == nodeName) {
							ppr.ppHouseName = nodeValue;
						}
						if (colMap.ppHouseNumber.name != null && colMap.ppHouseNumber.name == nodeName) {
							ppr.ppHouseNumber = nodeValue;
						}
						if (colMap.ppMeal.name != null && colMap.ppMeal.name == nodeName) {
							ppr.ppMeal = nodeValue;
						}
						if (colMap.ppPostcode.name != null && colMap.ppPostcode.name == nodeName) {
							ppr.ppPostcode = nodeValue;
						}
						if (colMap.ppRecoup.name != null && colMap.ppRecoup.name == nodeName) {
							ppr.ppRecoup = nodeValue;
						}
						if (colMap.ppRegGroup.name != null && colMap.ppRegGroup.name == nodeName) {
							ppr.ppRegGroup = nodeValue;
						}
						if (colMap.ppReligion.name != null && colMap.ppReligion.name == nodeName) {
							ppr.ppReligion = nodeValue;
						}
						if (colMap.ppSalutation.name != null && colMap.ppSalutation.name == nodeName) {
							ppr.ppSalutation = nodeValue;
						}
						if (colMap.ppStreet.name != null && colMap.ppStreet.name == nodeName) {
							ppr.ppStreet = nodeValue;
						}
						if (colMap.ppSurname.name != null && colMap.ppSurname.name == nodeName) {
							ppr.ppSurname = nodeValue;
						}
						if (colMap.ppTown.name != null && colMap.ppTown.name == nodeName) {
							ppr.ppTown = nodeValue;
						}
						if (colMap.ppUPN.name != null && colMap.ppUPN.name == nodeName) {
							ppr.ppUPN = nodeValue;
						}
						if (colMap.ppWeeklyMealPattern.name != null && colMap.ppWeeklyMealPattern.name == nodeName) {
							ppr.ppWeeklyMealPattern = nodeValue;
						}
						if (colMap.ppMISID.name != null && colMap.ppMISID.name == nodeName) {
							ppr.ppMISID = nodeValue;
						}
						if (colMap.ppContactEmail.name != null && colMap.ppContactEmail.name == nodeName) {
							ppr.ppContactEmail = nodeValue;
						}
						if (colMap.ppContactMobile.name != null && colMap.ppContactMobile.name == nodeName) {
							ppr.ppContactMobile = nodeValue;
						}
						if (colMap.ppFSMTransitionalProtection.name != null && colMap.ppFSMTransitionalProtection.name == nodeName) {
							ppr.ppFSMTransitionalProtection = nodeValue;
						}
					}
					// A record is added for every child, even when none of its grandchildren
					// matched, so its fields keep whatever new ppRecord() gives them.
					importedRows.Add(ppr);
				}

				// The two merges are isolated from each other and from the import. Their failures
				// are logged, ApplicationException messages are also shown, and the import carries
				// on with the rows it already has.
				try {
					MergePupilPhoneNumbers();
				} catch (ApplicationException ex) {
					feedback.AddText(ex.Message);
					LogFile.AddLog(ex);
				} catch (Exception ex) {
					LogFile.AddLog(ex);
				}

				try {
					MergeContactDetails();
				} catch (ApplicationException ex) {
					feedback.AddText(ex.Message);
					LogFile.AddLog(ex);
				} catch (Exception ex) {
					LogFile.AddLog(ex);
				}

				feedback.AddText("Running default post process");
				LogFile.AddLog("Running default post process", LogFile.LogLevel.Info);
				// The post-process receives the rows after phone and contact data are attached,
				// and its result replaces importedRows.
				PostProcess.Default dpp = new PostProcess.Default(colMap);
				importedRows = dpp.PostProcess(importedRows);
			} catch (Exception ex) {
				feedback.AddText(ex.Message);
				LogFile.AddLog(ex);
				throw;
			} finally {
				RemoveTempFile();
			}
		}
		/// <summary>
		/// Dates are parsed with the current culture and stored as ISO text, e.g. "03/09/2015"
		/// read with a UK culture becomes "2015-09-03". A value that does not parse is left as it
		/// is when the mapping gives a date format for it, for the post-process that applies that
		/// format; otherwise it is reported and blanked.
		/// </summary>
		private string ReadDate(string nodeValue, MappedField field) {
			try {
				return Convert.ToDateTime(nodeValue).ToString("yyyy-MM-dd");
			} catch {
				if (!string.IsNullOrEmpty(field.dateFormat))
					return nodeValue;
				feedback.AddText(field.name + " invalid date format.");
				LogFile.AddLog(field.name + " invalid date format.", LogFile.LogLevel.Warning);
				return "";
			}
		}
		/// <summary>
		/// Lists each distinct grandchild element name under the first mapped root element, in the
		/// order first seen. If the tag is missing, the lookup fails and an empty list is returned
		/// instead of an error.
		/// </summary>
		public override ArrayList GetColumnHeadings() {
			ArrayList a = new ArrayList();
			try {
				XmlNodeList rootChildren = doc.GetElementsByTagName(colMap.xmlDocTag).Item(0).ChildNodes;
				for (int i = 0;i < rootChildren.Count;i++) {
					XmlNodeList pupilChildren = rootChildren.Item(i).ChildNodes;
					for (int j = 0;j < pupilChildren.Count;j++) {
						string name = pupilChildren.Item(j).Name;
						if (!a.Contains(name))
							a.Add(name);
					}
				}
			} catch {
				return new ArrayList();
			}

			return a;
		}

		/// <summary>
		/// This version is empty; each loading subclass calls its own override from its
		/// constructor.
		/// </summary>
		protected override void Preprocess() {
			// nothing to preprocess here
		}
	}
}
