using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using PRIRORA.TalbeVik;
using TempestUtils;

namespace PRIRORA.TempestUtils
{
    /// <summary>
    /// Facts about the machine a Tempest process runs on (console or PC) and the process's
    /// development settings, read once from the standard ProcessUtil.cfg (see GlobalSettingsFile).
    /// </summary>
    public static class ProcessUtil
    {
        /// <summary>Written by the Windows Embedded / LTSC console image; its first line holds the image version.</summary>
        private const string WindowsEmbeddedVersionFile = @"C:\PRIRORA\Version.txt";

        private static readonly GlobalSettings settings;

        static ProcessUtil()
        {
            try
            {
                settings = GlobalSettingsFile.ReadFromStandardFile();
            }
            catch (TypeInitializationException ex)
            {
                // The standard file's folder comes from SystemFilePaths, which throws while the
                // software platform or product is unknown; the defaults then stand.
                Console.WriteLine("Error: ProcessUtil development settings not read:\n{0}", ex.InnerException);
            }
            settings = settings ?? new GlobalSettings();
        }

        /// <summary>True on console hardware (a console or a meter bridge), as TalbeVik.ProcessUtil was told at start.</summary>
        public static bool IsOnAConsole => TalbeVik.ProcessUtil.HardwarePlatform.IsEmbedded();

        public static bool PretendOnAConsole => settings.PretendOnAConsole;

        public static bool AccessUpdateFiles => settings.AccessUpdateFiles;

        public static bool ConnectToDsp => settings.ConnectToDsp;

        public static bool DownloadDspCode => settings.DownloadDspCode;

        public static bool DisplayFullScreen => settings.DisplayFullScreen;

        public static bool EnableScreenMirroring => settings.EnableScreenMirroring;

        public static bool ShouldHandleTouchEvents => settings.ShouldHandleTouchEvents;

        /// <summary>The console-only setup menus (surface lock, power) are offered on a console or when pretending to be one.</summary>
        public static bool ShowEmbeddedSetupMenus => IsOnAConsole || PretendOnAConsole;

        /// <summary>Console hardware carries the embedded DSP network adapter.</summary>
        public static bool HasEmbeddedNetworkHardware => IsOnAConsole;

        /// <summary>Only console hardware runs the SNMP agent.</summary>
        public static bool SupportsSnmp => IsOnAConsole;

        /// <summary>
        /// Writes the current settings to <paramref name="filePath"/>, or to the standard file when
        /// it is null. A path naming the standard file is refused (ArgumentException).
        /// </summary>
        public static bool WriteGlobalSettingsToConfigurationFile(string filePath)
        {
            return filePath == null
                ? GlobalSettingsFile.WriteToStandardFile(settings)
                : GlobalSettingsFile.WriteToBackupFile(settings, filePath);
        }

        /// <summary>One line naming the program, machine, platform and runtime, written at the head of a trace.</summary>
        public static string GetSystemInformationString()
        {
            return string.Format("{0} on {1}: {2} ({3}/{4}), {5}, CLR {6}, {7}-bit, {8} processors",
                UtilsLib.ProcessUtil.ExecutableName,
                UtilsLib.ProcessUtil.MachineName,
                IsOnAConsole ? "Console" : PretendOnAConsole ? "PC pretending to be a console" : "PC",
                TalbeVik.ProcessUtil.HardwarePlatform,
                TalbeVik.ProcessUtil.SoftwarePlatform,
                UtilsLib.ProcessUtil.OSVersion,
                Environment.Version,
                Environment.Is64BitProcess ? 64 : 32,
                Environment.ProcessorCount);
        }

        /// <summary>The console image version from its version file; 0.0 (traced) when it can not be read.</summary>
        public static Version WindowsEmbeddedVersion(TraceSource traceSource)
        {
            try
            {
                foreach (var line in File.ReadAllLines(WindowsEmbeddedVersionFile))
                {
                    Version version;
                    if (Version.TryParse(line.Trim(), out version))
                    {
                        return version;
                    }
                }
                traceSource.TraceEvent(TraceEventType.Warning, 0, "No version in {0}", WindowsEmbeddedVersionFile);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Failed reading {0}: {1}", WindowsEmbeddedVersionFile, ex.Message);
            }
            return new Version(0, 0);
        }

        /// <summary>Loads <paramref name="fileName"/> into <paramref name="document"/>; false when it can not be read.</summary>
        public static bool GetXmlDocument(XmlDocument document, string fileName, bool reportErrors)
        {
            try
            {
                document.Load(fileName);
                return true;
            }
            catch (Exception ex)
            {
                if (reportErrors)
                {
                    Console.WriteLine("Error: failed reading XML file {0}: {1}", fileName, ex.Message);
                }
            }
            return false;
        }

        /// <summary>Saves <paramref name="document"/> to <paramref name="fileName"/>, creating its folder; false when it can not be written.</summary>
        public static bool PutXmlDocument(XmlDocument document, string fileName, bool reportErrors)
        {
            try
            {
                var folder = Path.GetDirectoryName(fileName);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                document.Save(fileName);
                return true;
            }
            catch (Exception ex)
            {
                if (reportErrors)
                {
                    Console.WriteLine("Error: failed writing XML file {0}: {1}", fileName, ex.Message);
                }
            }
            return false;
        }

        /// <summary>Prints a node and its children as indented XML on the console.</summary>
        public static void OutputCoding(XmlNode node)
        {
            if (node == null)
            {
                Console.WriteLine("(none)");
                return;
            }
            using (var writer = new XmlTextWriter(Console.Out) { Formatting = Formatting.Indented })
            {
                node.WriteTo(writer);
            }
            Console.WriteLine();
        }
    }
}
