using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.SoftwareUpdate;
using PRIRORA.SystemStartSequencerClientLib;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using RalneRen.Platform;

namespace RalneRen.Platform
{
    /// <summary>
    /// Function to install new software on Control.
    /// </summary>
    internal sealed class PluginEditorPaneEditor : AssignerFunction
    {
        public PluginEditorPaneEditor()
            : base(
                "ControlSoftwareUpdate",
                AssignerRegularity.AsyncWriteOnly,
                0,
                0,
                DisplayAs.ProgressPopup,
                null,
                InputValidity.AcceptsNothing,
                OutputValidity.ProducesNothing,
                DisplayUnits.None,
                default(LedColourType),
                true)
        {
        }

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("ControlSoftwareUpdateFunction", SourceLevels.Information);

        /// <summary>
        /// Installer exit codes mapped to the text shown to the user; any other non-zero code is
        /// reported by number.
        /// </summary>
        private static readonly Dictionary<int, string> installerErrors = new Dictionary<int, string>
        {
            {
                100, "Cannot install on a non-embedded platform."
            },
            {
                101, "Unsupported Windows Embedded version."
            },
            {
                102, "Cannot install without administrator privileges."
            },
            {
                103, "Unable to configure firewall."
            }
        };

        public void ToggleLine(bool visible, string message, int percent)
        {
            SendToDisplays(new ProgressPopupValueEventArgs(visible, message, percent, null));
        }

        protected override void Input(ValueEventArgs e)
        {
            trace.TraceEvent(TraceEventType.Information, 0, "User requested software update.");

            // A background thread lets Input return at once and does not keep the process alive on
            // exit.
            var thread = new Thread(UpdateSoftwareThread)
            {
                IsBackground = true,
                Name = "Control Software Update"
            };
            ThreadManager.Add(thread);

            // Any event that is not a BoolValueEventArgs hides the finishing stage by default.
            var hideFinishingStage = (bool)((e as BoolValueEventArgs)?.BoolValue ?? true);
            thread.Start(hideFinishingStage);
        }

        /// <summary>
        /// Finds and installs a Control software update.
        /// </summary>
        private void UpdateSoftwareThread(object state)
        {
            ThreadManager.Add(null);
            string localUpdateFile = null;

            try
            {
                var hideFinishingStage = (bool)state;

                // Find any valid file with the current file format prefix.
                string updateFilePath;
                string updateFileName;
                if (!ControlStackPaneEditor.UnregisterConfig(out updateFilePath, out updateFileName))
                {
                    throw new SoftwareUpdateException("Could not find an update file.");
                }

                // Cleanup anything from a previous update attempt.
                Directory.GetFiles("C:\\PRIRORA\\", ControlStackPaneEditor.parentNames).ToList().ForEach(File.Delete);

                ToggleLine(true, "Copying update file", 10);

                localUpdateFile = Path.Combine("C:\\PRIRORA\\", updateFileName);
                File.Copy(updateFilePath, localUpdateFile);

                ToggleLine(true, "Verifying update file", 20);

                var version = string.Empty;
                // The local copy is verified, so the file checked is the one installed even if the
                // removable drive is pulled.
                ControlStackPaneEditor.ListEmulator(localUpdateFile, ref version);

                var runningVersion = ProcessUtil.ExecutableVersionInfo;
                // Versions are compared as strings against the running executable's FileVersion.
                if (runningVersion != null && runningVersion.FileVersion == version)
                {
                    throw new SoftwareUpdateException("Cannot update to the currently running version.");
                }

                trace.TraceEvent(TraceEventType.Information, 0, "Updating with software version " + version);

                ToggleLine(true, "Installing update " + version, 30);
                RunInstaller(localUpdateFile);

                // RunInstaller has already waited for the installer to exit; these pauses and
                // percentages only pace the popup.
                Thread.Sleep(5000);
                ToggleLine(true, "Installing update " + version, 70);
                Thread.Sleep(1000);
                ToggleLine(true, "Installing update " + version, 80);
                // The finally block deletes again; File.Delete does not throw when the file is
                // already gone.
                File.Delete(localUpdateFile);

                if (hideFinishingStage)
                {
                    // Hide the "Finishing update... 90%" stage and go straight to 100%.
                    ToggleLine(false, "Update finished", 100);
                }
                else
                {
                    ToggleLine(true, "Finishing update", 90);
                }

                Thread.Sleep(5000);

                // Run the installer's reboot hook.
                RunRebootScript(SystemFilePaths.WinEmbApplicationInstallRootDir + "v" + version + "\\RebootFromHere.cmd");

                // The reboot script tells SSC to exit and cleanly shutdown. We allow time for a message box should
                // SSC fail to launch.
                Thread.Sleep(10000);
                // Reached only if the reboot script started and exited with code 0.
                SystemStartSequencerClient.Instance.RequestExitAndShutdown();
            }
            catch (SoftwareUpdateException ex)
            {
                // SoftwareUpdateException messages are written for the user and shown in the
                // popup; other exceptions get a generic text and are logged in full.
                ToggleLine(false, "Update failed: " + ex.Message, 0);
                trace.TraceEvent(TraceEventType.Error, 0, "UpdateSoftwareThread failed with: {0}", new object[] { ex.Message });
            }
            catch (Exception ex2)
            {
                ToggleLine(false, "Update failed", 0);
                trace.TraceEvent(TraceEventType.Error, 0, "UpdateSoftwareThread failed with: {0}", new object[] { ex2 });
            }
            finally
            {
                // Cleanup errors are logged, not thrown, so they cannot replace the result already
                // shown.
                try
                {
                    if (localUpdateFile != null)
                    {
                        File.Delete(localUpdateFile);
                    }
                }
                catch (Exception arg2)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "UpdateSoftwareThread could not delete update file with: {0}", new object[] { arg2.Message });
                }
            }
        }

        /// <summary>
        /// Installs the given installer file to update Control.
        /// </summary>
        private static void RunInstaller(string installerPath)
        {
            // "/S" is passed as an argument to the installer to specify a silent installation.
            var workingDirectory = Path.GetDirectoryName(installerPath);
            // GetDirectoryName returns null for a root path; otherwise the installer runs from its
            // own folder.
            if (workingDirectory == null)
            {
                throw new SoftwareUpdateException("Missing directory name for installer.");
            }
            using (var process = new Process())
            {
                process.StartInfo.FileName = installerPath;
                process.StartInfo.Arguments = "/S";
                process.StartInfo.WorkingDirectory = workingDirectory;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                if (!process.Start())
                {
                    throw new SoftwareUpdateException("The installer did not begin successfully.");
                }
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    // Known codes get their message; others report the number, e.g. "Error code
                    // 5".
                    if (installerErrors.TryGetValue(process.ExitCode, out var errorMessage))
                    {
                        throw new SoftwareUpdateException("The installer did not complete successfully. " + errorMessage);
                    }
                    throw new SoftwareUpdateException(string.Format("The installer did not complete successfully. Error code {0}", process.ExitCode));
                }
            }
        }

        /// <summary>
        /// Assumed to point to a CMD script, this runs the script and waits for it to finish.
        /// </summary>
        private static void RunRebootScript(string scriptPath)
        {
            using (var process = new Process())
            {
                process.StartInfo.FileName = scriptPath;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                if (!process.Start())
                {
                    throw new SoftwareUpdateException("The reboot script did not begin successfully.");
                }
                process.WaitForExit();
                // A non-zero exit aborts before the shutdown request is made.
                if (process.ExitCode != 0)
                {
                    throw new SoftwareUpdateException(string.Format("The reboot script did not complete successfully. Error code {0}", process.ExitCode));
                }
            }
        }
    }
}
