/*
 * Serves as the base for commands the project server queues. Each instance takes the next job id
 * from a static counter, keeps its target proxies, and holds its progress in a ServerCommandData
 * whose copies are published through CommandStatusHandler. Execute asks the subclass for a main
 * work element and a cancel-recovery element, wires their status events, and refuses to start when
 * no usable target exists; otherwise it runs the main work. Depending on the resulting ExecStatus
 * it then runs error or cancel recovery. It always ends by restoring the GC mode and publishing
 * Finished. OnMainStatusChange turns work element events into command status.
 */
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace PRIRORA.ProjectLib
{
	public abstract class ServerCommand
	{
	    /// <summary>
	    /// Shared by all commands in the process; the first command gets id 0 and each constructor
	    /// call takes the next.
	    /// </summary>
	    private static int nextJobId;

		private readonly bool isInDevelopmentMode = ProcessUtil.IsInDevelopmentMode;

    	private readonly List<ProxyClient> proxies;

		private static readonly SeverityTraceSource trace = new SeverityTraceSource("ServerCommand", SourceLevels.Warning);

	    public int JobId
		{
			get
			{
				return jobId;
			}
			private set
			{
				jobId = value;
			}
		}

		public string Description
		{
			get
			{
				return description;
			}
			private set
			{
				description = value;
			}
		}

        public ThreadPriority? Priority
		{
			get
			{
				return priority;
			}
			private set
			{
				priority = value;
			}
		}

		/// <summary>
		/// The getter hands out a new object built from the internal data. OnMainStatusChange edits
		/// such an object and assigns it back. The setter stores and publishes it only when Equals
		/// finds a difference.
		/// </summary>
		public ServerCommandData CommandData
		{
			get
			{
				return new ServerCommandData(commandData);
			}
			private set
			{
				if (!commandData.Equals(value))
				{
					commandData = value;
					CallCommandStatusHandler(new ServerCommandDataEventArgs(CommandData));
				}
			}
		}

		/// <summary>
		/// This setter and the two below write straight into commandData and raise no status event;
		/// the change shows up in the next published copy.
		/// </summary>
		protected string CommandFilePath
		{
			get
			{
				return commandData.FilePath;
			}
			set
			{
				commandData.FilePath = value;
			}
		}

		public bool NeedsModalDialog
		{
			get
			{
				return commandData.NeedsModalDialog;
			}
			set
			{
				commandData.NeedsModalDialog = value;
			}
		}

		public bool NeedsStatusBarIndicator
		{
			get
			{
				return commandData.NeedsStatusBarIndicator;
			}
			set
			{
				commandData.NeedsStatusBarIndicator = value;
			}
		}

		/// <summary>
		/// Recomputed on every read, dropping proxies with DisabledForServerCommands set. A proxy
		/// disabled after construction is therefore excluded from the checks in Execute, even
		/// though TargetClientDetails was captured earlier.
		/// </summary>
		protected List<ProxyClient> TargetProxies
		{
			get
			{
				return proxies.Where((ProxyClient proxy) => !proxy.DisabledForServerCommands).ToList();
			}
		}

		protected WorkElement MainWorkElement
		{
			get
			{
				return mainWorkElement;
			}
			set
			{
				mainWorkElement = value;
			}
		}

		protected WorkElement ErrorRecoveryWorkElement
		{
			get
			{
				return errorRecoveryWorkElement;
			}
			set
			{
                errorRecoveryWorkElement = value;
			}
		}

		protected WorkElement CancelRecoveryWorkElement
		{
			get
			{
				return cancelRecoveryWorkElement;
			}
			set
			{
				cancelRecoveryWorkElement = value;
			}
		}

		/// <summary>
		/// Commands with neither a modal dialog nor a status bar indicator trace their start and
		/// finish at Verbose; others use Information.
		/// </summary>
		private TraceEventType CommandTraceType
		{
			get
			{
				if (!NeedsModalDialog && !NeedsStatusBarIndicator)
				{
					return TraceEventType.Verbose;
				}
				return TraceEventType.Information;
			}
		}

		public EventHandler<ServerCommandDataEventArgs> CommandStatusHandler;

		private int jobId;

		private string description;

		private ThreadPriority? priority;

		private ServerCommandData commandData = new ServerCommandData();

		private WorkElement mainWorkElement;

		private WorkElement errorRecoveryWorkElement;

		private WorkElement cancelRecoveryWorkElement;

		/// <summary>
		/// Marks the data pending with "Please wait" and captures the details of proxies not
		/// disabled at this moment. The list is kept by reference, so later reads of TargetProxies
		/// re-check the same proxies.
		/// </summary>
		protected ServerCommand(string description, List<ProxyClient> proxies, ThreadPriority? priority = null)
		{
			JobId = nextJobId++;
			Description = description;
			Priority = priority;
			commandData.LastMessage = "Please wait";
			commandData.CmdType = ServerCommandEx.GetCommandType(this);
			commandData.State = CommandState.CommandPending;
			commandData.Id = JobId;
			commandData.CommandDescription = Description;
			this.proxies = proxies;
			commandData.TargetClientDetails = (from proxy in TargetProxies select proxy.Details).ToList();
		}

		/// <summary>
		/// CreateMainWorkElement and CreateCancelRecoveryWorkElement must run before
		/// ConnectStatusHandlers, whose asserts need both. The later branches read
		/// commandData.ExecStatus, which events from the work elements update through
		/// OnMainStatusChange.
		/// </summary>
		public void Execute()
		{
			var environmentTickCount = Environment.TickCount;
			try
			{
				trace.TraceEvent(CommandTraceType, 0, "Showfile Command {0} (Job ID {1}) starting", commandData.CmdType, JobId);
				CreateMainWorkElement();
				CreateCancelRecoveryWorkElement();
				ConnectStatusHandlers();
				commandData.State = CommandState.CommandExecuting;
				commandData.ExecPhase = WorkPhase.MainWorkPhase;
				CallCommandStatusHandler(new ServerCommandDataEventArgs(CommandData));
				// The checks run in order and the first failure wins: no enabled target, then any
				// target not assigned to data, then any target whose comms are not ready. Each
				// sets Error without running the main work, which leads into error recovery below.
				if (TargetProxies.Count == 0)
				{
					commandData.ExecStatus = WorkStatus.Error;
					commandData.ErrorMessage = "No clients were available to run the command.";
				}
				else if (TargetProxies.Any((ProxyClient proxy) => !proxy.Details.AssignedToData()))
				{
					commandData.ExecStatus = WorkStatus.Error;
					commandData.ErrorMessage = "One or more clients could not be used in command.";
				}
				else if (TargetProxies.Any((ProxyClient proxy) => !proxy.CommsReady))
				{
					commandData.ExecStatus = WorkStatus.Error;
					commandData.ErrorMessage = "One or more clients' connections were lost before the command started.";
				}
				else
				{
				    RunMainWork();

				}
				// The error-recovery element is only created on this path. ExecStatus is reset to
				// Unknown so the recovery element's own events decide the final status. Any other
				// status, such as Finished, runs neither recovery.
				if (commandData.ExecStatus == WorkStatus.Error)
				{
					CreateErrorRecoveryWorkElement();
                    ErrorRecoveryWorkElement.WorkElementStatusChange += OnMainStatusChange;
                    commandData.ExecPhase = WorkPhase.ErrorRecoveryPhase;
					commandData.ExecStatus = WorkStatus.Unknown;
					RunErrorRecoveryWork();
				}
				else if (commandData.ExecStatus == WorkStatus.Cancelled)
				{
					commandData.ExecPhase = WorkPhase.CancelRecoveryPhase;
					commandData.ExecStatus = WorkStatus.Unknown;
					RunCancelWork();
				}
			}
			finally
			{
			    // Runs even when a step above throws, so the GC mode is restored and Finished is
			    // published in every case.
			    Singleton<PRIRORA.ProjectLib.Project>.Instance.GcModeControl.RestoreGcMode();
				commandData.State = CommandState.CommandFinished;
				CallCommandStatusHandler(new ServerCommandDataEventArgs(CommandData));
				trace.TraceEvent(CommandTraceType, 0, string.Format("Showfile command {0} (Job ID {1}) finished in {2}ms.", commandData.CmdType, JobId, Environment.TickCount - environmentTickCount));
			}
		}

		/// <summary>
		/// Rejected until a cancel-recovery element exists, which Execute creates before the main
		/// work runs; after that the request goes to the main element, and its answer is returned.
		/// </summary>
		public CancelRequestState RequestCancel()
		{
			if (CancelRecoveryWorkElement != null)
			{
				return MainWorkElement.RequestCancel();
			}
			return CancelRequestState.Rejected;
		}

		protected virtual void CreateErrorRecoveryWorkElement()
		{
			ErrorRecoveryWorkElement = new DummyWorkElement(JobId, "Dummy Error recovery work");
		}

		protected virtual void CreateCancelRecoveryWorkElement()
		{
			CancelRecoveryWorkElement = new DummyWorkElement(JobId, "Dummy Cancellation recovery work");
		}

		protected abstract void CreateMainWorkElement();

		/// <summary>
		/// Exceptions are logged and not rethrown, so the recovery Execute chooses depends only on
		/// the ExecStatus set by status events.
		/// </summary>
		private void RunMainWork()
		{
			try
			{
				MainWorkElement.Run();
			}
			catch (WorkElementInvalidOperationException ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, "RunMainWork() exception in {0}", ex.SourceElementInfo);
				trace.TraceEvent(TraceEventType.Error, 0, "RunMainWork() Work item exception details: {0}", ex.InnerException);
			}
			catch (Exception ex2)
			{
				trace.TraceEvent(TraceEventType.Error, 0, "RunMainWork() Exception: {0}", ex2);
			}
		}

		private void RunErrorRecoveryWork()
		{
			try
			{
				ErrorRecoveryWorkElement.Run();
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, "RunErrorRecoveryWork() Exception: {0}", ex);
			}
		}

		private void RunCancelWork()
		{
			try
			{
				CancelRecoveryWorkElement.Run();
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, "RunCancelWork() Exception: {0}", ex);
			}
		}

		protected void ConnectStatusHandlers()
		{
			PriroraAssert.Assert(MainWorkElement != null);
			PriroraAssert.Assert(CancelRecoveryWorkElement != null);
            MainWorkElement.WorkElementStatusChange += OnMainStatusChange;
            CancelRecoveryWorkElement.WorkElementStatusChange += OnMainStatusChange;
		}

		/// <summary>
		/// Edits a copy and assigns it back at the end, so the setter publishes at most once per
		/// event. With Description "Save all" and user message "disk full", an error event yields
		/// "Save all failed: disk full".
		/// </summary>
		private void OnMainStatusChange(object sender, WorkElementStatusChangeEventArgs e)
		{
			try
			{
				ServerCommandData serverCommandData = CommandData;
				WorkElement workElement = sender as WorkElement;
				WorkElementErrorEventArgs workElementErrorEventArgs = e as WorkElementErrorEventArgs;
				if (workElementErrorEventArgs != null)
				{
					serverCommandData.ExecStatus = WorkStatus.Error;
					serverCommandData.ErrorMessage = Description + " failed: " + workElementErrorEventArgs.UserErrorMessage;
				}
				else
				{
					switch (e.EventType)
					{
					case StatusChangeEventType.Started:
						serverCommandData.ExecStatus = WorkStatus.Started;
						break;
					case StatusChangeEventType.Finished:
						// A finish from a nested source element does not mark the command
						// Finished; only the sender's own finish does. Output data is still
						// collected from any finishing element.
						if (e.SourceElement == workElement)
						{
							serverCommandData.ExecStatus = WorkStatus.Finished;
						}
                            CollectElementOutputData(e.SourceElement, serverCommandData);
						break;
					case StatusChangeEventType.Cancelled:
						serverCommandData.ExecStatus = WorkStatus.Cancelled;
						break;
					default:
						// The throw is caught below and logged, so an unknown event type leaves
						// the published data unchanged.
						throw new ArgumentException("Unknown WorkElement status change argument", "e");
					}
				}
				// A sender that is not a WorkElement reports 100 percent.
				serverCommandData.CompletionPercent = ((workElement != null) ? workElement.CompletionPercent : 100);
				serverCommandData.LastMessage = GetStatusMessage(sender, e);
				TraceStatusChange(sender, e);
				CommandData = serverCommandData;
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, "OnMainStatusChange: exception during processing: {0}", ex);
			}
		}

		/// <summary>
		/// Outside development mode and without Verbose tracing, the message is the sender's
		/// description, meaning the element the command subscribed to. Otherwise it is the
		/// description of the element where the change began, which may be nested.
		/// </summary>
		private string GetStatusMessage(object sender, WorkElementStatusChangeEventArgs e)
		{
			if (!isInDevelopmentMode && !trace.Switch.ShouldTrace(TraceEventType.Verbose))
			{
				if (!(sender is WorkElement))
				{
					return "Something went wrong!";
				}
				return (sender as WorkElement).Info.UserDescription;
			}
			return e.SourceElement.Info.UserDescription;
		}

		private void TraceStatusChange(object sender, WorkElementStatusChangeEventArgs e)
		{
			if (trace.Switch.ShouldTrace(TraceEventType.Verbose))
			{
				trace.TraceEvent(TraceEventType.Verbose, 0, "StatusChange: Source={0} Sender={1}", e, e.SourceElement);
			}
		}

		/// <summary>
		/// Adds each non-null item not already in Result, so repeated Finished events do not
		/// duplicate output; items added before an exception stay.
		/// </summary>
		private void CollectElementOutputData(WorkElement element, ServerCommandData data)
		{
			try
			{
				foreach (WorkElementData item in element.FeedbackData)
				{
					if (item != null && !data.Result.Contains(item))
					{
						data.Result.Add(item);
					}
				}
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, "CollectElementOutputData: Exception {0}", ex);
			}
		}

		/// <summary>
		/// The delegate is copied before the null check, and handler exceptions are logged rather
		/// than propagated, so a failing subscriber cannot break Execute.
		/// </summary>
		private void CallCommandStatusHandler(ServerCommandDataEventArgs args)
		{
			try
			{
				EventHandler<ServerCommandDataEventArgs> commandStatusHandler = CommandStatusHandler;
				if (commandStatusHandler != null)
				{
					commandStatusHandler(this, args);
				}
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, "CallCommandStatusHandler: Exception during command status callbacks: {0}", ex);
			}
		}

		public override string ToString()
		{
			return string.Format("{0} {1} {2} {3}", GetType().Name, JobId, Description, CommandData.State);
		}
	}
}
