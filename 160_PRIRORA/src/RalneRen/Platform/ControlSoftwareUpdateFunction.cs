using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.SoftwareUpdate;
using PRIRORA.SystemStartSequencerClientLib;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;

namespace RalneRen.Platform
{
    /// <summary>
    /// Installs an update file from removable media on request and reports progress in a popup. A
    /// successful run ends with a reboot script and an application exit.
    /// </summary>
    internal sealed class ControlSoftwareUpdateFunction : AssignerFunction
    {
        public ControlSoftwareUpdateFunction()
            : base("ControlSoftwareUpdate", AssignerRegularity.SystemStart, 0, 0, displayAs: DisplayAs.ProgressPopup)
        {
        }

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ControlSoftwareUpdateFunction", SourceLevels.Information);

        /// <summary>
        /// The directory must exist, because Directory.GetFiles throws when it does not.
        /// </summary>
        const string updateCopyDirectory = @"C:\PRIRORA\";

        public void GenerateUpdateProgress(bool updateInProgress, string message, int horizontalProgressPercentage)
        {
            SendToDisplays(new ProgressPopupValueEventArgs(updateInProgress, message, horizontalProgressPercentage));
        }

        /// <summary>
        /// Installer exit codes that have a user-facing message. Other non-zero codes are reported
        /// by number.
        /// </summary>
        static readonly Dictionary<int, string> _packageErrorMessages = new Dictionary<int, string>
        {
            {100, "Cannot install on a non-embedded platform."},
            {101, "Unsupported Windows Embedded version."},
            {102, "Cannot install without administrator privileges."},
            {103, "Unable to configure firewall."}
        };

        protected override void Input(ValueEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "User requested software update.");
            // The update runs on its own background thread, so Input returns at once and the
            // thread does not keep the process alive.
            Thread updateSoftwareThread = new Thread(UpdateSoftwareThread)
                                           {
                                               IsBackground = true,
                                               Name = "Control Software Update"
                                           };
            ThreadManager.Add(updateSoftwareThread);
           
            //The initial value:
            bool updateToLevel = true;

            //If it is a boolValue then try to acquire the value:
            var boolValueEventArgs = e as BoolValueEventArgs;
            // Any input that is not a bool keeps the default of true.
            if(boolValueEventArgs != null)
                updateToLevel = boolValueEventArgs.BoolValue;

            updateSoftwareThread.Start(updateToLevel);
        }

        /// <summary>
        /// Expects a boxed bool. SoftwareUpdateException messages reach the popup. Any other
        /// failure shows only "Update failed", with the details in the trace.
        /// </summary>
        void UpdateSoftwareThread(object obj)
        {
            ThreadManager.Add((string)null);
            string outFile = null;

            try
            {
                bool confirmUpdate = (bool) obj;

                string updateFile;
                string updateFilename;
                if (!SoftwareUpdateExtension.TryFindUpdateFile(out updateFile, out updateFilename))
                {
                    throw new SoftwareUpdateException("Could not find an update file.");
                }

                // Remove any pre-existing update files.
                Directory.GetFiles(updateCopyDirectory,
                                   SoftwareUpdateExtension.updateFileMask).ToList().ForEach(File.Delete);

                GenerateUpdateProgress(true, "Copying update file", 10);
                outFile = Path.Combine(updateCopyDirectory, updateFilename);
                // Matching files were cleared above because File.Copy without overwrite throws
                // when the target already exists.
                File.Copy(updateFile, outFile);

                GenerateUpdateProgress(true, "Verifying update file", 20);

                string updateVersion = string.Empty;
                // The copy is what gets verified, so the bytes checked are the bytes that are
                // installed.
                SoftwareUpdateExtension.VerifySoftwareUpdateFile(outFile, ref updateVersion);

                // check the version is different to the currently running one.
                FileVersionInfo currentVersionInfo = ProcessUtil.ExecutableVersionInfo;
                // When the running version is unknown, the same-version check is skipped.
                if (currentVersionInfo != null &&
                    currentVersionInfo.FileVersion == updateVersion)
                {
                    throw new SoftwareUpdateException("Cannot update to the currently running version.");
                }

                s_trace.TraceInformation("Updating with software version " + updateVersion);

                GenerateUpdateProgress(true, "Installing update " + updateVersion, 30);

                // Blocks until the installer exits, with no timeout. A non-zero exit code throws.
                InstallSoftwareUpdate(outFile);

                Thread.Sleep(5000);

                GenerateUpdateProgress(true, "Installing update " + updateVersion, 70);

                Thread.Sleep(1000);

                GenerateUpdateProgress(true, "Installing update " + updateVersion, 80);
                // Deleting again in finally does no harm, since File.Delete does not throw for a
                // missing file.
                File.Delete(outFile);

                // True closes the popup at 100%. False leaves it showing at 90%.
                if (confirmUpdate)
                {
                    // Final notification
                    GenerateUpdateProgress(false, "Update finished", 100);
                }
                else
                {
                    GenerateUpdateProgress(true, "Finishing update", 90);
                }

                Thread.Sleep(5000);

                // Execute reboot script
                TriggerReboot(SystemFilePaths.WinEmbApplicationInstallRootDir + "v" + updateVersion + "\\RebootFromHere.cmd");

                Thread.Sleep(10000);

                // Exit the application now!
                SystemStartSequencerClient.Instance.RequestExitAndShutdown();
            }
            catch (SoftwareUpdateException ex)
            {
                GenerateUpdateProgress(false, "Update failed: " + ex.Message, 0);
                s_trace.TraceEvent(TraceEventType.Error, 0, "UpdateSoftwareThread failed with: {0}", ex.Message);
            }
            catch (Exception ex)
            {
                GenerateUpdateProgress(false, "Update failed", 0);
                s_trace.TraceEvent(TraceEventType.Error, 0, "UpdateSoftwareThread failed with: {0}", ex);
            }
            finally
            {
                try
                {
                    // Null when the failure happened before the copy.
                    if (outFile != null)
                        File.Delete(outFile);
                }
                catch (Exception ex)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "UpdateSoftwareThread could not delete update file with: {0}", ex.Message);
                }
            }
        }

        static void InstallSoftwareUpdate(string installerFileName)
        {
            string workingDirectory = Path.GetDirectoryName(installerFileName);

            // GetDirectoryName returns null for a root path.
            if (workingDirectory == null)
                throw new SoftwareUpdateException("Missing directory name for installer.");

            using (Process installerProcess = new Process())
            {
                installerProcess.StartInfo.FileName = installerFileName;
                installerProcess.StartInfo.Arguments = "/S";
                installerProcess.StartInfo.WorkingDirectory = workingDirectory;

                installerProcess.StartInfo.UseShellExecute = false;
                installerProcess.StartInfo.CreateNoWindow = true;
                if (!installerProcess.Start())
                {
                    throw new SoftwareUpdateException("The installer did not begin successfully.");
                }
                installerProcess.WaitForExit();

                if (installerProcess.ExitCode != 0)
                {
                    string errorMessage;
                    if (_packageErrorMessages.TryGetValue(installerProcess.ExitCode, out errorMessage))
                    {
                        throw new SoftwareUpdateException("The installer did not complete successfully. " + errorMessage);
                    }
                    else
                    {
                        throw new SoftwareUpdateException(
                            string.Format("The installer did not complete successfully. Error code {0}", installerProcess.ExitCode));
                    }
                }
            }
        }

        static void TriggerReboot(string filename)
        {
            using (Process rebootProcess = new Process())
            {
                rebootProcess.StartInfo.FileName = filename;
                rebootProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                if (!rebootProcess.Start())
                {
                    throw new SoftwareUpdateException("The reboot script did not begin successfully.");
                }
                rebootProcess.WaitForExit();

                if (rebootProcess.ExitCode != 0)
                {
                    throw new SoftwareUpdateException(
                        string.Format("The reboot script did not complete successfully. Error code {0}", rebootProcess.ExitCode));
                }
            }
        }
    }
}
