using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.SoftwareUpdate;
using PRIRORA.UtilsLib;

namespace RalneRen.Platform
{
    /// <summary>
    /// Plugin to manage the local control software version.
    /// </summary>
    internal class ControlStackPaneEditor
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("ControlSoftwareUpdater", SourceLevels.Information);

        private static readonly string fileNamePrefix;

        private static readonly string descriptionPrefix;

        internal static readonly string parentNames;

        // Tempest live console strings.
        private const string liveFileNamePrefix = "PRIRORA_TempestLive_Console_v";

        private const string liveDescriptionPrefix = "PRIRORA Live Console v";

        // Tempest broadcast console strings.
        private const string broadcastFileNamePrefix = "PRIRORA_TempestBroadcast_Console_v";

        private const string broadcastDescriptionPrefix = "PRIRORA System T Console v";

        private static bool useFileVerification = true;

        private static ControlSoftwareVersionListFunction versionListFunction;

        /// <summary>
        /// Live is tested before broadcast, so the live strings win if both family flags are set.
        /// </summary>
        static ControlStackPaneEditor()
        {
            if (Options.Options.IsLiveFamily)
            {
                fileNamePrefix = liveFileNamePrefix;
                descriptionPrefix = liveDescriptionPrefix;
            }
            else if (Options.Options.IsBroadcastFamily)
            {
                fileNamePrefix = broadcastFileNamePrefix;
                descriptionPrefix = broadcastDescriptionPrefix;
            }
            else
            {
                PriroraAssert.Assert(false, "Unknown product family.");
            }

            // Search pattern for update files, e.g. "PRIRORA_TempestLive_Console_v*.exe" on a
            // live-family product.
            parentNames = fileNamePrefix + "*.exe";
        }

        internal ControlStackPaneEditor()
        {
            new PluginEditorPaneEditor();
            // versionListFunction is static and replaced by every new instance, so ViewMemory
            // always acts on the most recently constructed one.
            versionListFunction = new ControlSoftwareVersionListFunction();
            AddCommands();
        }

        /// <summary>
        /// Requires an instance to have been constructed first; before that versionListFunction is
        /// null.
        /// </summary>
        public void ViewMemory(string displayPath)
        {
            versionListFunction.SetVersionDataName(displayPath);
        }

        private void AddCommands()
        {
            // The argument is optional so the same command can either change the setting or just
            // report it.
            Singleton<Interp>.Instance.FindOrAddLevel("SoftwareUpdate").AddCmd(
                new Cmd("UseFileVerification", 
                    "Whether to use update file verification before installing updates.",
                    UseFileVerification,
                    new OptionalArgument("UseVerification", "Whether verification should be used.")));
        }

        private void UseFileVerification(UserArgumentValues args)
        {
            // The flag changes only when the argument yields a bool; the current value is printed
            // either way.
            if (args.GetBoolValueForArgument("UseVerification", out var useVerification))
            {
                useFileVerification = useVerification;
                trace.TraceInformation(string.Format("User set use software update file verification to {0}", useFileVerification));
            }
            Console.WriteLine(string.Format("Use software update file verification: {0}", useFileVerification));
        }

        /// <summary>
        /// Find the first update file available on a removable drive.
        /// </summary>
        internal static bool UnregisterConfig(out string filePath, out string fileName)
        {
            // Drives are taken in GetDrives order, and the first matching file on the first drive
            // that has one wins.
            fileName = null;
            filePath = null;

            try
            {
                // Find removable drives
                var drives = DriveInfo.GetDrives();
                // Drives that are not ready, such as an empty card reader, are skipped because
                // listing their files would throw.
                var removableDrives = drives.Where(f => f.DriveType == DriveType.Removable && f.IsReady);
                foreach (var driveInfo in removableDrives)
                {
                    // Only the drive root is searched, not subfolders, and which match comes first
                    // follows the order GetFiles returns.
                    filePath = Directory.GetFiles(driveInfo.Name, parentNames).FirstOrDefault();
                    if (filePath != null)
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
                // Any I/O or access error during the search is reported as no file found rather
                // than thrown.
                return false;
            }

            if (string.IsNullOrWhiteSpace(filePath))
            {
                return false;
            }

            // Get the file name from the path.
            fileName = Path.GetFileName(filePath);
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Attempts to verify an update file.
        /// </summary>
        internal static void ListEmulator(string updateFilePath, ref string version)
        {
            // The file name gives the first version guess, e.g.
            // "PRIRORA_TempestLive_Console_v4.7.31.34111.exe" gives "4.7.31.34111"; without the
            // prefix the caller's value is kept.
            var fileName = Path.GetFileNameWithoutExtension(updateFilePath);
            if (fileName.StartsWith(fileNamePrefix))
            {
                version = fileName.Substring(fileNamePrefix.Length);
            }

            // With verification off, the file-name version is used as is but must still pass
            // ValidateVersion.
            if (!useFileVerification)
            {
                trace.TraceInformation("File verification is disabled. Using version number from: " + updateFilePath);
            }
            else if (Options.Options.IsLiveFamily && version.Equals("4.7.31.34111"))
            {
                // stash an inlined md5 suitable for 4.7 update discs that don't have a properly signed installer
                byte[] md5 = { 0x17, 0xF0, 0xC2, 0xE4, 0x98, 0x64, 0xF6, 0xFA, 0x5B, 0xCF, 0xCB, 0x9A, 0x75, 0x9D, 0xA2, 0xEB };
                // The computed hash must match the stored one byte for byte; both are 16 bytes, so
                // Zip compares every byte.
                using (var md5Instance = MD5.Create())
                {
                    using (var stream = File.OpenRead(updateFilePath))
                    {
                        var hash = md5Instance.ComputeHash(stream);
                        var pairs = hash.Zip(md5, (b1, b2) => new
                        {
                            b1, 
                            b2
                        });
                        foreach (var pair in pairs)
                        {
                            if (pair.b1 != pair.b2)
                            {
                                throw new SoftwareUpdateException("Failed to verify the update file.");
                            }
                        }
                    }
                }
            }
            else
            {
                // Use tools from \Utils directory since this is the highest level independent location available.
                if (!File.Exists("C:\\PRIRORA\\Utils\\signtool.exe"))
                {
                    throw new SoftwareUpdateException("Could not find file verification tool.");
                }

                string value;
                using (var process = new Process())
                {
                    process.StartInfo.FileName = "C:\\PRIRORA\\Utils\\signtool.exe";
                    // The path is quoted so spaces survive; /d makes signtool print the
                    // description that the version is read from below.
                    process.StartInfo.Arguments = "verify /pa /v /d \"" + updateFilePath + "\"";
                    process.StartInfo.WorkingDirectory = ProcessUtil.ExecutableDirectory;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.CreateNoWindow = true;
                    if (!process.Start())
                    {
                        throw new SoftwareUpdateException("The verification tool did not begin successfully.");
                    }

                    // Output is read to the end before WaitForExit, since waiting first can block
                    // once the output pipe fills.
                    value = process.StandardOutput.ReadToEnd();

                    process.WaitForExit();
                    // A non-zero exit means the signature did not verify.
                    if (process.ExitCode != 0)
                    {
                        throw new SoftwareUpdateException("Failed to verify the update file.");
                    }
                }

                // Scanning stops at the first line that yields a version, which replaces the
                // file-name version; no such line throws.
                var flag = false;
                using (var stringReader = new StringReader(value))
                {
                    string value2;
                    while ((value2 = stringReader.ReadLine()) != null && !flag)
                    {
                        ParseDescriptionLine(value2, ref flag, ref version);
                    }
                    if (!flag)
                    {
                        throw new SoftwareUpdateException("Unrecognised update file description.");
                    }
                }
            }

            ValidateVersion(version);
        }

        /// <summary>
        /// Only "Description:" lines count, and the version is whatever follows descriptionPrefix,
        /// e.g. "Description: PRIRORA Live Console v4.7.31.34111" gives "4.7.31.34111".
        /// </summary>
        private static void ParseDescriptionLine(string line, ref bool found, ref string version)
        {
            if (!line.StartsWith("Description:"))
            {
                return;
            }
            var value = line.Substring("Description:".Length).Trim();
            var num = value.IndexOf(descriptionPrefix, StringComparison.Ordinal);
            if (num < 0)
            {
                return;
            }
            found = true;
            version = value.Substring(num + descriptionPrefix.Length).Trim();
        }

        /// <summary>
        /// Accepts exactly four dot-separated unsigned integers such as "4.7.31.34111". Empty parts
        /// are dropped before counting, and a part above 4294967295 fails.
        /// </summary>
        private static void ValidateVersion(string version)
        {
            if (string.IsNullOrWhiteSpace(version))
            {
                throw new SoftwareUpdateException("Unknown update file version.");
            }
            var source = version.Split(new[]
            {
                '.'
            }, StringSplitOptions.RemoveEmptyEntries);
            if (source.Length != 4 || source.Any(node => !uint.TryParse(node, out var num)))
            {
                throw new SoftwareUpdateException("Unrecognised update file version: " + version);
            }
        }
    }
}
