using System;
using System.Collections;
using System.IO;

namespace MISSyncCore
{
    /// <summary>
    /// Writes timestamped lines to the log file of this run of the system
    /// </summary>
    public class LogFile
    {
        /// <summary>
        /// Static collection containing the history of all entries to the log file
        /// Used by the UI to lookup to see what has been logged in this particular instance
        /// </summary>
        private static ArrayList logHistory = new ArrayList();
        /// <summary>
        /// A null or empty value means no line has been written in this process yet. The first
        /// AddLog call then creates a new timestamped file and clears the history.
        /// </summary>
        private static string logName;

        /// <summary>
        /// Array containing the strinbg history of this log
        /// </summary>
        public static string[] LogHistory
        {
            get 
            { 
                // A copy is returned, so callers cannot alter the stored history.
                string[] logHist = new string[logHistory.Count];
                for (int i=0; i<logHistory.Count; i++)
                {
                    logHist[i]=(string) logHistory[i];
                }
                return logHist;
            }
        }
        /// <summary>
        /// Shared property containing the filename of the log
        /// </summary>
        public static string LogName
        {
            get { return logName; }
        }

        /// <summary>
        /// Public shared method that adds a string line to an instance of a StreamWriter
        /// </summary>
        /// <param name="description">The string describing the log</param>
        /// <param name="logType">LogLevel value determining the header of the log</param>
        public static void AddLog(string description, LogLevel logType)
        {
            try
            {
                //local declaration of streamwriter
                TextWriter tw;
                //is this the first line of the log
                if (logName == null || logName == "")
                {
                    logHistory = new ArrayList();
                    //if the directory does not exist the create it
                    if (!Directory.Exists(MISSyncCore.Configuration.Constants.LogFilePath))
                    {
                        Directory.CreateDirectory(MISSyncCore.Configuration.Constants.LogFilePath);
                    }
                    // create a new log name
                    logName = "log_" + DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss") + ".txt";
                    //create a new text writer for the log file.
                    tw = new StreamWriter(MISSyncCore.Configuration.Constants.LogFilePath + @"\" + logName);
                }
                else // not the first line so create a writer to append the log file
                {
                    // The file is opened and closed on every call, so it is never held open
                    // between entries.
                    tw = File.AppendText(MISSyncCore.Configuration.Constants.LogFilePath + @"\" + logName);
                }
                //determine the line level to be written
                string logLevel = "";
                // A LogLevel value not listed here gets no prefix, only the timestamp.
                switch (logType)
                {
                    case LogLevel.Info:
                        // Each prefix is padded to nine characters so the timestamps line up in
                        // the file.
                        logLevel = "Info:    ";
                        break;
                    case LogLevel.Warning:
                        logLevel = "Warning: ";
                        break;
                    case LogLevel.Error:
                        logLevel = "Error:   ";
                        break;
                }
                logLevel = logLevel + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " : ";
                //create the log line to be written
                logLevel += description;
                //add to the collection of log lines
                logHistory.Add(logLevel);
                //write the log line t the file
                try
                {
                    tw.WriteLine(logLevel);
                }
                finally
                {
                    // Closing in finally releases the file even when the write fails.
                    tw.Close();
                }
            }
            catch(Exception ex) 
            {
                // The message is recorded in the in-memory history and the exception is then
                // rethrown, so the caller still sees the failure.
                logHistory.Add(ex.Message);
                throw;
            }
        }


        /// <summary>
        /// Adds a log line to the collection assuming a log level of Error applies
        /// </summary>
        /// <param name="ex">The Exception to be logged</param>
        public static void AddLog(Exception ex)
        {
            // The stack trace follows a CRLF, so one entry spans several file lines and only the
            // first of them carries the prefix and timestamp.
            AddLog(ex.Message + "\r\n" + ex.StackTrace, LogLevel.Error);
        }


        /// <summary>
        /// Enum dictating the log level to be written
        /// </summary>
        public enum LogLevel { Error, Warning, Info };
    }
}
