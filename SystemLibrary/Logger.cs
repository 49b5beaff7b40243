namespace SystemLibrary
{
    using System;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Level of a log record.
    /// </summary>
    public enum LogLevel
    {
        DEB,
        INF,
        NTC,
        WRN,
        ERR
    }

    /// <summary>
    /// Writes time-stamped records to a log file named after its prefix, in the user's
    /// local application data folder.
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Guards the log files: several loggers, even with one prefix, append one record at a time.
        /// </summary>
        private static readonly object s_fileLock = new object();

        /// <summary>
        /// Full path of the log file.
        /// </summary>
        private string m_filePath;

        /// <summary>
        /// True after Close: later records are dropped.
        /// </summary>
        private bool m_closed;

        /// <summary>
        /// Initializes a new instance of the Logger class.
        /// </summary>
        /// <param name="prefix">Log file name prefix.</param>
        public Logger(string prefix)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SystemLibrary", "Logs");
            Directory.CreateDirectory(folder);
            m_filePath = Path.Combine(folder, prefix + ".log");
        }

        /// <summary>
        /// Gets the full path of the log file.
        /// </summary>
        public string FilePath
        {
            get { return m_filePath; }
        }

        /// <summary>
        /// Writes the name, version and location of the program's assembly to the log.
        /// </summary>
        public void DumpAssemblyInformation()
        {
            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
            AssemblyName name = assembly.GetName();
            WriteToLog(LogLevel.INF, "Assembly: " + name.Name + ", version " + name.Version + ", " + assembly.Location);
        }

        /// <summary>
        /// Writes a record to the log.
        /// </summary>
        /// <param name="level">Record level.</param>
        /// <param name="text">Record text.</param>
        public void WriteToLog(LogLevel level, string text)
        {
            WriteToLog(level, text, null);
        }

        /// <summary>
        /// Writes a record with an exception to the log.
        /// </summary>
        /// <param name="level">Record level.</param>
        /// <param name="text">Record text.</param>
        /// <param name="ex">The exception, or null.</param>
        public void WriteToLog(LogLevel level, string text, Exception ex)
        {
            string record = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + text;
            if (ex != null)
            {
                record += " " + ex;
            }

            lock (s_fileLock)
            {
                if (m_closed)
                {
                    return;
                }

                using (FileStream stream = new FileStream(m_filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    writer.WriteLine(record);
                }
            }
        }

        /// <summary>
        /// Closes the log; later records are dropped.
        /// </summary>
        public void Close()
        {
            WriteToLog(LogLevel.DEB, "Log closed.");
            m_closed = true;
        }
    }
}
