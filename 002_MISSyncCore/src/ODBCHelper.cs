/*
 * Reports whether the ACE OLE DB provider is registered and builds OLE DB connection and SELECT
 * strings for reading an Excel file read-only. It also copies a source file into the temp folder
 * and deletes such copies later. The provider chosen depends only on whether the file's extension
 * is .xlsx.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace MISSyncCore
{
    public static class ODBCHelper
    {
        /// <summary>
        /// Null until the first call; after that it holds the registry result for the rest of the
        /// process, including a false caused by a failure.
        /// </summary>
        private static bool? _machineHasAce;

        public static bool MachineHasAce()
        {
            if (!_machineHasAce.HasValue)
            {
                try
                {
                    // The presence of the provider's key under HKEY_CLASSES_ROOT is taken to mean
                    // the provider is installed.
                    using (RegistryKey key = Registry.ClassesRoot.OpenSubKey("Microsoft.ACE.OLEDB.12.0"))
                    {
                        _machineHasAce = (key != null);
                        if (key != null)
                            key.Close();
                    }
                }
                catch (Exception)
                {
                    // Any failure reading the registry is recorded as the provider being absent.
                    _machineHasAce = false;
                }
            }

            return _machineHasAce.Value;
        }

        private static bool IsFileXlsx(string filename)
        {
            // The comparison ignores case, so "Book.XLSX" selects ACE, while .xls and every other
            // extension fall to Jet.
            return String.Equals(Path.GetExtension(filename), ".xlsx", StringComparison.InvariantCultureIgnoreCase);
        }

        private static string GetExtendedProperties(bool isFileXlsx)
        {
            return (isFileXlsx) ? "Excel 12.0 Xml" : "Excel 8.0";
        }

        private static string GetProvider(bool isFileXlsx)
        {
            return (isFileXlsx) ? "Microsoft.ACE.OLEDB.12.0" : "Microsoft.Jet.OLEDB.4.0";
        }

        public static string GetConnectionString(string filename)
        {
            bool isFileXlsx = IsFileXlsx(filename);

            string extendedProperties = GetExtendedProperties(isFileXlsx);
            string provider = GetProvider(isFileXlsx);
            // The filename sits inside single quotes, so each quote is doubled: "it's.xls" becomes
            // 'it''s.xls'.
            string quotedFilename = (filename == null) ? null : filename.Replace("'", "''");

            // HDR=YES reads the first row as column names, and IMEX=1 reads mixed-type columns as
            // text.
            string conString = String.Format("Provider={0};Data Source='{1}';Extended Properties='{2};HDR=YES;IMEX=1;Mode=Read;ReadOnly=True;'", provider, quotedFilename, extendedProperties);
            return conString;
        }

        public static string GetSqlString(string sheetName)
        {
            // Closing brackets are doubled so a sheet name cannot end the bracketed identifier
            // early: "Data]1$" becomes [Data]]1$].
            return String.Format("SELECT * FROM [{0}]", (sheetName == null) ? null : sheetName.Replace("]", "]]"));
        }

        public static string CopyToTempFile(string fileName)
        {
            try
            {
                // The copy keeps the source's file name, so an earlier copy with that name is
                // overwritten by File.Copy below.
                var tempFile = Path.Combine(Configuration.Constants.TempPath, Path.GetFileName(fileName) ?? "temp" + Path.GetExtension(fileName));

                if (!Directory.Exists(Configuration.Constants.TempPath))
                {
                    Directory.CreateDirectory(Configuration.Constants.TempPath);
                }

                // A file already in the temp folder is its own copy: copying it onto itself fails
                // on Windows and empties it under mono, so the caller reads it where it is.
                if (string.Equals(Path.GetFullPath(fileName.Replace('\\', Path.DirectorySeparatorChar)),
                        Path.GetFullPath(tempFile.Replace('\\', Path.DirectorySeparatorChar)), StringComparison.OrdinalIgnoreCase))
                    return null;

                File.Copy(fileName, tempFile, true);

                return tempFile;
            }
            catch (Exception ex)
            {
                // The failure is logged before null is returned. LogFile.AddLog rethrows its own
                // failures, so a failure to log escapes this method.
                LogFile.AddLog(ex);
                LogFile.AddLog("Unable to allocate a temporary file for this process.", LogFile.LogLevel.Info);
                return null;
            }
        }

        public static void DeleteTempFile(string tempFile)
        {
            // Accepts null, so the result of CopyToTempFile can be passed straight in. A failed
            // delete is ignored and leaves the file in place.
            if (tempFile != null && File.Exists(tempFile))
            {
                try
                {
                    File.Delete(tempFile);
                }
                catch
                {
                }
            }
        }
    }
}
