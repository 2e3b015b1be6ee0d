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

        /// <summary>
        ///     Whether the code runs inside a designer rather than in a program.
        /// </summary>
        public static bool IsInDesignMode => System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime;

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

        /// <summary>The version resource of the process's executable; null when there is no entry assembly.</summary>
        public static FileVersionInfo ExecutableVersionInfo
        {
            get
            {
                var entry = Assembly.GetEntryAssembly();
                return entry != null ? FileVersionInfo.GetVersionInfo(entry.Location) : null;
            }
        }

        /// <summary>The executable's file version ("1.2.3.4"); null when it has none.</summary>
        public static string ExecutableFileVersion => ExecutableVersionInfo?.FileVersion;

        public static OperatingSystem OSVersion => Environment.OSVersion;

        /// <summary>X64 in a 64-bit process, else X86.</summary>
        public static Architecture Architecture => Environment.Is64BitProcess ? Architecture.X64 : Architecture.X86;

        /// <summary>The executable's file name without its extension (the process name when there is no entry assembly).</summary>
        public static string ExecutableName
        {
            get
            {
                var entry = Assembly.GetEntryAssembly();
                return entry != null ? Path.GetFileNameWithoutExtension(entry.Location) : Process.GetCurrentProcess().ProcessName;
            }
        }

        /// <summary>The build types that a log file's name ends in (e.g. "App_Debug.log").</summary>
        public static readonly string[] BuildTypes = { "Debug", "Release" };

        /// <summary>True in a Debug build: development aids (extra tracing, telnet local echo...) are on.</summary>
        public static bool IsInDevelopmentMode
        {
            get
            {
#if DEBUG
                return true;
#else
                return false;
#endif
            }
        }

        /// <summary>Folder of the process's executable, where its config files lie (same as ExecutableDirectory).</summary>
        public static string OuterExecutableDirectory => ExecutableDirectory;

        /// <summary>A path given relative to the executable's folder, made absolute.</summary>
        public static string ExecutableRelativePathToAbsolute(string relativePath) =>
            Path.GetFullPath(Path.Combine(ExecutableDirectory, relativePath));

        /// <summary>Whether a process of the name given (without ".exe") runs on this machine (the setup menu's list of
        /// running applications, 151).</summary>
        public static bool ProcessExists(string processName)
        {
            Process[] processes = Process.GetProcessesByName(processName);
            foreach (Process process in processes)
                process.Dispose();
            return processes.Length > 0;
        }
    }
}
