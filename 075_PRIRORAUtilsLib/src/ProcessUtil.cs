using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Facts about the running process: where its executable lies, the machine and OS it runs on.
    /// </summary>
    public static class ProcessUtil
    {
        /// <summary>
        ///     Whether an exception that code catches only to trace is rethrown to end the process; true while a
        ///     debugger is attached.
        /// </summary>
        public static bool UnhandledExceptionsTerminateProcess => Debugger.IsAttached;

        public static string MachineName => Environment.MachineName;

        /// <summary>
        ///     Folder of the process's executable (the entry assembly); the app domain's base folder when there is no
        ///     entry assembly (e.g. a test host).
        /// </summary>
        public static string ExecutableDirectory
        {
            get
            {
                var entry = Assembly.GetEntryAssembly();
                return entry != null ? Path.GetDirectoryName(entry.Location) : AppDomain.CurrentDomain.BaseDirectory;
            }
        }

        public static OperatingSystem OSVersion => Environment.OSVersion;
    }
}
