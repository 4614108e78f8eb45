/*
 * Collects messages for users in two parallel forms, a list of plain lines and an RTF body string,
 * and every AddText overload appends to both. Headings become bold RTF paragraphs, and RTFText
 * wraps the body in a fixed header and closing brace on each read. Import results are rendered as
 * a count summary followed by file and record level errors and warnings, once into RTF and once
 * into plain lines. ConvertImportResultsToStringArray produces the same plain lines without
 * touching any instance.
 */
using System;
using System.Collections;
using System.Text;

namespace MISSyncCore
{
    /// <summary>
    /// Class used to store feedback to users of the system
    /// </summary>
    public class Feedback
    {
        /// <summary>
        /// Held only for callers through the property; the AddText methods do not change either
        /// count.
        /// </summary>
        private int numberOfWarnings;
        private int numberOfErrors;
        /// <summary>
        /// Plain lines in the order they were added; blank strings are kept as separator lines.
        /// </summary>
        private ArrayList plainText;
        /// <summary>
        /// Holds the RTF body only, with each paragraph ending in \par and a newline. The header
        /// and closing brace are added by RTFText, so this string alone is not a complete document.
        /// </summary>
        private string rtfText;

        /// <summary>
        /// The number of warning messages stored
        /// </summary>
        public int NumberOfWarnings
        {
            get { return numberOfWarnings; }
            set { numberOfWarnings = value; }
        }

        /// <summary>
        /// The number of error messages stored
        /// </summary>
        public int NumberOfErrors
        {
            get { return numberOfErrors; }
            set { numberOfErrors = value; }
        }

        /// <summary>
        /// The plain text version of the messages stored
        /// </summary>
        public string[] PlainText
        {
            get {
                // Copies into a fresh array on each read, so a caller changing the returned array
                // does not alter the stored lines.
                string[] plainTextArray = new string[plainText.Count];
                int i = 0;
                foreach (string text in plainText)
                {
                    plainTextArray[i] = text;
                    i++;
                }
                return plainTextArray; 
            }
        }

        /// <summary>
        /// The RTF version of the mesages stored
        /// </summary>
        public string RTFText
        {
            get 
            {
                StringBuilder outputText = new StringBuilder();
                //this first set of escape codes builds a header that contains fonts, colour tables and formatting information.
                outputText.Append(@"{\rtf1\ansi\ansicpg1252\deff0\deflang2057{\fonttbl{\f0\fswiss\fcharset0 Arial;}}");
                // The leading semicolon makes colour index 0 the default, and indexes 1 to 3 are
                // red, green and blue.
                outputText.Append("{\\colortbl ;\\red255\\green0\\blue0;\\red0\\green128\\blue0;\\red0\\green0\\blue255;}");
                outputText.Append(@"{\*\generator Msftedit 5.41.15.1515;}\viewkind4\uc1\pard\f0");
                // Starts the body on a new paragraph after the header.
                outputText.Append("\\par\n");

                // The final brace closes the group opened by {\rtf1 in the header. The header is
                // rebuilt on every read, while rtfText itself never contains it.
                return outputText.ToString()+rtfText+"}";
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Feedback()
        {
            // Both stores start empty rather than null, so the first AddText can append and
            // concatenate straight away.
            plainText = new ArrayList();
            rtfText = "";
        }

        /// <summary>
        /// Adds a line of text to the feedbacl class
        /// </summary>
        /// <param name="text">The text to be added</param>
        /// <param name="heading"></param>
        public void AddText(string text, bool heading)
        {
            //add to collection of plain texts
            plainText.Add(text);
            //if the text given is a heading make it bold
            if (heading)
            {
                // add the text to the collection of rtf texts, escaped so that it appears as written
                rtfText = rtfText +@"\b " + EscapeRtf(text)+ @"\b0\par" +"\n";
            }
            else
            {
                //add the text to the collection of rtf texts, escaped so that it appears as written
                rtfText = rtfText + EscapeRtf(text)+@"\par"+"\n";
            }

        }

        /// <summary>
        /// As AddText method above, but assumes the text passed does not need to be bolded
        /// </summary>
        /// <param name="text"></param>
        public void AddText(string text)
        {
            // Delegates with heading false, so the text becomes a normal, non-bold paragraph.
            AddText(text, false );
        }

        /// <summary>
        /// Backslashes and braces are RTF control characters, so each is escaped to appear as
        /// written.
        /// </summary>
        private static string EscapeRtf(string text)
        {
            // Backslashes are doubled before braces are escaped. In the other order, the backslash
            // added for a brace would be doubled too: "a{b" would become "a\\{b", which RTF reads
            // as a literal backslash followed by a group opening, instead of "a\{b". The text must
            // not be null, since Replace is called on it.
            return text.Replace(@"\", @"\\").Replace("{", @"\{").Replace("}", @"\}");
        }

        /// <summary>
        /// Adds an array of strings to the text log, calling AddText for each entry in the array
        /// </summary>
        /// <param name="text"></param>
        public void AddText(string[] text)
        {
            // Each entry becomes a normal, non-heading paragraph in both forms. A null array
            // throws here before anything is added.
            foreach (string tempString in text)
            {
                AddText(tempString);
            }
        }

        /// <summary>
        /// Adds the conents of a TALVORIA import result. Both the Plain Text and RTF versions of the import are stored.
        /// </summary>
        /// <param name="results"></param>
        public void AddText(MISSyncCore.TALVORIA.ImportResults results)
        {

            // The RTF form is built first, then the plain lines. The two calls read results
            // independently, and only the RTF form carries a bold Summary heading.
            ImportResultsToRTF(results);
            ImportResultsToStringArray(results);
        }

        /// <summary>
        /// Appends a summary of the import results, with its errors and warnings, to the RTF text,
        /// doubling the backslash characters of each message so that they appear as desired
        /// </summary>
        /// <param name="results"></param>
        private void ImportResultsToRTF(MISSyncCore.TALVORIA.ImportResults results)
        {
            // Seeded with the existing body so the summary follows earlier messages. The result
            // replaces rtfText only at the end of the method.
            StringBuilder textAsRTF = new StringBuilder(this.rtfText);
            textAsRTF.Append(@"\b Summary\b0\par"+"\n");
            // The counts are numbers and need no escaping, unlike the messages appended further
            // down.
            textAsRTF.Append("Diners added: " + results.ConsumersAdded.ToString() + @"\par" + "\n");
            textAsRTF.Append("Others added: " + results.NonPayersAdded.ToString() + @"\par" + "\n");
            textAsRTF.Append(@"\par" + "\n");
            textAsRTF.Append("Diners deleted: " + results.ConsumersDeleted.ToString() + @"\par" + "\n");
            textAsRTF.Append("Others deleted: " + results.NonPayersDeleted.ToString() + @"\par" + "\n");
            textAsRTF.Append(@"\par" + "\n");
            textAsRTF.Append("Diners edited: " + results.ConsumersEdited.ToString() + @"\par" + "\n");
            textAsRTF.Append("Others edited: " + results.NonPayersEdited.ToString() + @"\par" + "\n");

            // Errors are split by SingleRecordError so that messages about the whole file are
            // listed apart from those tied to one record.
            ArrayList fileLevelErrorsRTF = new ArrayList();
            ArrayList recordLevelErrorsRTF = new ArrayList();
            // A null Errors collection leaves both lists empty, and their sections are then
            // omitted.
            if (results.Errors != null)
            {
                foreach (MISSyncCore.TALVORIA.ErrorInfo error in results.Errors)
                {
                    if (!error.SingleRecordError)
                    {
                        // A file level message is one line, the description followed by its code
                        // in brackets.
                        fileLevelErrorsRTF.Add(error.Description + " (" + error.ErrorCode + ")");
                    }
                    else
                    {
                        // A record level message adds three lines: the description with its code,
                        // the record's details, then a blank line separating it from the next
                        // message.
                        recordLevelErrorsRTF.Add(error.Description + " (" + error.ErrorCode + ")");
                        // Takes the form "On record Forename Surname (RollNo) (Year Y, class
                        // Reg)", built from the error's record fields.
                        recordLevelErrorsRTF.Add("On record " + error.ErrorRecordForename + " " + error.ErrorRecordSurname + " (" + error.ErrorRecordRollNo + ") (Year "  + error.ErrorRecordYear + ", class " + error.ErrorRecordReg + ")");
                        recordLevelErrorsRTF.Add("");
                    }
                }
            }
            // Warnings are split the same way into their own two lists, and a null Warnings
            // collection likewise leaves them empty.
            ArrayList fileLevelWarningsRTF = new ArrayList();
            ArrayList recordLevelWarningsRTF = new ArrayList();
            if (results.Warnings != null)
            {
                foreach (MISSyncCore.TALVORIA.ErrorInfo error in results.Warnings)
                {
                    if (!error.SingleRecordError)
                    {
                        fileLevelWarningsRTF.Add(error.Description + " (" + error.ErrorCode + ")");
                    }
                    else
                    {
                        recordLevelWarningsRTF.Add(error.Description + " (" + error.ErrorCode + ")");
                        recordLevelWarningsRTF.Add("On record " + error.ErrorRecordForename + " " + error.ErrorRecordSurname + " (" + error.ErrorRecordRollNo + ") (Year "  + error.ErrorRecordYear + ", class " + error.ErrorRecordReg + ")");
                        recordLevelWarningsRTF.Add("");


                    }
                }
            }


            // Sections are written in a fixed order: file errors, record errors, file warnings,
            // record warnings. Each appears only when it has entries, preceded by an empty
            // paragraph and a bold heading.
            if (fileLevelErrorsRTF.Count > 0)
            {
                textAsRTF.Append(@"\par"+"\n");
                textAsRTF.Append(@"\b File Errors\b0\par"+"\n");
                foreach (string error in fileLevelErrorsRTF)
                {
                    // Escaping happens here rather than when the lists are filled, so the lists
                    // hold the text as written.
                    textAsRTF.Append (EscapeRtf(error)+ @"\par"+"\n");
                }
            }
            if (recordLevelErrorsRTF.Count > 0)
            {
                textAsRTF.Append(@"\par"+"\n");
                textAsRTF.Append(@"\b Record Errors\b0\par"+"\n");
                foreach (string error in recordLevelErrorsRTF)
                {
                    textAsRTF.Append( EscapeRtf(error)+@"\par"+"\n");
                }
            }
            if (fileLevelWarningsRTF.Count > 0)
            {
                textAsRTF.Append(@"\par"+"\n");
                textAsRTF.Append(@"\b File Warnings\b0\par"+"\n");
                foreach (string error in fileLevelWarningsRTF)
                {
                    textAsRTF.Append (EscapeRtf(error)+ @"\par"+"\n");
                }
            }
            if (recordLevelWarningsRTF.Count > 0)
            {
                textAsRTF.Append(@"\par"+"\n");
                textAsRTF.Append(@"\b Record Warnings\b0\par"+"\n");
                foreach (string error in recordLevelWarningsRTF)
                {
                    textAsRTF.Append( EscapeRtf(error)+@"\par"+"\n");
                }
            }
            // Only now is the shared body replaced, with the earlier content plus the summary and
            // sections.
            this.rtfText = textAsRTF.ToString();
        }

        /// <summary>
        /// Appends a summary of the import results, with its errors and warnings, to the plain text lines
        /// </summary>
        /// <param name="importLog"></param>
        private void ImportResultsToStringArray(MISSyncCore.TALVORIA.ImportResults importLog)
        {
            // These are the same summary counts as the RTF form, but with no heading line; blank
            // strings stand in for the empty paragraphs.
            this.plainText.Add("Diners added: " + importLog.ConsumersAdded.ToString());
            this.plainText.Add("Others added: " + importLog.NonPayersAdded.ToString());
            this.plainText.Add("");
            this.plainText.Add("Diners deleted: " + importLog.ConsumersDeleted.ToString());
            this.plainText.Add("Others deleted: " + importLog.NonPayersDeleted.ToString());
            this.plainText.Add("");
            this.plainText.Add("Diners edited: " + importLog.ConsumersEdited.ToString());
            this.plainText.Add("Others edited: " + importLog.NonPayersEdited.ToString());
            
            ArrayList fileLevelErrorsText = new ArrayList();
            ArrayList recordLevelErrorsText = new ArrayList();
            
            // As in the RTF form, a null Errors or Warnings collection adds nothing.
            if (importLog.Errors != null)
            {
                foreach (MISSyncCore.TALVORIA.ErrorInfo error in importLog.Errors)
                {
                    if (!error.SingleRecordError)
                    {
                        fileLevelErrorsText.Add(error.Description + " (" + error.ErrorCode + ")");
                    }
                    else
                    {
                        recordLevelErrorsText.Add(error.Description + " (" + error.ErrorCode + ")");
                        recordLevelErrorsText.Add("On record " + error.ErrorRecordForename + " " + error.ErrorRecordSurname + " (" + error.ErrorRecordRollNo + ") (Year " + error.ErrorRecordYear + ", class " + error.ErrorRecordReg + ")");
                        recordLevelErrorsText.Add("");
                    }
                }
            }

            ArrayList fileLevelWarningsText = new ArrayList();
            ArrayList recordLevelWarningsText = new ArrayList();

            if (importLog.Warnings != null)
            {
                foreach (MISSyncCore.TALVORIA.ErrorInfo error in importLog.Warnings)
                {
                    if (!error.SingleRecordError)
                    {
                        fileLevelWarningsText.Add(error.Description + " (" + error.ErrorCode + ")");
                    }
                    else
                    {
                        recordLevelWarningsText.Add(error.Description + " (" + error.ErrorCode + ")");
                        recordLevelWarningsText.Add("On record " + error.ErrorRecordForename + " " + error.ErrorRecordSurname + " (" + error.ErrorRecordRollNo + ") (Year " + error.ErrorRecordYear + ", class " + error.ErrorRecordReg + ")");
                        recordLevelWarningsText.Add("");
                    }
                }
            }

            // Uses the same section order and conditions as ImportResultsToRTF, so both forms list
            // the messages alike. Here the headings are plain lines.
            if (fileLevelErrorsText.Count > 0)
            {
            
                // The blank line separates each section from the lines before it.
                this.plainText.Add("");
                this.plainText.Add("File Errors");
                foreach (string error in fileLevelErrorsText)
                {
                    this.plainText.Add(error);
                }
            }

            if (recordLevelErrorsText.Count > 0)
            {
            
                this.plainText.Add("");
                this.plainText.Add("Record Errors");
                foreach (string error in recordLevelErrorsText)
                {
                    this.plainText.Add(error);
                }
            }

            if (fileLevelWarningsText.Count > 0)
            {            
                this.plainText.Add("");
                this.plainText.Add("File Warnings");
                foreach (string error in fileLevelWarningsText)
                {
                    this.plainText.Add(error);
                }
            }

            if (recordLevelWarningsText.Count > 0)
            {    
                this.plainText.Add("");
                this.plainText.Add("Record Warnings");
                foreach (string error in recordLevelWarningsText)
                {
                    this.plainText.Add(error);
                }
            }

        }

        /// <summary>
        /// Static counterpart of ImportResultsToStringArray. It builds the same lines into a local
        /// list and returns them as an array, leaving every Feedback instance untouched. A null
        /// importLog throws on the first line.
        /// </summary>
        public static string[] ConvertImportResultsToStringArray(MISSyncCore.TALVORIA.ImportResults importLog)
        {
            // A local list is used here, since a static method has no plainText field to write to.
            ArrayList plainText = new ArrayList();
            plainText.Add("Diners added: " + importLog.ConsumersAdded.ToString());
            plainText.Add("Others added: " + importLog.NonPayersAdded.ToString());
            plainText.Add("");
            plainText.Add("Diners deleted: " + importLog.ConsumersDeleted.ToString());
            plainText.Add("Others deleted: " + importLog.NonPayersDeleted.ToString());
            plainText.Add("");
            plainText.Add("Diners edited: " + importLog.ConsumersEdited.ToString());
            plainText.Add("Others edited: " + importLog.NonPayersEdited.ToString());
            

            ArrayList fileLevelErrorsText = new ArrayList();
            ArrayList recordLevelErrorsText = new ArrayList();
            
            if (importLog.Errors != null)
            {
                foreach (MISSyncCore.TALVORIA.ErrorInfo error in importLog.Errors)
                {
                    if (!error.SingleRecordError)
                    {
                        fileLevelErrorsText.Add(error.Description + " (" + error.ErrorCode + ")");
                    }
                    else
                    {
                        recordLevelErrorsText.Add(error.Description + " (" + error.ErrorCode + ")");
                        recordLevelErrorsText.Add("On record " + error.ErrorRecordForename + " " + error.ErrorRecordSurname + " (" + error.ErrorRecordRollNo + ") (Year " + error.ErrorRecordYear + ", class " + error.ErrorRecordReg + ")");
                        recordLevelErrorsText.Add("");
                    }
                }
            }

            ArrayList fileLevelWarningsText = new ArrayList();
            ArrayList recordLevelWarningsText = new ArrayList();

            if (importLog.Warnings != null)
            {
                foreach (MISSyncCore.TALVORIA.ErrorInfo error in importLog.Warnings)
                {
                    if (!error.SingleRecordError)
                    {
                        fileLevelWarningsText.Add(error.Description + " (" + error.ErrorCode + ")");
                    }
                    else
                    {
                        recordLevelWarningsText.Add(error.Description + " (" + error.ErrorCode + ")");
                        recordLevelWarningsText.Add("On record " + error.ErrorRecordForename + " " + error.ErrorRecordSurname + " (" + error.ErrorRecordRollNo + ") (Year " + error.ErrorRecordYear + ", class " + error.ErrorRecordReg + ")");
                        recordLevelWarningsText.Add("");
                    }
                }
            }

            if (fileLevelErrorsText.Count > 0)
            {
            
            
                plainText.Add("");
                plainText.Add("File Errors");
                foreach (string error in fileLevelErrorsText)
                {
                    plainText.Add(error);
                }
            }

            if (recordLevelErrorsText.Count > 0)
            {
            
            
                plainText.Add("");
                plainText.Add("Record Errors");
                foreach (string error in recordLevelErrorsText)
                {
                    plainText.Add(error);
                }
            }

            if (fileLevelWarningsText.Count >0)
            {            
                plainText.Add("");
                plainText.Add("File Warnings");
                foreach (string error in fileLevelWarningsText)
                {
                    plainText.Add(error);
                }
            }

            if (recordLevelWarningsText.Count > 0)
            {    
                plainText.Add("");
                plainText.Add("Record Warnings");
                foreach (string error in recordLevelWarningsText)
                {
                    plainText.Add(error);
                }
            }


            // Copies the collected lines into a string array, the same way the PlainText property
            // does.
            string[] plainTextArray = new string[plainText.Count];
            int i = 0;
            foreach (string text in plainText)
            {
                plainTextArray[i] = text;
                i++;
            }

            return plainTextArray;
        }


    }
}
