using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Project.Commands;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;

#pragma warning disable 67

namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// Manages the scheduling of background save operations.
    /// </summary>
    public class BackgroundControl
    {
        #region Constants
        /// <summary>
        /// Name of the background thread.
        /// </summary>
        private const string BackgroundThreadName = "Project Background Checker";

        /// <summary>
        /// The time in milliseconds the background thread will wait before it wakes up to see if new
        /// unsaved changes exist and automatic background save should be run.
        /// </summary>
        private const int DefaultThreadWakeUpTime = 10000;

        /// <summary>
        /// The default background save interval in seconds. This is the minimum period of time between background
        /// saves.
        /// </summary>
        private const double DefaultBgndSaveIntervalSecs = 60;
        #endregion

        #region Fields
        /// <summary>
        /// Event handler registration for saved status updates.
        /// </summary>
        private EventHandler<SaveStatusEventArgs> savedStatusChanged;

        /// <summary>
        /// Indicates whether or not the background checker must check the client saved status.
        /// </summary>
        private bool backgroundCheckEnabled;

        /// <summary>
        /// Background thread that checks and saves unsaved project changes to background storage files.
        /// </summary>
        private Thread backgroundThread;

        /// <summary>
        /// Simple source that keeps track of background save work. Must lock here only when accessing
        /// the background save work object.
        /// </summary>
        private readonly BackgroundSaveWork bgndSaveWork = new BackgroundSaveWork(DefaultBgndSaveIntervalSecs);

        /// <summary>
        /// Event handler registration for save progress update event.
        /// </summary>
        private EventHandler<ProgressEventArgs> bgndSaveProgressChanged;

        /// <summary>
        /// Object to lock when accessing the background save work object.
        /// </summary>
        private readonly object bgndSaveWorkLock = new object();

        /// <summary>
        /// Object to lock when asking server to do a background save.
        /// </summary>
        private readonly object backgroundSaveLock = new object();

        /// <summary>
        /// Object to lock when asking server to check for unsaved changes to project.
        /// </summary>
        private readonly object checkUnsavedLock = new object();

        /// <summary>
        /// Used to indicate a response to our CheckForModifications request has been received.
        /// </summary>
        private readonly AutoResetEvent checkUnsavedDone = new AutoResetEvent(false);

        /// <summary>
        /// Used to indicate a response to our SaveAll request has been received.
        /// </summary>
        private readonly AutoResetEvent backgroundSaveDone = new AutoResetEvent(false);

        /// <summary>
        /// Track progress of background save.
        /// </summary>
        public int m_lastBgndProgressReported;
        /// <summary>
        /// Held by the background loop for a whole check-and-save pass, so suspend and final-save
        /// requests wait for any pass in progress.
        /// </summary>
        private object stateLock = new object();
        private AutoResetEvent wakeUpEvent = new AutoResetEvent(false);
        /// <summary>
        /// Signalled after every loop pass, not only after a final save;
        /// DoFinalBackgroundCheckAndSave resets it under stateLock first so an earlier signal
        /// cannot end its wait.
        /// </summary>
        private AutoResetEvent checkFinishedEvent = new AutoResetEvent(false);
        /// <summary>
        /// Once set it is never cleared, so after a final save every later pass keeps disabling
        /// background checks.
        /// </summary>
        private bool finalSaveRequested = false;
        private static readonly SeverityTraceSource trace = new SeverityTraceSource(nameof(BackgroundControl), SourceLevels.Information);
        #endregion

        #region Constructors
        /// <summary>
        /// Initializer.
        /// </summary>
        public BackgroundControl()
        {
        }
        #endregion

        #region Events

        /// <summary>
        /// Saved status changes.
        /// </summary>
        public event EventHandler<SaveStatusEventArgs> SavedStatusChanged
        {
            add
            {
                // Lock-free subscription: retry the combine until no other thread has swapped the
                // delegate in between, so concurrent adds are never lost.
                EventHandler<SaveStatusEventArgs> utf;
                var prev = savedStatusChanged;
                do
                {
                    utf = prev;
                    var curr = (EventHandler<SaveStatusEventArgs>)Delegate.Combine(utf, value);
                    prev = Interlocked.CompareExchange(ref savedStatusChanged, curr, utf);
                } while (prev != utf);
            }
            remove
            {
                // Same compare-and-swap retry as add; removing a handler that is not subscribed
                // leaves the list unchanged.
                EventHandler<SaveStatusEventArgs> utf;
                var prev = savedStatusChanged;
                do
                {
                    utf = prev;
                    var curr = (EventHandler<SaveStatusEventArgs>)Delegate.Remove(utf, value);
                    prev = Interlocked.CompareExchange(ref savedStatusChanged, curr, utf);
                } while (prev != utf);
            }
        }

        /// <summary>
        /// Event that other parts of the program can use to subscribe to progress update events from background save.
        /// </summary>
        public event EventHandler<ProgressEventArgs> BgndSaveProgressChanged
        {
            add
            {
                EventHandler<ProgressEventArgs> utf;
                var prev = bgndSaveProgressChanged;
                do
                {
                    utf = prev;
                    var curr = (EventHandler<ProgressEventArgs>)Delegate.Combine(utf, value);
                    prev = Interlocked.CompareExchange(ref bgndSaveProgressChanged, curr, utf);
                } while (prev != utf);
            }
            remove
            {
                EventHandler<ProgressEventArgs> utf;
                var prev = bgndSaveProgressChanged;
                do
                {
                    utf = prev;
                    var curr = (EventHandler<ProgressEventArgs>)Delegate.Remove(utf, value);
                    prev = Interlocked.CompareExchange(ref bgndSaveProgressChanged, curr, utf);
                } while (prev != utf);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the background save work object.
        /// </summary>
        private BackgroundSaveWork BgndSaveWork
        {
            get
            {
                // The lock only guards reading the reference; the returned object's properties are
                // then read and written without it.
                lock (bgndSaveWorkLock)
                {
                    return bgndSaveWork;
                }
            }
        }

        /// <summary>
        /// Returns the current background save interval.
        /// </summary>
        /// <value>The current background save interval.</value>
        public double CurrentBgndSaveIntervalSeconds
        {
            // Read without a lock, so a concurrent SetBackgroundSaveInterval may be seen late on
            // another thread.
            get { return bgndSaveWork.CurrentBackgroundSaveIntervalSeconds; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Starts the background checker. Started by Project on startup.
        /// </summary>
        public void StartBackgroundChecker()
        {
            try
            {
                // Only one checker thread per instance; a second start throws, and the catch below
                // logs that rather than letting it escape.
                if (backgroundThread == null)
                {
                    trace.TraceEvent(TraceEventType.Verbose, 0, "Start of background checker thread.");
                    backgroundCheckEnabled = true;
                    // A background thread so it cannot keep the process alive at exit.
                    backgroundThread = new Thread(BackgroundCheckSaveLoop) { IsBackground = true, Name = BackgroundThreadName };
                    backgroundThread.Start();

                    //Let's add this thread to our list so it can be tracked for unhandled exceptions that terminate this thread
                    ThreadManager.Add(backgroundThread);
                }
                else
                {
                    throw new InvalidOperationException("Background checker thread is already running!");
                }
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Could not start background checker thread: {0}", e);
            }
        }

        /// <summary>
        /// Allows another thread to do a final save prior to the program exiting.
        /// This method does not return until the background check/save is completed.
        /// </summary>
        public void DoFinalBackgroundCheckAndSave()
        {
            trace.TraceEvent(TraceEventType.Information, 0, "DoFinalBackgroundCheckAndSave started.");

            // Request the final save and wake up the background thread
            lock (stateLock)
            {
                // Reset before setting the flag so only a pass that sees finalSaveRequested can
                // release the waiter.
                checkFinishedEvent.Reset();
                finalSaveRequested = true;
                wakeUpEvent.Set();
            }

            // Wait for it to finish
            checkFinishedEvent.WaitOne();
            // Reports completion even when the pass skipped the save because clients were busy or
            // checks were suspended.
            bgndSaveProgressChanged?.Invoke(this, new ProgressEventArgs(100));

            trace.TraceEvent(TraceEventType.Information, 0, "DoFinalBackgroundCheckAndSave finished.");
        }

        /// <summary>
        /// This method needs to be called when the project's configuration has changed in any way such that
        /// automatic background save must be temporarily suspended so that the background save operation thread
        /// does not try to communicate with the clients and the server until the configuration has changed.
        /// </summary>
        /// <param name="suspendCheck">True to suspend, false to resume.</param>
        /// <param name="reason">The reason for the resume of suspend.</param>
        public void SuspendBackgroundCheckAndSave(bool suspendCheck, string reason)
        {
            trace.TraceEvent(TraceEventType.Information, 0,
                                "BackgroundCheckSaveLoop: Suspending background checking and saving for {0} - {1}",
                                reason, suspendCheck);
            lock (stateLock)
            {
                // Suspension waits on stateLock, so it takes effect only after any pass in
                // progress ends.
                backgroundCheckEnabled = !suspendCheck;
            }
        }

        /// <summary>
        /// Updates the background save interval.
        /// </summary>
        /// <param name="newIntervalSecs">New background save interval in seconds.</param>
        public void SetBackgroundSaveInterval(double newIntervalSecs)
        {
            // Takes effect on the next NeedBackgroundSaveNow check; the value is not range
            // checked.
            bgndSaveWork.CurrentBackgroundSaveIntervalSeconds = newIntervalSecs;
        }

        /// <summary>
        /// Uses the server to check if any unsaved changes are present.
        /// </summary>
        private bool CheckForUnsavedChanges()
        {
            lock (checkUnsavedLock)
            {
                trace.TraceEvent(TraceEventType.Verbose, 0, "About to send a check unsaved command");

                // Asks the server to check and waits until the response is received.
                Singleton<Project>.Instance.Server.CheckForUnsaved();

                // Released by DoCheckForUnsavedFinished on the command-event thread; no timeout,
                // so a lost response stalls the background loop for good.
                checkUnsavedDone.WaitOne();

                // Return the response received
                return BgndSaveWork.UnsavedData;
            }
        }

        /// <summary>
        /// Packages the given checksum results into a state data result to handle
        /// </summary>
        /// <param name="sender">Sender of the result.</param>
        /// <param name="commandTaskArgs"></param>
        internal void OnCommandExecutionStateChanged(object sender, ServerCommandDataEventArgs commandTaskArgs)
        {
            // Check if any command has finished
            if (commandTaskArgs.Data.State == CommandState.CommandFinished)
            {
                ClientModificationLogData mfd = null;
                // Handle the response to a check for unsaved command.
                if (commandTaskArgs.Data.CmdType == CommandType.CheckClientsUnSavedConfig)
                {
                    // This also releases checkUnsavedDone even if the command did not finish its
                    // main phase, so the waiter reads the previous unsaved flag.
                    DoCheckForUnsavedFinished(commandTaskArgs.Data);
                }
                else if (commandTaskArgs.Data.CmdType == CommandType.SaveAllClientsConfiguration)
                {
                    var handler = bgndSaveProgressChanged;
                    if (handler != null)
                    {
                        handler(this, new ProgressEventArgs(100));
                        // Cleared only when a handler exists; otherwise the last reported progress
                        // carries into the next save and can hide its lower progress values.
                        m_lastBgndProgressReported = 0;
                    }
                    DoBackgroundSaveAllFinished(commandTaskArgs.Data);
                }

                // Look for user clear data signal
                else if (commandTaskArgs.Data.CmdType == CommandType.ClearAllClientsConfiguration)
                {
                    // For a clear the first log entry is taken whatever its type, so a
                    // user clear also resets the save state.
                    mfd = commandTaskArgs.Data.Result
                        .OfType<ClientModificationLogData>()
                        .FirstOrDefault();
                }
                else
                {
                    // For other finished commands, clear entries are skipped and the first
                    // non-clear entry counts as the latest save or load.
                    mfd = commandTaskArgs.Data.Result
                            .OfType<ClientModificationLogData>()
                            .FirstOrDefault(_ => _.ModificationType != Modification.Clear);
                }

                if (mfd != null)
                {
                    trace.TraceEvent(TraceEventType.Verbose, 0,
                            "OnCommandEvent: User clear: client mod time was {0}", mfd.DataModificationTime);
                    // A load or clear makes the loaded data the reference point: nothing is
                    // unsaved and the background copy is no longer newer.
                    BgndSaveWork.LastSaveOrLoadTime = mfd.DataModificationTime;
                    BgndSaveWork.BackgroundIsNewest = false;
                    BgndSaveWork.UnsavedData = false;
                }

                // Update save status - may have changed
                UpdateSavedStatus();
            }
            else if (commandTaskArgs.Data.CmdType == CommandType.SaveAllClientsConfiguration)
            {
                var l = bgndSaveProgressChanged;
                if (l != null)
                {
                    // Clamped to 99 so 100 is reported only once the save really finishes; only
                    // increases are passed on, e.g. 30, 25, 40 reports 30 then 40.
                    var progress = RangeLimitHelper.RangeLimit(commandTaskArgs.Data.CompletionPercent, 0, 99);
                    if (progress > m_lastBgndProgressReported)
                    {
                        l(this, new ProgressEventArgs(progress));
                        m_lastBgndProgressReported = progress;
                    }
                }
            }
        }

        /// <summary>
        /// Tells the server to do a background save of any unsaved information to a server location separate to
        /// the main save file's disk directory.
        /// </summary>
        private void RequestBackgroundSave(ThreadPriority? priority = null)
        {
            lock (backgroundSaveLock)
            {
                trace.TraceEvent(TraceEventType.Verbose, 0, "About to send a background save command");
                Singleton<Project>.Instance.Server.BackgroundSaveAll(priority);
                // Waits with no timeout for DoBackgroundSaveAllFinished, which the command event
                // handler calls when the save command finishes.
                backgroundSaveDone.WaitOne();
            }
        }

        /// <summary>
        /// Runs a background thread that monitors the state of the project client/server and performs
        /// a background check and, as necessary, background save for any unsaved changes in the project in order
        /// to ensure that work is not lost in the event of a power outage or other unexpected event.
        /// </summary>
        private void BackgroundCheckSaveLoop()
        {
            // Store info about thread
            ThreadManager.Add();

            // Loop wile the program is running
            while (!LifetimeManagement.ApplicationIsShuttingDown)
            {
                // Sleep until woken up or until it is time to check again
                wakeUpEvent.WaitOne(DefaultThreadWakeUpTime);

                lock (stateLock)
                {
                    // Checking needs both clients that accept commands and the enable flag; with
                    // either missing the pass does nothing but still signals completion.
                    if (BackgroundCheckIsEnabled())
                    {
                        // Check if there are project changes and take the appropriate action.
                        CheckForUnsavedChanges();

                        // A final save ignores the interval and saves whenever anything is
                        // unsaved; otherwise the interval must also have passed.
                        if (BgndSaveWork.NeedBackgroundSaveNow || (finalSaveRequested && BgndSaveWork.UnsavedData))
                        {
                            // The final save runs at normal priority because shutdown is waiting
                            // on it; routine saves use the lowest.
                            RequestBackgroundSave(finalSaveRequested ? ThreadPriority.Normal : ThreadPriority.Lowest);
                        }
                    }

                    if (finalSaveRequested)
                    {
                        trace.TraceEvent(TraceEventType.Information, 0,
                            "BackgroundCheckSaveLoop: Disabling background checking and saving...");
                        backgroundCheckEnabled = false; // Disable background save
                    }

                    // Signalled under stateLock so a final-save request cannot slip in between
                    // this pass and the signal.
                    checkFinishedEvent.Set();
                }
            }
        }

        /// <summary>
        /// Determines if it is reasonable to run normal background checking and save operations at this time based
        /// on the server and client status.
        /// </summary>
        /// <returns>True if ok to run both 1) server and clients are not busy, and 2) background checking is enabled,
        /// false otherwise.</returns>
        private bool BackgroundCheckIsEnabled()
        {
            // IsLocalFrontPanelReady is taken here as the clients-ready test; a false result skips the
            // whole pass.
            bool clientsOk = Singleton<Project>.Instance.Server.Clients.IsLocalFrontPanelReady();

            // Note: Server is always considered valid for background checks

            // Explain why we are not checking
            if (!clientsOk)
            {
                trace.TraceEvent(TraceEventType.Verbose, 0,
                        "BackgroundCheckIsEnabled: Clients are not valid for background commands at present.");
            }

            // Only check when the clients are not busy and the background check enable flag is set.
            return (clientsOk && backgroundCheckEnabled);
        }

        /// <summary>
        /// Finishes up things after a check for modifications.
        /// </summary>
        /// <param name="commandData">The command data that contains the state of the completed command.</param>
        private void DoCheckForUnsavedFinished(ServerCommandData commandData)
        {
            // Only a finished main phase updates the flag; any other outcome keeps the previous
            // value.
            if (commandData.ExecPhase == WorkPhase.MainWorkPhase &&
                commandData.ExecStatus == WorkStatus.Finished)
            {
                // Items with ModStatus None are dropped, so an empty result means nothing is
                // unsaved.
                var projectItemStatusData = commandData.Result.OfType<ProjectItemStatusData>().Where(_ => _.ModStatus != ModificationStatus.None).ToList();

                if (trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    trace.TraceEvent(TraceEventType.Verbose, 0, "DoCheckForUnsavedFinished: got {0} items", projectItemStatusData.Count);
                    foreach (var projectItemStatusData2 in projectItemStatusData)
                    {
                        trace.TraceEvent(TraceEventType.Verbose, 0, "DoCheckForUnsavedFinished: item {0}", projectItemStatusData2);
                    }
                }

                // Save unsaved flag
                BgndSaveWork.UnsavedData = projectItemStatusData.Count > 0;
            }

            // Notify some thread that this is ready to be used.
            checkUnsavedDone.Set();
        }

        /// <summary>
        /// Finishes up things after a background save.
        /// </summary>
        private void DoBackgroundSaveAllFinished(ServerCommandData commandData)
        {
            if (commandData.ExecPhase == WorkPhase.MainWorkPhase &&
                commandData.ExecStatus == WorkStatus.Finished)
            {
                // Save last background modification time
                var fmd = commandData.Result.OfType<FileModificationLogData>().FirstOrDefault(_ => _.ModificationType == FileModificationType.CopyToBackgroundDir);
                // Without a copy-to-background entry the last save time stays unchanged, yet the
                // data is still marked saved below.
                if (fmd != null)
                {
                    BgndSaveWork.LastSaveOrLoadTime = fmd.ModificationTime;
                    trace.TraceEvent(TraceEventType.Verbose, 0, "Last background save time was {0} for {1}", fmd.ModificationTime, fmd.FsPath);
                }

                BgndSaveWork.BackgroundIsNewest = true;
                BgndSaveWork.UnsavedData = false;
            }

            // Notify some thread that we are done
            backgroundSaveDone.Set();
        }

        /// <summary>
        /// Updates the save status based on whether there is unsaved data or not, and how good the
        /// unsaved data is.
        /// </summary>
        private void UpdateSavedStatus()
        {
            SaveStatus newSaveStatus;

            // Unsaved wins; with nothing unsaved, a newer background copy gives BgndCompleted,
            // otherwise FullCompleted.
            if (bgndSaveWork.UnsavedData)
            {
                newSaveStatus = SaveStatus.Unsaved;
            }
            else
            {
                newSaveStatus = bgndSaveWork.BackgroundIsNewest ? SaveStatus.BgndCompleted : SaveStatus.FullCompleted;
            }

            trace.TraceEvent(TraceEventType.Verbose, 0, "UpdateSavedStatus: old={0} new={1}", bgndSaveWork.DataSaveStatus, newSaveStatus);

            // Update status if it has changed and notify any event handlers (main may use this
            // event to tell graph to repaint, etc.)
            if (bgndSaveWork.DataSaveStatus != newSaveStatus)
            {
                bgndSaveWork.DataSaveStatus = newSaveStatus;
                // Raised only on a real change, on whatever thread delivered the command result.
                savedStatusChanged?.Invoke(this, new SaveStatusEventArgs { CurrentSaveStatus = newSaveStatus });
            }
        }
        #endregion

        /// <summary>
        /// Keeps track of various quantities pertaining to background save.
        /// </summary>
        private class BackgroundSaveWork
        {
            #region Fields
            /// <summary>
            /// Variable that keeps track of the time in seconds that the background thread must wait before
            /// it calls the server to perform the next background save operation. Also called Background Save Interval.
            /// </summary>
            private double bgndSaveIntervalSecs;

            /// <summary>
            /// Flag indicating whether or not there are unsaved changes in the project.
            /// </summary>
            private bool unsavedData;

            /// <summary>
            /// Last time that the project was saved to the background store or time that the project was loaded.
            /// </summary>
            private DateTime lastSaveOrLoadTime;

            /// <summary>
            /// Indicates whether the current status of the background save is newer than the current full save.
            /// </summary>
            private bool backgroundIsNewest;

            /// <summary>
            /// Save status indicator.
            /// </summary>
            private SaveStatus dataSaveStatus;
            #endregion

            #region Constructors
            /// <summary>
            /// Initializer
            /// </summary>
            /// <param name="bgndSaveIntervalSecs">Initial background save interval.</param>
            public BackgroundSaveWork(double bgndSaveIntervalSecs)
            {
                CurrentBackgroundSaveIntervalSeconds = bgndSaveIntervalSecs;
                // MinValue makes the first interval check see a huge elapsed time, so the first
                // unsaved change is saved at once.
                LastSaveOrLoadTime = DateTime.MinValue;
            }
            #endregion

            #region Properties
            /// <summary>
            /// Gets and sets the background save interval in seconds.
            /// </summary>
            public double CurrentBackgroundSaveIntervalSeconds
            {
                get { return bgndSaveIntervalSecs; }
                set { bgndSaveIntervalSecs = value; }
            }

            /// <summary>
            /// Gets and sets a flag indicating whether or not there is unsaved data in the project.
            /// </summary>
            public bool UnsavedData
            {
                get { return unsavedData; }
                set { unsavedData = value; }
            }

            // Gets or sets the last time the project was saved to the
            // background store or time the project was loaded.
            public DateTime LastSaveOrLoadTime
            {
                private get { return lastSaveOrLoadTime; }
                set { lastSaveOrLoadTime = value; }
            }

            /// <summary>
            /// Gets a yes or no answer as to whether an automatic background save should be performed right now.
            /// The answer is based on project state and how long it has been since the last save or load operation.
            /// </summary>
            public bool NeedBackgroundSaveNow
            {
                get
                {
                    // Calculate how many seconds since last save or load to background
                    var now = DateTime.Now;
                    // Duration makes the gap positive, so a save time later than now (for example
                    // after a clock change) still counts as elapsed.
                    var elapsed = now.Subtract(LastSaveOrLoadTime).Duration();

                    var secsSinceLastSaveOrLoad = elapsed.TotalSeconds;
                    // Strictly greater: with a 60 second interval, exactly 60 seconds since the
                    // last save does not yet trigger a save.
                    var needBgndSaveNow =
                        (UnsavedData && (secsSinceLastSaveOrLoad > CurrentBackgroundSaveIntervalSeconds));

                    // Trace diagnostics
                    trace.TraceEvent(TraceEventType.Verbose, 0,
                            "Last save/load was {0} sec ago: Unsaved data={1}, now need to save={2}",
                            secsSinceLastSaveOrLoad, UnsavedData, needBgndSaveNow);

                    return needBgndSaveNow;
                }
            }

            /// <summary>
            /// Gets or sets a flag indicating whether the background save operation is newer than
            /// the main save file.
            /// </summary>
            public bool BackgroundIsNewest
            {
                get { return backgroundIsNewest; }
                set { backgroundIsNewest = value; }
            }

            /// <summary>
            /// Gets or sets the save status.
            /// </summary>
            public SaveStatus DataSaveStatus
            {
                get { return dataSaveStatus; }
                set { dataSaveStatus = value; }
            }
            #endregion
        }
    }
}
