using System;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using RalneRen.Platform;
using PRIRORA.RalneRen.Platform.SoftwareUpdate;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.UtilsLib;

namespace PRIRORA.RalneRen.Platform.SoftwareUpdate
{
    /// <summary>
    /// Publishes one version row: the running version, the version of any update file found on
    /// removable media, a status, and whether the update button is enabled. The row is refreshed at
    /// start, when initialisation ends, and on every disk add or removal.
    /// </summary>
    public sealed class ControlSoftwareVersionListFunction : AssignerFunction
    {
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ControlSoftwareVersionListFunction", SourceLevels.Information);

        public ControlSoftwareVersionListFunction()
            : base("ControlSoftwareVersionData", AssignerRegularity.SystemStart, 0, 0, displayAs: DisplayAs.InformationList, inputValid: InputValidity.PositiveButton,
                   initialValue: null)
        {
            // The first refresh starts before the disk handlers are attached. Every refresh runs
            // on the thread pool, so callers never wait for it.
            RefreshSendInformationToDisplays();

            FileSystemFuncs.DiskMgr.DiskAddHandler += DiskAdded;
            FileSystemFuncs.DiskMgr.DiskRemHandler += DiskRemoved;
            LifetimeManagement.OnEndInit += LifetimeManagement_OnEndInit;
        }

        string selectedVersionDataName = "Control Software";

        /// <summary>
        ///     Set the name of the version data to include in the information list.
        /// </summary>
        public void SetVersionDataName(string versionDataName)
        {
            selectedVersionDataName = versionDataName;
            RefreshSendInformationToDisplays();
        }

        /// <summary>
        /// Handles onEndInit event from the <see cref="LifetimeManagement"/> classs.
        /// </summary> 
        private void LifetimeManagement_OnEndInit(object sender, System.EventArgs e)
        {
            RefreshSendInformationToDisplays();
        }

        readonly Mutex isRunningMutex = new Mutex();

        /// <summary>
        /// Input has no effect on this function.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
        }

        void RefreshSendInformationToDisplays()
        {
            Task.Run(SendInformationToDisplays);
        }

        void DiskAdded(string drive)
        {
            RefreshSendInformationToDisplays();
        }

        void DiskRemoved(string drive)
        {
            RefreshSendInformationToDisplays();
        }

        /// <summary>
        ///     Called at SystemStart and every time a disk is added/removed.
        /// </summary>
        void SendInformationToDisplays()
        {
            bool noLock = false;
            try
            {
                ThreadManager.AddAndSetDebugName("ControlSoftwareVersionListFunction.SendInformationToDisplays");

                try
                {
                    // Zero timeout: a refresh that finds another one in progress is skipped, not
                    // queued. The mutex is released in the finally below, on the same thread,
                    // because a Mutex must be released by the thread that owns it.
                    noLock = isRunningMutex.WaitOne(0);
                }
                catch (AbandonedMutexException)
                {
                    // So we have the mutex even though the thread holding it has been killed! It does indeed happen, so deal with it as best we can.
                    noLock = true;
                }

                if (!noLock)
                {
                    s_trace.TraceInformation("Another refresh is already in progress.");
                    return;
                }

                var currentVersion = ProcessUtil.ExecutableFileVersion;

                // Without a current version nothing else is checked, and the row only shows the
                // error.
                if (string.IsNullOrEmpty(currentVersion))
                {
                    SendToDisplays(new VersionListValueEventArgs(
                                       new[]
                                       {
                                           new VersionData(selectedVersionDataName, string.Empty, string.Empty, "Error: No current version", false, "Update")
                                       }));
                    return;
                }

                string updateVersion = string.Empty;
                // Removable drives are not scanned while the application is initialising. The
                // refresh raised when initialisation ends fills in the update version.
                if (!LifetimeManagement.ApplicationIsInitialising)
                {
                    if (SoftwareUpdateExtension.TryFindUpdateFile(out string updateFile, out string updateFilename))
                    {
                        s_trace.TraceInformation("Found potential update file " + updateFile);

                        try
                        {
                            SendToDisplays(new VersionListValueEventArgs(
                                               new[]
                                               {
                                                   new VersionData(selectedVersionDataName, currentVersion, string.Empty, "Verifying update file", false, "Update")
                                               }));
                            SoftwareUpdateExtension.VerifySoftwareUpdateFile(updateFile, ref updateVersion);
                            s_trace.TraceInformation("Verified update file with version " + updateVersion);
                        }
                        catch (SoftwareUpdateException ex)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, "Update file verification failed with: " + ex.Message);
                            // Verification can set the version from the file name before it fails,
                            // so the version is cleared here and the row reports no valid file.
                            updateVersion = string.Empty;
                        }
                        catch (Exception ex)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, "Update file verification failed with: {0}", ex);
                            updateVersion = string.Empty;
                        }
                    }
                }

                // Status precedence: no update version first, then equal versions, then ready to
                // update.
                string status = "Press and hold button to start update";
                if (string.IsNullOrEmpty(updateVersion))
                    status = "No valid update file found";
                else if (currentVersion == updateVersion)
                    status = "Up to date";

                // The button is enabled only when the update version is non-blank, differs from
                // the current version, and the platform is Windows Embedded.
                bool canInvokeUpdate = !string.IsNullOrWhiteSpace(updateVersion) && updateVersion != currentVersion &&
                                       PRIRORA.UtilsLib.Platform.ProcessUtil.IsRunningOnWindowsEmbedded;

                var versionData = new VersionData(selectedVersionDataName, currentVersion, updateVersion, status, canInvokeUpdate, "Update");
                SendToDisplays(new VersionListValueEventArgs(new[] {versionData}));
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "SendInformationToDisplays failed with: {0}", ex);
            }
            finally
            {
                // Released only when it was acquired here, including the abandoned case. Releasing
                // a mutex this thread does not own throws.
                if (noLock)
                    isRunningMutex.ReleaseMutex();

                ThreadManager.ClearDebugName();
            }
        }
    }

}
