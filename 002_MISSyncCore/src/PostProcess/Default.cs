using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace MISSyncCore.PostProcess
{
    /// <summary>
    /// Post-processor for spreadsheet exports: drops the lines above the header and rewrites each
    /// line with every field quoted.
    /// </summary>
    public class Default : BaseProcess
    {

		public Default (Configuration.Mapping mapping)
		{
			colMap = mapping;
		}

		/// <summary>
		/// headerLineIsOn is 1-based: the header line is kept and the headerLineIsOn - 1 lines
		/// before it are skipped. An empty fileName returns "" and no temp file is written.
		/// </summary>
		public string PreProcess (string fileName, string tempFileName, int headerLineIsOn)
        {
            if (fileName == "")
                return "";

            // preprocess input as Sims would not import it properly
            using (FileStream inputStream = System.IO.File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader reader = new StreamReader(inputStream))
                {
                    using (StreamWriter outputStream = File.CreateText(tempFileName))
                    {
                        String line;

                        // chop off the extra lines
                        for (int i = 0; i < headerLineIsOn - 1; i++)
                            line = reader.ReadLine();

                        // Splits only on the mapping's separator (a comma when none is set) followed
                        // by an even number of quotes, so separators inside quoted values do not
                        // start a new field.
                        string separator = Regex.Escape((colMap.mappingColumnSeparator == '\0' ? ',' : colMap.mappingColumnSeparator).ToString());
                        var regex = new Regex(separator + "(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");

                        while ((line = reader.ReadLine()) != null)
                        {
                            string[] fields = regex.Split(line);
                            // Commas and quotes are removed from inside each field, so the ","
                            // separators are the only commas left and no field can break the
                            // quoting.
                            string cleanedLine = string.Join("\",\"", fields.ToList().Select(x => x.Replace("\"", string.Empty).Replace(",", string.Empty)));

                            outputStream.WriteLine("\"" + cleanedLine + "\"");
                        }
                    }
                }
            }

            return tempFileName;
        }
    }
}
