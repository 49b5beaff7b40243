namespace SystemLibrary
{
    using System;

    /// <summary>
    /// Singleton base: the instance is made when the type is first used.
    /// </summary>
    /// <typeparam name="T">The singleton class.</typeparam>
    public class SingletonNotFullLazy<T> where T : new()
    {
        /// <summary>
        /// The instance.
        /// </summary>
        private static readonly T s_instance = new T();

        /// <summary>
        /// Tells the compiler not to mark the type beforefieldinit.
        /// </summary>
        static SingletonNotFullLazy()
        {
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static T Instance
        {
            get { return s_instance; }
        }
    }

    /// <summary>
    /// Information about this machine.
    /// </summary>
    public class SystemInfo
    {
        /// <summary>
        /// Logger of the system information.
        /// </summary>
        private Logger m_logger = new Logger("SystemInfo");

        /// <summary>
        /// Writes the OS, runtime version and machine to the log.
        /// </summary>
        public void DumpSystemInfo()
        {
            m_logger.WriteToLog(LogLevel.INF, "OS: " + Environment.OSVersion + ", runtime: " + Environment.Version +
                ", machine: " + Environment.MachineName + (Environment.Is64BitProcess ? " (64-bit)" : " (32-bit)"));
        }
    }

    /// <summary>
    /// Gives the information about the system.
    /// </summary>
    public class InformationCenter : SingletonNotFullLazy<InformationCenter>
    {
        /// <summary>
        /// System information.
        /// </summary>
        private SystemInfo m_systemInfo = new SystemInfo();

        /// <summary>
        /// Gets the system information.
        /// </summary>
        public SystemInfo GetSystemInfo()
        {
            return m_systemInfo;
        }
    }
}
