/*
 * Provides console commands and file helpers for process-utility settings. GlobalSettingsFile
 * reads and writes GlobalSettings as XML under the system config directory. Read and write errors
 * are printed to the console rather than thrown: reads return null and writes return false. The
 * show commands list public static properties of two same-named ProcessUtil types. The write
 * command passes a null path when none is given.
 */
namespace TempestUtils
{
    using System;
    using System.IO;

    using PRIRORA.UtilsLib;
    using PRIRORA.TalbeVik;
    using PRIRORA.TempestUtils;
    using PRIRORA.CmdInterp;
    using PRIRORA.Diagnostics.Reflection;

    using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;


    internal static class GlobalSettingsFile
    {
        private const string configFileBaseName = "ProcessUtil";


        /// <summary>
        /// Set once in the static constructor, for example the config directory joined with
        /// "ProcessUtil.cfg".
        /// </summary>
        private static readonly string standardFilePath;

        static GlobalSettingsFile()
        {
            standardFilePath = Path.Combine(SystemFilePaths.ConfigFileDir, configFileBaseName + ".cfg");
        }


        /// <summary>
        /// Gets the standard global settings file.
        /// </summary>
        public static string StandardFilePath
        {
            get { return standardFilePath; }
        }

        /// <summary>
        /// Attempts to read global settings from the standard config file.
        /// </summary>
        /// <returns>The GlobalSettings object deserialized from the file, or null if the file does not exist or can not be read.</returns>
        public static GlobalSettings ReadFromStandardFile()
        {
            try
            {
                // A missing file is not an error: it falls through to return null without printing
                // anything.
                if (File.Exists(standardFilePath))
                {
                    return FileSerializableObject<GlobalSettings>.DeserializeViaXmlSerializer(standardFilePath);
                }
            }
            catch (Exception ex)
            {
                // Deserialization failures are swallowed after printing, so callers get the same
                // null as for a missing file.
                Console.WriteLine("Error: failed reading ProcessUtil development settings from file:\n{0}", ex);
            }

            return null;
        }

        public static bool WriteToStandardFile(GlobalSettings settings)
        {
            return WriteToFile(settings, standardFilePath);
        }


        public static bool WriteToBackupFile(GlobalSettings settings, string filePath)
        {
            // Both paths are expanded to full paths before comparing, so a relative path naming
            // the standard file is still rejected; the string comparison is case-sensitive.
            if (Path.GetFullPath(filePath) == Path.GetFullPath(GlobalSettingsFile.standardFilePath))
            {
                throw new ArgumentException("Specified backup file path is equivalent to the standard file path", "filePath");
            }

            return WriteToFile(settings, filePath);
        }

        private static bool WriteToFile(GlobalSettings settings, string filePath)
        {
            try
            {
                // Serialization exceptions are caught here, so both public write methods report
                // failure as false instead of throwing.
                FileSerializableObject<GlobalSettings>.SerializeViaXmlSerializer(settings, filePath);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: encountered exception writing global settings to {0}:\n{1}", filePath, ex);
            }

            return false;
        }

    }

    internal sealed class TempestUtilsShowCommand : ShowPublicStaticPropertiesCommand
    {
        public TempestUtilsShowCommand()
            : base("TempestUtilsShow", typeof(ProcessUtil))
        {
        }
    }

    /// <summary>
    /// Names the UtilsLib type in full because the ProcessUtil alias points at the TempestUtils
    /// type.
    /// </summary>
    internal sealed class UtilsLibShowCommand : ShowPublicStaticPropertiesCommand
    {
        public UtilsLibShowCommand()
            : base("UtilsLibShow", typeof(PRIRORA.UtilsLib.ProcessUtil))
        {
        }
    }

    internal sealed class WriteSettingsCommand
    {
        private const string filePathArgumentName = "filePath";

        public CmdBase Command
        {
            // Each read builds a new Cmd bound to Execute, with the file path as its only,
            // optional argument.
            get
            {
                return new Cmd("Write", string.Format("Writes configurable properties of {0}", typeof(PRIRORA.TempestUtils.ProcessUtil)),
                    Execute, new OptionalArgument(filePathArgumentName, "Optional path of the file to write to; omit to create/overwrite the standard config file."));
            }
        }

        private static void Execute(UserArgumentValues args)
        {
            string filePath;
            // An omitted argument leaves filePath null, and the message below then prints
            // "standard location".
            if (!args.GetValueForArgument(WriteSettingsCommand.filePathArgumentName, out filePath)) { filePath = null; }

            // ProcessUtil here is the alias for PRIRORA.TempestUtils.ProcessUtil.
            if (ProcessUtil.WriteGlobalSettingsToConfigurationFile(filePath))
            {
                Console.WriteLine("Successfully wrote global settings to file at {0}.", filePath ?? "standard location");
            }
            else
            {
                Console.WriteLine("ERROR: failed to write global settings to file.");
            }
        }
    }
}
