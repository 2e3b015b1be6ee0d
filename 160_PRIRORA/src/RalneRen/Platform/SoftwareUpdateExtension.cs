using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.SoftwareUpdate;
using PRIRORA.SystemStartSequencerClientLib;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

namespace RalneRen.Platform
{
    /// <summary>
    /// Locates, verifies and validates update files, and adds the SoftwareUpdate
    /// UseFileVerification command.
    /// </summary>
    internal sealed class SoftwareUpdateExtension
    {
        internal SoftwareUpdateExtension()
        {
            new ControlSoftwareUpdateFunction();
            installationInformationFunctionList = new ControlSoftwareVersionListFunction();
            FindInterpreterCommands();
        }

        /// <summary>
        ///     Sets the name of the version data shown in the information list.
        /// </summary>
        public void StartUpdateWithVersionData(string versionData)
        {
            installationInformationFunctionList.SetVersionDataName(versionData);
        }

        void FindInterpreterCommands()
        {
            Singleton<Interp>.Instance.FindOrAddLevel("SoftwareUpdate").AddCmd(
                new Cmd("UseFileVerification", "Whether to use update file verification before installing updates.",
                        SetUseFileVerification,
                        new OptionalArgument("UseVerification", "Whether verification should be used.")));
        }

        /// <summary>
        /// Without the argument, the command only prints the current setting. The flag is static,
        /// so it applies to every later verification until the process restarts.
        /// </summary>
        void SetUseFileVerification(UserArgumentValues listOfArgumentValues)
        {
            bool useVerification;
            if (listOfArgumentValues.GetBoolValueForArgument("UseVerification", out useVerification))
            {
                useSoftwareUpdateFileVerification = useVerification;
                s_trace.TraceInformation(string.Format("User set use software update file verification to {0}", useSoftwareUpdateFileVerification));
            }
            Console.WriteLine(string.Format("Use software update file verification: {0}", useSoftwareUpdateFileVerification));
        }

       
        /// <summary>
        /// Searches only the root of removable drives that are ready, and returns the first match.
        /// Any exception gives false. Both outputs stay null on failure.
        /// </summary>
        internal static bool TryFindUpdateFile(out string updateFile, out string updateFilename)
        {
            updateFilename = null;
            updateFile = null;

            try
            {
                foreach (var directory in DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Removable && d.IsReady))
                {
                    updateFile = Directory.GetFiles(directory.Name, updateFileMask).FirstOrDefault();
                    if (updateFile != null)
                        break;
                }
            }
            catch (Exception)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(updateFile))
                return false;

            updateFilename = Path.GetFileName(updateFile);
            if (string.IsNullOrWhiteSpace(updateFilename))
                return false; 

            return true;
        }

        internal static void VerifySoftwareUpdateFile(string fullFileName, ref string version)
        {
            var fileWithoutExtension = Path.GetFileNameWithoutExtension(fullFileName);

            if (fileWithoutExtension.StartsWith(fileNameStart))
                version = fileWithoutExtension.Substring(fileNameStart.Length);

            if (!useSoftwareUpdateFileVerification)
            {
                s_trace.TraceInformation("File verification is disabled. Using version number from: " + fullFileName);
            }
            else if (Options.Options.IsLiveFamily && version.Equals("4.7.31.34111"))
            {
                // For this one version on the live family, the file's MD5 is compared with the
                // fixed hash below and the sign tool is not run.
                var md5OfLivePro200Rc = new byte[]
                {0x17, 0xF0, 0xC2, 0xE4, 0x98, 0x64, 0xF6, 0xFA, 0x5B, 0xCF, 0xCB, 0x9A, 0x75, 0x9D, 0xA2, 0xEB};
                using (var md5 = MD5.Create())
                {
                    using (var stream = File.OpenRead(fullFileName))
                    {
                        var hash = md5.ComputeHash(stream);
                        if (hash.Zip(md5OfLivePro200Rc, (b1, b2) => new {b1, b2}).Any(p => p.b1 != p.b2))
                        {
                            throw new SoftwareUpdateException("Failed to verify the update file.");
                        }
                    }
                }
            }
            else
            {
                var signToolPath = @"C:\PRIRORA\Utils\signtool.exe";
                if (!File.Exists(signToolPath))
                {
                    throw new SoftwareUpdateException("Could not find file verification tool.");
                }

                string output;
                using (Process signToolProcess = new Process())
                {
                    signToolProcess.StartInfo.FileName = signToolPath;

                    signToolProcess.StartInfo.Arguments = "verify /pa /v /d \"" + fullFileName + "\"";
                    signToolProcess.StartInfo.WorkingDirectory = ProcessUtil.ExecutableDirectory;

                    signToolProcess.StartInfo.UseShellExecute = false;
                    signToolProcess.StartInfo.RedirectStandardOutput = true;
                    signToolProcess.StartInfo.CreateNoWindow = true;
                    if (!signToolProcess.Start())
                    {
                        throw new SoftwareUpdateException("The verification tool did not begin successfully.");
                    }

                    // The output is read completely before WaitForExit, so a full output pipe
                    // cannot block the tool.
                    output = signToolProcess.StandardOutput.ReadToEnd();

                    signToolProcess.WaitForExit();

                    // A non-zero exit means the signature did not verify, and no output is parsed.
                    if (signToolProcess.ExitCode != 0)
                    {
                        throw new SoftwareUpdateException("Failed to verify the update file.");
                    }
                }

                {
                    bool descriptionFound = false;
                    using (var reader = new StringReader(output))
                    {
                        string line;
                        // Stops at the first line that holds a matching description.
                        while ((line = reader.ReadLine()) != null && descriptionFound == false)
                        {
                            ParseVerificationOutput(line, ref descriptionFound, ref version);
                        }
                    }

                    if (descriptionFound == false)
                    {
                        throw new SoftwareUpdateException("Unrecognised update file description.");
                    }
                }
            }

            ValidateVersion(version);
        }


        private static void ParseVerificationOutput(string line, ref bool descriptionFound, ref string version)
        {
            if (line.StartsWith("Description:"))
            {
                var descriptionText = line.Substring("Description:".Length).Trim();
                var descriptionStartIndex = descriptionText.IndexOf(descriptionStart, StringComparison.Ordinal);
                if (descriptionStartIndex >= 0)
                {
                    descriptionFound = true;
                    version = descriptionText.Substring(descriptionStartIndex + descriptionStart.Length).Trim();
                }
            }
        }

        private static void ValidateVersion(string version)
        {
            if (string.IsNullOrWhiteSpace(version))
            {
                throw new SoftwareUpdateException("Unknown update file version.");
            }

            // Requires exactly four dot-separated unsigned integers, so "1.2.3" and "1.2.3.x"
            // fail. Empty parts are dropped, so "1.2..3.4" passes.
            string[] split = version.Split(new[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
            if (split.Length != 4 || split.Any(v => !uint.TryParse(v, out var _)))
            {
                throw new SoftwareUpdateException("Unrecognised update file version: " + version);
            }
        }

        static SeverityTraceSource s_trace = new SeverityTraceSource("ControlSoftwareUpdater", SourceLevels.Information);

        // The known update file name and file description prefixes, used for locating software update file version numbers
        static readonly string fileNameStart;
        static readonly string descriptionStart;
        internal static readonly string updateFileMask;
        const string liveFileNameStart = "PRIRORA_TempestLive_Console_v";
        const string liveDescriptionStart = "PRIRORA Live Console v";
        const string broadcastFileNameStart = "PRIRORA_TempestBroadcast_Console_v";
        const string broadcastDescriptionStart = "PRIRORA System T Console v";


        //Master flag to control if verification is performed before update.
        private static bool useSoftwareUpdateFileVerification = true;
        static ControlSoftwareVersionListFunction installationInformationFunctionList;

        /// <summary>
        /// Chooses the file name and description prefixes by product family. The live mask is
        /// "PRIRORA_TempestLive_Console_v*.exe". When neither family applies, the prefixes stay
        /// null and the mask becomes "*.exe".
        /// </summary>
        static SoftwareUpdateExtension()
        {
            if (Options.Options.IsLiveFamily)
            {
                fileNameStart = liveFileNameStart;
                descriptionStart = liveDescriptionStart;
            }
            else if (Options.Options.IsBroadcastFamily)
            {
                fileNameStart = broadcastFileNameStart;
                descriptionStart = broadcastDescriptionStart;
            }
            else
            {
                PriroraAssert.Assert(false, "Unknown product family.");
            }

            updateFileMask = fileNameStart + "*.exe";
        }
    }

}
