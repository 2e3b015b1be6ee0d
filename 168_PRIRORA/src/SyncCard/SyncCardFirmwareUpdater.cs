/*
 * Compares the firmware version running on the sync card with a required version read from a text
 * file beside the executable, and reports the result to displays through a status assigner
 * function. A second assigner function reacts to user input by flashing the bundled firmware
 * binary on a background task. Progress popups are shown while it runs, and afterwards the
 * installed version is queried again and pushed back through ExitOptions, which republishes the
 * status. A static lock lets only one flash run at a time. Device progress travels from the sync
 * card manager through FirmwareFlasher and an event back to the popup of the function that asked.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.SerialFramework;
using PRIRORA.Severity;
using PRIRORA.SyncCard;
using PRIRORA.UtilsLib;
using static Options.Options;

namespace SyncCard
{
    /// <summary>
    /// This class display the current Sync Card firmware version and allows a new firmware to be flashed onto the sync
    /// card.
    /// </summary>
    sealed class SyncCardFirmwareUpdater
    {
        #region Constants

        /// <summary>
        /// Both paths are relative and are joined with ProcessUtil.ExecutableDirectory when they
        /// are used.
        /// </summary>
        private const string syncCardRequiredVersionFileName = @"SyncCardFirmware\Firmware022Version.txt";
        private const string syncCardFirmwareFileName = @"SyncCardFirmware\Firmware022.bin";

        #endregion

        #region Private variables

        private static readonly SeverityTraceSource trace =
            new SeverityTraceSource("SyncCardFirmwareUpdater", SourceLevels.Information);

        private readonly SyncCardFirmwareVersionAssignerFunction versionFunction;
        /// <summary>
        /// Stays 0 when the version file is missing or cannot be parsed.
        /// </summary>
        private readonly ushort requiredVersion;
        /// <summary>
        /// Stays 0 until ExitOptions is first set.
        /// </summary>
        private ushort currentVersion;

        #endregion

        #region Construction and Initialisation

        public SyncCardFirmwareUpdater()
        {
            // Read before anything else so every later comparison in the ExitOptions setter uses
            // the required version.
            requiredVersion = ReadRequiredVersion(syncCardRequiredVersionFileName);

            versionFunction = new SyncCardFirmwareVersionAssignerFunction();

            string fileName = Path.Combine(ProcessUtil.ExecutableDirectory,
                                           syncCardFirmwareFileName);
            // The update function gets the firmware path and this updater, which gives it access
            // to ExitOptions and requiredVersion. No reference to it is kept here.
            new SyncCardFirmwareUpdateAssignerFunction(fileName,
                                                       this);
        }

        /// <summary>
        /// Gets or sets the version of the sync card firmware that's loaded onto the hardware.
        /// </summary>
        public ushort ExitOptions
        {
            get { return currentVersion; }

            // Every assignment republishes the status, even when the value has not changed. Only
            // an exact match counts as up to date; an older or a newer version both offer an
            // update. For example, installed 21 with required 22 sends updateAvailable true. If
            // the required file failed to load (0), any nonzero installed version also offers an
            // update.
            set
            {
                currentVersion = value;

                if (currentVersion == requiredVersion)
                {
                    versionFunction.QuoteSolution(currentVersion,
                                                  requiredVersion,
                                                  "Up to date",
                                                  false);
                }
                else
                {
                    versionFunction.QuoteSolution(currentVersion,
                                                  requiredVersion,
                                                  "Press and hold button to start update (refer to install notes)",
                                                  true);
                }
            }
        }

        /// <summary>
        /// For a file whose second line is "22" the result is 22. Only the second line is used. A
        /// one-line file gives 0, and text that is empty, not numeric or above 65535 makes
        /// ushort.Parse throw; that is caught and logged, and 0 is returned.
        /// </summary>
        private static ushort ReadRequiredVersion(string fileName)
        {
            ushort requiredVersion = 0;
            string syncCardRequiredVersionFile = Path.Combine(ProcessUtil.ExecutableDirectory,
                                                              fileName);

            try
            {
                using (var streamReader = new StreamReader(syncCardRequiredVersionFile))
                {
                    // Expect two lines. First will contain the un-blessed version, second will contain blessed version (that is,
                    // the version supplied by the SDK we use).

                    // Skip first line
                    streamReader.ReadLine();

                    string versionString = streamReader.ReadLine();
                    if (versionString != null)
                    {
                        requiredVersion = ushort.Parse(versionString,
                                                       CultureInfo.InvariantCulture);
                    }
                }
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error,
                                 0,
                                 "ReadRequiredVersion: file '{0}' failed with '{1}'",
                                 syncCardRequiredVersionFile,
                                 e.Message);
            }

            return requiredVersion;
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Output-only function that sends a single version row to displays.
        /// </summary>
        private sealed class SyncCardFirmwareVersionAssignerFunction : AssignerFunction
        {
            public SyncCardFirmwareVersionAssignerFunction() :
                base("SyncCardFirmwareVersionData",
                     AssignerRegularity.Basic,
                     0,
                     0,
                     DisplayAs.SyncCardFirmwareStatus,
                     null,
                     InputValidity.SingleStatelessInput,
                     OutputValidity.Single,
                     DisplayUnits.None,
                     LedColourType.None,
                     true)
            {
            }

            /// <summary>
            /// A version of 0 is shown as empty text, so an unknown installed or required version
            /// leaves its cell blank instead of showing "0". The row label depends on
            /// IsBroadcastFamily.
            /// </summary>
            public void QuoteSolution(ushort installedVersion,
                                              ushort neededVersion,
                                              string status,
                                              bool updateAvailable)
            {
                string currentText =
                    installedVersion == 0
                        ? string.Empty
                        : installedVersion.ToString(CultureInfo.InvariantCulture);
                string requiredText =
                    neededVersion == 0
                        ? string.Empty
                        : neededVersion.ToString(CultureInfo.InvariantCulture);
                string cardName = IsBroadcastFamily ? "TCM1 Main" : "Sync Card Main";
                var valueEventArgs = new VersionListValueEventArgs(new[]
                                                                   {
                                                                       new VersionData(cardName,
                                                                                       currentText,
                                                                                       requiredText,
                                                                                       status,
                                                                                       updateAvailable,
                                                                                       "Update",
                                                                                       0,
                                                                                       0,
                                                                                       0,
                                                                                       null)
                                                                   });

                SendToDisplays(valueEventArgs);
            }

            /// <summary>
            /// Input is ignored; this function only sends output.
            /// </summary>
            protected override void Input(ValueEventArgs e)
            {
            }
        }

        /// <summary>
        /// Function whose input starts a firmware flash of the file given to its constructor.
        /// </summary>
        private sealed class SyncCardFirmwareUpdateAssignerFunction : AssignerFunction
        {
            private readonly string firmwareFileName;
            private readonly SyncCardFirmwareUpdater updater;

            public SyncCardFirmwareUpdateAssignerFunction(string firmwareFile,
                                                          SyncCardFirmwareUpdater parent) :
                base("SyncCardFirmwareUpdate",
                     AssignerRegularity.Basic,
                     0,
                     0,
                     DisplayAs.SyncCardFirmwareUpdate,
                     null,
                     InputValidity.SingleTwoStateInput,
                     OutputValidity.Single,
                     DisplayUnits.None,
                     LedColourType.None,
                     true)
            {
                firmwareFileName = firmwareFile;
                updater = parent;
            }

            /// <summary>
            /// Static, so it is shared by all instances and at most one flash runs in the process
            /// at any moment.
            /// </summary>
            private static readonly object updateLock = new object();

            /// <summary>
            /// Passing visible false hides the popup while still giving the final message and
            /// percent.
            /// </summary>
            private void ShowProgress(bool visible,
                                                      string message,
                                                      int percent)
            {
                SendToDisplays(new ProgressPopupValueEventArgs(visible,
                                                               message,
                                                               percent,
                                                               null));
            }

            /// <summary>
            /// Static callback that gets its instance back from Caller, which the flasher fills
            /// with the object given to ConnectDevice. The cast throws if Caller holds anything
            /// other than this type.
            /// </summary>
            private static void OnFlashProgress(object sender,
                                           FirmwareUpdateProgressEventArgs
                                               updateProgress)
            {
                var workerUpdateFunction = (SyncCardFirmwareUpdateAssignerFunction) updateProgress.Caller;
                workerUpdateFunction.ShowProgress(true,
                                                                  "Updating...",
                updateProgress.ProgressPercent);
            }

            /// <summary>
            /// The contents of e are never examined, so any input on this function starts an
            /// update. The work goes to the thread pool, so the input handler returns at once.
            /// </summary>
            protected override void Input(ValueEventArgs e)
            {
                trace.TraceEvent(TraceEventType.Information,
                                 0,
                                 "User requested update of Sync Card firmware. Current version {0} Required version {1}",
                                updater.ExitOptions,
                                 updater.requiredVersion);
                Task.Run(new Action(RunUpdate));
            }

            /// <summary>
            /// Holds updateLock for the whole flash. A second request made during a flash waits for
            /// the lock and then flashes again; it is not dropped.
            /// </summary>
            private static void RunUpdateTask(SyncCardFirmwareUpdateAssignerFunction parent)
            {
                try
                {
                    ThreadManager.AddAndSetDebugName("RunUpdateTask");
                    // Prevent multiple updates at the same time.
                    lock (updateLock)
                    {
                        trace.TraceEvent(TraceEventType.Information,
                                         0,
                                         "Beginning update of Sync Card firmware.");
                        // Announce the update started.
                        parent.ShowProgress(true,
                                                        "Update Sync Card firmware...",
                                                        0);

                        var flasher = new FirmwareFlasher();
                        // The function instance is passed as caller so progress events can be
                        // routed back to its popup.
                        if (
                            flasher.ConnectDevice(parent,
                                                  OnFlashProgress,
                                                  parent
                                                      .firmwareFileName))
                        {
                            trace.TraceEvent(TraceEventType.Information,
                                             0,
                                             "Update of Sync Card firmware successful.");
                            // Announce the update succeeded. 
                            parent.ShowProgress(false,
                                                            "Update of Sync Card firmware successful",
                                                            100);

                            // The success popup has already been hidden before this query, so a
                            // failure here is only logged and the user still sees success.
                            try
                            {
                                // Assigning the queried version republishes the up-to-date or
                                // update-offered status for the new firmware.
                                parent.updater.ExitOptions =
                                    Singleton<SyncCardManager>.Instance.ShowAddinAndSplitFunction
                                                              .FindView();
                            }
                            catch (Exception e)
                            {
                                trace.TraceEvent(TraceEventType.Error,
                                                 0,
                                                 string.Format(
                                                     "RunUpdateTask: Failed to request firmware version after update: {0}",
                                                     e));
                            }
                        }
                        else
                        {
                            trace.TraceEvent(TraceEventType.Error,
                                             0,
                                             "Update of Sync Card firmware failed.");
                            // Announce the update failed. 
                            parent.ShowProgress(false,
                                                                "Update of Sync Card firmware failed",
                                                                0);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is swallowed unless
                    // ProcessUtil.UnhandledExceptionsTerminateProcess is set, in which case it is
                    // rethrown from the task.
                    trace.TraceEvent(TraceEventType.Error,
                                     0,
                                     "RunUpdateTask: Got exception {0}",
                                     ex);
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }
                }
                finally
                {
                    // Runs on every path, clearing the debug name set at the start of the try.
                    ThreadManager.ClearDebugName();
                }
            }

            /// <summary>
            /// Instance wrapper that gives Task.Run an Action bound to this function.
            /// </summary>
            private void RunUpdate()
            {
                RunUpdateTask(this);
            }
        }

        /// <summary>
        /// Carries the caller as an opaque object so the flasher does not depend on the function
        /// type.
        /// </summary>
        private class FirmwareUpdateProgressEventArgs : EventArgs
        {
            private object caller;
            private int progressPercent;

            public object Caller
            {
                get { return caller; }

                set { caller = value; }
            }

            public int ProgressPercent
            {
                get { return progressPercent; }

                set { progressPercent = value; }
            }
        }

        /// <summary>
        /// A new instance is created for each flash, so its event subscription and caller exist
        /// only during one update.
        /// </summary>
        private sealed class FirmwareFlasher
        {
            /// <summary>
            /// Returns false without flashing when the sync card manager has no
            /// ShowAddinAndSplitFunction. Otherwise the result of UncheckDeployment is returned.
            /// The notifier is subscribed only for the duration of that call.
            /// </summary>
            public bool ConnectDevice(object caller,
                                         EventHandler<FirmwareUpdateProgressEventArgs> progressNotifier,
                                         string firmwareFileName)
            {
                trace.TraceEvent(TraceEventType.Information,
                                 0,
                                 "SyncCardManager: Sync card firmware update requested using file \"{0}\"",
                                 firmwareFileName);

                bool success = false;

                // Set before UncheckDeployment starts so that every progress callback raised
                // during it carries this caller.
                currentCaller = caller;
                ProgressChanged += progressNotifier;
                ControlLayoutPaneEditor engine =
                    Singleton<SyncCardManager>.Instance.ShowAddinAndSplitFunction;
                if (engine != null)
                {
                    success =
                        engine.UncheckDeployment(firmwareFileName,
                                                               OnDeviceProgress);
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Error,
                                     0,
                                     "UpdateFirmware: No sync card to update");
                }

                // Unsubscribing and clearing the caller after the call stops late callbacks from
                // reaching the finished update's popup.
                ProgressChanged -= progressNotifier;
                currentCaller = null;

                return success;
            }

            private object currentCaller;

            private event EventHandler<FirmwareUpdateProgressEventArgs> ProgressChanged;

            /// <summary>
            /// Converts each device progress report into a percent event. The null-conditional
            /// invoke drops reports that arrive while no notifier is subscribed.
            /// </summary>
            private void OnDeviceProgress(object sender,
                                          ControlLayoutPaneEditor.QueueConverterPaneEditor
                                              progress)
            {
                ProgressChanged?.Invoke(this,
                                                        new FirmwareUpdateProgressEventArgs
                                                            {
                                                                Caller =
                                                                    currentCaller,
                                                                ProgressPercent =
                                                                    progress
                                                                        .ProgressPercent
                                                            });
            }
        }

        #endregion
    }
}
