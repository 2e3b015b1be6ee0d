/*
 * Acts as the project server: it builds the client manager, project state, background save objects
 * and command feedback, links their events together, resets the project temp directory, and then
 * opens the project service over the client manager. Most user and system operations check their
 * inputs, wrap the work in a ServerCommand and pass it to one shared CommandRunner, returning the
 * job id that CancelQueuedCommand accepts. Shutdown, restore, system clear and console-config
 * waits go to the front of the queue, while user load, save, clear and copy go to the back.
 * Callers who want progress tie a ProgressFeedbackData to the job id before it is queued.
 */
using Project;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;

namespace PRIRORA.ProjectLib
{
    public class Server
    {
        /// <summary>
        /// The field initializers for commandQueue, feedback and notesHelper run before this body,
        /// so the first subscription and the ProjectState constructor can use them. Each object
        /// exists before its events are wired. Background is created before InitializeFileSystem
        /// copies the latest background into the temp dir. The service is opened last, once every
        /// member above is set, and the service wrapper itself is not kept.
        /// </summary>
        public Server()
        {
            commandQueue.CommandStatusChanged += feedback.OnCommandStatusChange;
            Clients = new ProxyClientManager();
            State = new ProjectState(notesHelper);
            Background = new BackgroundData();
            BackgroundCtrl = new BackgroundControl();
            Callbacks = new ProjectCallbacks();
            feedback.CommandExecutionStatechanged += BackgroundCtrl.OnCommandExecutionStateChanged;
            feedback.CommandExecutionStatechanged += State.OnCommandEvent;
            BackgroundCtrl.SavedStatusChanged += feedback.OnSavedStatusChange;
            BackgroundCtrl.SavedStatusChanged += State.OnSavedStatusChange;
            BackgroundCtrl.BgndSaveProgressChanged += feedback.OnBgndSaveProgressChanged;
            Actions = new ClientActions(this);
            configMonitor = new ConsoleConfigMonitor(this);

            InitializeFileSystem();

            TheService = new ProjectService(Clients);

            new SplitSingletonManagedService<IProjectService>(TheService, ServiceBinding.GetBinding(), null).OpenService();
        }

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("ProjectServer", SourceLevels.Information);

        public static int MaxLocalClientIndex => PRIRORA.NetworkTypes.AssignerRegularityHelper.Max(AssignerRegularity.LocalClient);

        public static int MaxRemoteClientIndex => PRIRORA.NetworkTypes.AssignerRegularityHelper.Max(AssignerRegularity.RemoteClient);

        /// <summary>
        /// Looks up the current hardware model in remoteClientSlotsByModel. A model missing from
        /// the table is logged as an error and falls back to 1 instead of throwing.
        /// </summary>
        public int MaxRemoteClientSlots()
        {
            Model currentModel = SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.GetValue();
            if (remoteClientSlotsByModel.ContainsKey(currentModel))
            {
                return remoteClientSlotsByModel[currentModel];
            }
            trace.TraceEvent(TraceEventType.Error, 0, "MaxRemoteClientSlots, invalid model {0}", new object[]
			{
				currentModel
			});
            return 1;
        }

        internal ProjectService TheService
        {
            get
            {
                return theService;
            }
            private set
            {
                theService = value;
            }
        }

        public BackgroundData Background
        {
            get
            {
                return background;
            }
            private set
            {
                background = value;
            }
        }

        public BackgroundControl BackgroundCtrl
        {
            get
            {
                return backgroundCtrl;
            }
            private set
            {
                backgroundCtrl = value;
            }
        }

        public ProjectCallbacks Callbacks
        {
            get
            {
                return callbacks;
            }
            private set
            {
                callbacks = value;
            }
        }

        /// <summary>
        /// Holds at most one load argument at a time: AddLoadArgument overwrites it,
        /// ClearLoadArgument nulls it, and HasLoadArgument compares against it.
        /// </summary>
        private string pendingLoadArgument;

        public ClientActions Actions
        {
            get
            {
                return actions;
            }
            private set
            {
                actions = value;
            }
        }

        public CommandFeedback Feedback => feedback;

        internal ProxyClientManager Clients
        {
            get
            {
                return clients;
            }
            private set
            {
                clients = value;
            }
        }

        internal ConsoleConfigMonitor ConfigMonitor => configMonitor;

        public ProjectState State
        {
            get
            {
                return state;
            }
            private set
            {
                state = value;
            }
        }

        public bool ActiveRestoreInProgress => Clients.RestoreInfo.CopyActivity;

        public void AddLoadArgument(string loadArgument)
        {
            pendingLoadArgument = loadArgument;
        }

        /// <summary>
        /// Returns false while nothing is pending; otherwise string.Equals makes an exact,
        /// case-sensitive match, so "Show.zip" does not match "show.zip".
        /// </summary>
        public bool HasLoadArgument(string loadArgument)
        {
            return pendingLoadArgument != null && pendingLoadArgument.Equals(loadArgument);
        }

        public void ClearLoadArgument()
        {
            pendingLoadArgument = null;
        }

        /// <summary>
        /// The origin text only reaches the trace. A missing archive throws ProjectCommandException
        /// before anything is queued.
        /// </summary>
        public int UserLoadAll(string archivePath, string originInfoStr)
        {
            trace.TraceEvent(TraceEventType.Information, 0, "UserLoadAll called with path \"" + archivePath + "\" origin:\"" + originInfoStr + "\".");
            if (!File.Exists(archivePath))
            {
                throw new ProjectCommandException("The load file is invalid.");
            }
            return commandQueue.QueueCommand(new LoadAllClientsCommand(archivePath), false);
        }

        public int UserSaveAll(string archivePath, string originInfoStr)
        {
            trace.TraceEvent(TraceEventType.Information, 0, "UserSaveAll called with path:\"" + archivePath + "\" origin:\"" + originInfoStr + "\".");
            // Path.GetDirectoryName gives null for a root path and an empty string for a bare name
            // such as "show.zip"; Directory.Exists("") is false, so both cases throw instead of
            // queuing.
            string directoryName = Path.GetDirectoryName(archivePath);
            if (directoryName != null && Directory.Exists(directoryName))
            {
                return commandQueue.QueueCommand(new SaveAllClientsZipCommand(archivePath), false);
            }
            throw new ProjectCommandException("Save directory does not exist.");
        }

        public int BackgroundSaveAll(ThreadPriority? priority = default(ThreadPriority?), ProgressFeedbackData feedbackData = null, bool addToFrontOfQueue = false)
        {
            SaveAllClientsBgndCommand saveAllBgndCommand = new SaveAllClientsBgndCommand(priority);
            // Feedback is registered under the job id before queuing, so the handler is in place
            // before the runner can start the command.
            RegisterFeedback(saveAllBgndCommand, feedbackData);
            return commandQueue.QueueCommand(saveAllBgndCommand, addToFrontOfQueue);
        }

        /// <summary>
        /// Queues at the back, unlike SystemClearAll, which puts the same command type at the
        /// front.
        /// </summary>
        public int UserClearAll(string originInfoStr = "Local Server Code")
        {
            trace.TraceEvent(TraceEventType.Information, 0, "UserClearAll called. origin=\"{0}\"", new object[]
			{
				originInfoStr
			});
            return commandQueue.QueueCommand(new ClearAllClientsCommand(), false);
        }

        internal int CopyClient(ProxyClient source, ProxyClient target)
        {
            trace.TraceEvent(TraceEventType.Information, 0, "CopyClients called.");
            return commandQueue.QueueCommand(new CopyClientCommand(source, target), false);
        }

        public int CheckForUnsaved()
        {
            return commandQueue.QueueCommand(new CheckClientsUnsavedCommand(), false);
        }

        /// <summary>
        /// Passes true so the shutdown is placed ahead of commands already waiting.
        /// </summary>
        public int StartSafeShutdown(ProgressFeedbackData feedbackData = null)
        {
            SafeShutdownAllClientsCommand safeShutdownAllClientsCommand = new SafeShutdownAllClientsCommand();
            RegisterFeedback(safeShutdownAllClientsCommand, feedbackData);
            return commandQueue.QueueCommand(safeShutdownAllClientsCommand, true);
        }

        internal int RestoreClient(ProxyClient proxy)
        {
            return commandQueue.QueueCommand(new RestoreClientCommand(proxy), true);
        }

        public void UserSetProjectNotes(string projectFilePath, string newNotes, string originInfoStr)
        {
            try
            {
                // The read-only check comes first, so such files are refused with their own
                // message and never reach NotesHelper.
                if (FileSystemFuncs.GetAttributes(projectFilePath).HasFlag(FileAttributes.ReadOnly))
                {
                    throw new FileOpException("Cannot set notes on read-only file.");
                }
                trace.TraceEvent(TraceEventType.Information, 0, "UserSetProjectNotes called with path \"{0}\", notes length {1} chars, origin:\"{2}\"", new object[]
				{
					projectFilePath,
					newNotes.Length,
					originInfoStr
				});
                notesHelper.SetNotesOnArchive(projectFilePath, newNotes);
                trace.TraceEvent(TraceEventType.Verbose, 0, "Saved new project notes on {0}", new object[]
				{
					projectFilePath
				});
            }
            catch (FileOpException)
            {
                // FileOpException, including the read-only one above, passes through unchanged
                // because this clause sits before the general catch that would wrap it.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, such as a null newNotes reaching Length or an error inside
                // NotesHelper, is logged with full details and replaced by a generic
                // FileOpException, so callers see FileOpException for every failure.
                trace.TraceEvent(TraceEventType.Error, 0, "SetProjectNotes: Error when saving project notes {0}", new object[]
				{
					ex
				});
                throw new FileOpException("Cannot set the notes for this file.");
            }
        }

        /// <summary>Takes down the modal dialog of a running command, such as the safe shutdown's.</summary>
        internal void ExitModalDialog()
        {
            feedback.UI.HideDialog();
        }

        public CancelRequestState CancelQueuedCommand(int commandId)
        {
            return commandQueue.TryCancelCommand(commandId);
        }

        /// <summary>
        /// Failures are logged and swallowed so the server constructor continues; if CleanTempDir
        /// throws, the latest background is not copied.
        /// </summary>
        private void InitializeFileSystem()
        {
            try
            {
                CleanTempDir(SystemFilePaths.ProjectTempDir);
                Background.CopyLatestBackgroundToTemp();
            }
            catch (Exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Problems initializing Project file system!");
            }

        }

        /// <summary>
        /// Deletes the directory if present and recreates it, so it exists and is empty afterwards.
        /// Unlike InitializeFileSystem, this logs and rethrows, leaving handling to the caller.
        /// </summary>
        public static void CleanTempDir(string tempDirPath)
        {
            try
            {
                if (Directory.Exists(tempDirPath))
                {
                    FileSystemFuncs.ForceDeleteDir(tempDirPath);
                }
                Directory.CreateDirectory(tempDirPath);
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "CleanTempDir: Cannot clean dir '{0}', '{1}'", new object[]
				{
					tempDirPath,
					ex.Message
				});
                throw;
            }
        }

        /// <summary>
        /// Same command as UserClearAll, but placed at the front of the queue and able to report
        /// progress through feedbackData.
        /// </summary>
        public int SystemClearAll(ProgressFeedbackData feedbackData = null)
        {
            trace.TraceEvent(TraceEventType.Information, 0, "SystemClearAll called.");
            ClearAllClientsCommand clearAllClientsCommand = new ClearAllClientsCommand();
            RegisterFeedback(clearAllClientsCommand, feedbackData);
            return commandQueue.QueueCommand(clearAllClientsCommand, true);
        }

        /// <summary>
        /// Waits on the completion event for up to three minutes; the WaitOne result is not
        /// checked, so the method returns the same way whether the clear finished or the wait timed
        /// out.
        /// </summary>
        public void BlockingClearAll()
        {
            ProgressFeedbackData progressFeedbackData = new ProgressFeedbackData();
            SystemClearAll(progressFeedbackData);
            progressFeedbackData.CompletionResetEvent.WaitOne(TimeSpan.FromMinutes(3.0));
        }

        internal int SystemWaitForConsoleConfig()
        {
            trace.TraceEvent(TraceEventType.Information, 0, "SystemWaitForConsoleConfig called.");
            ConsoleConfigurationWaitCommand command = new ConsoleConfigurationWaitCommand();
            return commandQueue.QueueCommand(command, true);
        }

        /// <summary>
        /// With null feedbackData nothing is registered, and the command is still queued by the
        /// caller.
        /// </summary>
        private void RegisterFeedback(ServerCommand command, ProgressFeedbackData feedbackData)
        {
            if (feedbackData != null)
            {
                feedback.RegisterCommandIdFeedbackHandler(command.JobId, feedbackData);
            }
        }

        /// <summary>
        /// The one runner behind every queuing method; the constructor routes its status changes
        /// into feedback.
        /// </summary>
        private readonly CommandRunner commandQueue = new CommandRunner();

        private readonly CommandFeedback feedback = new CommandFeedback();

        private readonly NotesHelper notesHelper = new NotesHelper();

        private ProjectService theService;

        private BackgroundData background;

        private BackgroundControl backgroundCtrl;

        private ProjectCallbacks callbacks;

        private ClientActions actions;

        private ProxyClientManager clients;

        private readonly ConsoleConfigMonitor configMonitor;

        private ProjectState state;

        /// <summary>
        /// Read by MaxRemoteClientSlots; every entry maps to 2, and any model absent here gets 1
        /// there.
        /// </summary>
        private readonly Dictionary<Model, int> remoteClientSlotsByModel = new Dictionary<Model, int>
		{
			{
				Model.Erlang,
				2
			},
			{
				Model.FourDForce,
				2
			},
			{
				Model.BlueHorseShoeII,
				2
			},
			{
				Model.Fog90Hz,
				2
			},
			{
				Model.Alpha,
				2
			},
			{
				Model.TournConfig3B,
				2
			},
			{
				Model.Tesla,
				2
			},
			{
				Model.K8bLaser,
				2
			},
			{
				Model.Beta,
				2
			},
			{
				Model.Gamma,
				2
			},
			{
				Model.EuropeanHso,
				2
			},
			{
				Model.Fog60Hz,
				2
			},
			{
				Model.K8bFull,
				2
			},
			{
				Model.GiantBrooms,
				2
			},
			{
				Model.GiantSkyBeams,
				2
			},
			{
				Model.SsrmMatrixBoard,
				2
			},
			{
				Model.ArubaSingle,
				2
			},
			{
				Model.Gb3x3Matrix,
				2
			},
			{
				Model.HorizonLaser,
				2
			},
			{
				Model.ArubaDual,
				2
			},
			{
				Model.Custom2,
				2
			},
			{
				Model.EuropeanHsoII,
				2
			},
			{
				Model.LaserTable,
				2
			},
			{
				Model.Aruba3,
				2
			},
			{
				Model.Zambezi,
				2
			}
		};
	}
}
