/*
 * Runs server commands one at a time, in queue order, on a dedicated background thread, and
 * reports their state changes and the queue contents to listeners. QueueCommand puts a command
 * into the inner CommandQueue, at the back or at the front, and raises CommandStateChanged. The
 * runner thread blocks in WaitForCommand, records the dequeued command as current, forwards that
 * command's own status events, executes it and then clears it. TryCancelCommand first tries to
 * pull the job out of the queue and, failing that, asks the running command to cancel. Every
 * change to the queue list publishes the commands' ids and types to displays through an assigner
 * function.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Project.Commands;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace Project
{
	internal class CommandQueueRunner
	{
        private const string ThreadName = "Project Server Q-Handler";
		private readonly Thread runnerThread;
		/// <summary>
		/// Invoked with a new ServerCommandData built from the command's data whenever a command is
		/// queued, removed from the queue or reports a status change.
		/// </summary>
		public EventHandler<ServerCommandDataEventArgs> CommandStateChanged;
		/// <summary>
		/// The command being executed, or null between commands; it is read and written only under
		/// currentCommandLock.
		/// </summary>
		private ServerCommand currentCommand;
		private readonly AssignerFunction queueContentsFunction;
		private readonly object currentCommandLock = new object();
		private readonly object queueLock = new object();
		private readonly CommandQueue queue = new CommandQueue();

		public CommandQueueRunner()
		{
            queueContentsFunction = new ProjectStatusAssignerFunction<ServerCommandInfoListValueEventArgs>("ShowfileCommandQueueContents", AssignerRegularity.Slow, 0, 0, new ServerCommandInfoListValueEventArgs(), DisplayAs.UtilsDisplay_FCToNumberOrZero);
            queue.ContentsChanged += OnQueueContentsChanged;
			// A background thread, so it does not keep the process alive; it starts at once and
			// loops for the rest of the runner's lifetime.
			runnerThread = new Thread(RunCommands) { Name = ThreadName, IsBackground = true };
			runnerThread.Start();
            ThreadManager.Add(runnerThread);
        }

        private static readonly SeverityTraceSource Log = new SeverityTraceSource("CommandQueue", SourceLevels.Error);

        public int QueueCommand(ServerCommand command, bool atFront = false)
        {
            try
            {
                lock (queueLock)
                {
                    var cmdData = command.CommandData;
                    queue.Enqueue(command, atFront);
                    // The state change is raised while queueLock is held, so a cancel of the same
                    // job cannot report RemovedFromQueue before listeners hear that it was queued.
                    RaiseCommandStateChanged(cmdData);
                    Log.TraceEvent(TraceEventType.Information, 0, "QueueCommand: queued command {0}", command);
                }
            }
            catch (Exception ex)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "QueueCommand: exception {0}", ex);
                // Any failure is logged and rethrown wrapped, with the original as inner
                // exception, so callers see one exception type.
                throw new ProjectCommandException("Cannot queue command.", ex);
            }
            // The returned job id is the key TryCancelCommand uses to find this command later.
            return command.JobId;
        }

		private void RaiseCommandStateChanged(ServerCommandData data)
		{
            CommandStateChanged?.Invoke(this, new ServerCommandDataEventArgs(new ServerCommandData(data)));
        }

		private void RunCommands()
		{
            ThreadManager.Add((string)null);
            Log.TraceEvent(TraceEventType.Information, 0, "CommandRunner start");
			// The shutdown flag is checked only between commands, since WaitForCommand blocks
			// until something is queued.
			while (!LifetimeManagement.ApplicationIsShuttingDown)
			{
				try
				{
                    var serverCommand = queue.WaitForCommand();
                    lock (currentCommandLock)
                    {
                        currentCommand = serverCommand;
                        // The handler is subscribed before Execute, so status changes raised
                        // during execution reach CommandStateChanged.
                        currentCommand.CommandStatusHandler += OnCommandStatusChanged;
                    }
                    serverCommand.Execute();
					Log.TraceEvent(TraceEventType.Information, 0, "CommandRunner finished command {0}", serverCommand);
				}
				catch (Exception ex)
				{
					Log.TraceEvent(TraceEventType.Error, 0, "CommandRunner Exception: {0}", ex);
                    // When the process setting asks for it, the exception is rethrown, which
                    // leaves the loop and ends this thread after the finally block runs; otherwise
                    // the loop goes on to the next command.
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess) throw;
				}
				finally
				{
					lock (currentCommandLock)
					{
						// Cleared on success and on failure alike, so TryCancelCommand never
						// matches a command that has already finished.
						currentCommand = null;
					}
				}
			}
		}

        private void OnCommandStatusChanged(object sender, ServerCommandDataEventArgs e)
        {
            RaiseCommandStateChanged(new ServerCommandData(e.Data));
        }

		private void OnQueueContentsChanged(object sender, ServerCommandInfoListValueEventArgs e)
		{
            queueContentsFunction.SendToDisplays(e);
		}

        internal CancelRequestState TryCancelCommand(int jobId)
		{
			lock (queueLock)
			{
				// Try to remove from the queue
                var jobFromQueue = queue.Remove(jobId);
				// A job that is still waiting is taken out and marked RemovedFromQueue, which
				// counts as finished at once.
				if (jobFromQueue != null)
				{
					jobFromQueue.CommandData.State = CommandState.RemovedFromQueue;
					RaiseCommandStateChanged(jobFromQueue.CommandData);
					return CancelRequestState.Finished;
				}
			}
			lock (currentCommandLock)
			{
                // Only the running command can be asked, and its RequestCancel decides the
                // returned state. A job id found in neither place, e.g. one that has already
                // finished, is Rejected.
                if (this.currentCommand != null && this.currentCommand.JobId == jobId)
                {
                    return this.currentCommand.RequestCancel();
                }
                Log.TraceEvent(TraceEventType.Error, 0,
                    "TryCancelCommand: Error, could not find a command with ID {0}", jobId);
                return CancelRequestState.Rejected;
            }
        }

	    private class CommandQueue
		{
            private readonly object syncRoot = new object();
            /// <summary>
            /// Auto-reset signal that each Enqueue sets once, after syncRoot has been released.
            /// </summary>
            private readonly AutoResetEvent commandAvailable = new AutoResetEvent(false);
	        private readonly List<ServerCommand> commands = new List<ServerCommand>();

			public event EventHandler<ServerCommandInfoListValueEventArgs> ContentsChanged;

            public void Enqueue(ServerCommand command, bool atFront = false)
            {
                lock (syncRoot)
                {
                    CommandQueueRunner.Log.TraceEvent(TraceEventType.Information, 0, "Queue.Enqueue called: ");
                    // A front insert places the command at index 0, so it is the next one
                    // dequeued, ahead of commands queued earlier.
                    if (atFront) commands.Insert(0, command);
                    else commands.Add(command);
                    OnContentsChanged();
                }
                commandAvailable.Set();
            }

			private void OnContentsChanged()
			{
                try
                {
                    string queueDescription = "";
                    var serverCommandData = commands.Select(ServerCommand => ServerCommand.CommandData).ToList();
                    // Builds one Id:CmdType line per command, used only for the trace log.
                    serverCommandData.ForEach(ServerCommandData => queueDescription += ServerCommandData.Id + ":" +
                        ServerCommandData.CmdType + "\n");
                    Log.TraceEvent(TraceEventType.Information, 0,
                        "OnContentsChanged: queue is now: {0}", queueDescription);
                    var commandInfos = serverCommandData.Select(ServerCommandData => new CommandInfo(ServerCommandData.Id, ServerCommandData.CmdType)).ToList();
                    // Runs inside the caller's syncRoot lock, so handlers see the list as it
                    // stands right after the change; any exception is logged and swallowed, so the
                    // queue operation still completes.
                    ContentsChanged?.Invoke(this, new ServerCommandInfoListValueEventArgs(commandInfos));
                }
                catch (Exception e)
                {
                    Log.TraceEvent(TraceEventType.Error, 0, "OnContentsChanged: threw: {0}", e);
                }
            }
		    public ServerCommand Remove(int jobId)
			{
                lock (syncRoot)
                {
                    var toRemovec = commands.FirstOrDefault(ServerCommand => (ServerCommand.JobId == jobId));
                    // An unknown job id gives null, and ContentsChanged is raised even when
                    // nothing was removed.
                    var result = commands.Remove(toRemovec) ? toRemovec : null;
                    OnContentsChanged();
                    return result;
                }
			}

            public List<ServerCommand> RemoveAllOfType(Type commandType)
			{
				lock (syncRoot)
				{
                    // Matches the exact runtime type only, so subclasses of commandType stay
                    // queued; the removed commands are returned, as an empty list if none matched.
                    var toRemovec = commands.Where(ServerCommand => (ServerCommand.GetType() == commandType)).ToList();
                    if (toRemovec.Count > 0)
					{
                        commands.RemoveAll(ServerCommand => (ServerCommand.GetType() == commandType));
                    }
                    OnContentsChanged();
					return toRemovec;
				}
			}

			public ServerCommand WaitForCommand()
			{
			    ServerCommand result;
                do
                {
                    result = TryDequeue();
                    // The list is tried before waiting because two Enqueue calls can leave a
                    // single signal; the second command is then picked up on the next call without
                    // waiting.
                    if (result == null) commandAvailable.WaitOne();
                }
                while (result == null);
				return result;
			}

            private ServerCommand TryDequeue()
            {
                lock (syncRoot)
                {
                    CommandQueueRunner.Log.TraceEvent(TraceEventType.Information, 0, "Queue.Dequeue called: ");
                    if (commands.Count > 0)
                    {
                        // Always takes index 0, so commands run first in, first out, apart from
                        // front inserts.
                        var serverCommand = commands[0];
                        commands.RemoveAt(0);
                        OnContentsChanged();
                        return serverCommand;
                    }
                    return null;
				}
			}
		}
	}
}
