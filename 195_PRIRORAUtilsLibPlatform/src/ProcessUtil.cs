using System;
using System.IO;
using System.Management;
using Microsoft.Win32;

namespace PRIRORA.UtilsLib.Platform
{
    /// <summary>
    /// Class containing various utility methods related to process management
    /// </summary>
    public static class ProcessUtil
    {
        #region Caches
        /// <summary>
        /// Null until first read; the registry lookup then runs once and the result is cached for
        /// the process lifetime.
        /// </summary>
        static bool? m_IsRunningOnWindowsEmbedded = null;
        static readonly System.Version m_WindowsEightVersion = new Version(6, 2, 9200, 0);
        #endregion

        #region Public Methods

        #region WindowsEmbedded Methods

        /// <summary>
        /// Determine if we are running on Windows Embedded, or on Windows 10 Enterprise LTSC
        /// where the version file is present.
        /// </summary>
        public static bool IsRunningOnWindowsEmbedded
        {
            get
            {
                // The cache is not locked, so concurrent first reads may each query the registry,
                // but they all store the same result.
                if (!m_IsRunningOnWindowsEmbedded.HasValue)
                {
                    try
                    {
                        // When the value is missing, productName is null and Contains throws; the
                        // catch below then caches false.
                        string productName = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName", null);

                        // e.g. Windows Embedded Standard 7
                        var isEmbedded = productName.Contains("Embedded");

                        // adjustment needed to cover Windows 10 Enterprise LTSC:
                        var isWin10EntLtsc = productName.Contains("Windows 10 Enterprise LTSC");

						// Check for the version file
						bool isLTSCtweaked = false;
	                    // LTSC only counts as embedded when this marker file also exists, so a
	                    // plain LTSC install reports false.
	                    if (isWin10EntLtsc && File.Exists(@"C:\PRIRORA\Version.txt"))
                        {
		                    isLTSCtweaked = true;
	                    }
                        var isEmbeddedOr10 = (isEmbedded || isLTSCtweaked);

                        m_IsRunningOnWindowsEmbedded = productName != null && isEmbeddedOr10;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("ProcessUtil: Failed to get Windows product name from registry with {0}", ex);
                        m_IsRunningOnWindowsEmbedded = false;
                    }
                }
                return m_IsRunningOnWindowsEmbedded.Value;
            }
        }

        /// <summary>
        /// Determine if we are running on Windows 8 or above.
        /// </summary>
        /// <returns>true if Windows 8 or above; otherwise false</returns>
        public static bool IsRunningOnWindows8OrNewer
        {
            get
            {
                var osVersion = PRIRORA.UtilsLib.ProcessUtil.OSVersion;

                // A null OSVersion is treated as older than Windows 8.
                if (osVersion == null)
                {
                    return false;
                }

                // Version 6.2.9200 is Windows 8; Windows 10 and later also compare greater or
                // equal and return true.
                return osVersion.Platform == PlatformID.Win32NT
                        && osVersion.Version >= m_WindowsEightVersion;
            }
        }

        #endregion

        /// <summary>
        /// Determine the linker timestamp of the given executable image file name.
        /// </summary>
        /// <param name="fileName">Absolute path of the executable image to check for</param>
        /// <returns>The linker timestamp of the given executable image file name</returns>
        public static DateTime GetLinkerTimestamp(string fileName)
        {
            // Only the first 2048 bytes are read, so the PE header offset plus 12 must fall inside
            // that buffer or BitConverter throws.
            byte[] b = new byte[2048];
            System.IO.Stream s = null;
            DateTime dt = new System.DateTime(1970, 1, 1, 0, 0, 0);

            try
            {
                s = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                s.Read(b, 0, 2048);
                // Example: if the four bytes at 0x3c hold 0x80, the timestamp is read from offset
                // 0x88.
                int lfanew = BitConverter.ToInt32(b, 60);       // offset of the PE header is stored at 0x3c; the timestamp is 8 bytes into it
                int secondsSince1970 = BitConverter.ToInt32(b, lfanew + 8);

                // The linker timestamp counts seconds since the Unix epoch in UTC.
                dt = dt.AddSeconds(secondsSince1970);
                // This converts to local time using whole hours only; offsets such as +5:30 lose
                // their minutes.
                dt = dt.AddHours(TimeZone.CurrentTimeZone.GetUtcOffset(dt).Hours);
                return dt;
            }
            finally
            {
                if (s != null)
                {
                    s.Close();
                }
            }
        }

        /// <summary>
        /// Gets a bool indicating if we're in design mode.
        /// </summary>
        public static bool IsInDesignMode
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a bool idicating if the current process is running with admin privilages.
        /// </summary>
        public static bool IsAdministrator()
        {
            try
            {
                // IsInRole checks the current token, so under UAC a non-elevated process in the
                // Administrators group gets false.
                return new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent()).IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("ProcessUtil: IsAdministrator: Failed checking for admin with {0}", ex));
                return false;
            }
        }

        #endregion
    }
}
