using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Project.Commands;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Project
{
    /// <summary>
    /// This class will maintain a queue of commands that arrive from clients initiated by ProxyClientManager. The commands are
    /// queued and are passed out one by one to a thread that runs the commands to completion, 
    /// therefore this class also maintains a worker thread of its own. Its job is to accept commands 
    /// from the queue and call their Execute method one by one until the queue is empty. 
    /// 
    /// Large commands may be enqueued by clients, and there may well be many of these, but as nothing can run until 
    /// the current command is finished, the user may wish to cancel queued commands, so there are methods for this. 
    /// Note that the command table does not know about queued commands until they actually get executed. There could 
    /// be commands in the queue that are not in the table. Any command that can be canceled while in the queue has 
    /// to implement a Cancel method and a JobId. 
    /// 
    /// </summary>
    class CommandRunner
    {

        /// <summary>
        /// This class tracks its own queued commands. This is private. 
        /// </summary>
        class CommandQueue
        {
            /// <summary>
            /// Guards the command list; every read and write of commands happens under this lock,
            /// including the snapshot taken in OnContentsChanged.
            /// </summary>
            private readonly object syncRoot = new object();
            /// <summary>
            /// Auto-reset, so one Set releases one waiting Dequeue; a Set with nobody waiting is
            /// kept until the next WaitOne, so an enqueue between TryDequeue and WaitOne is not
            /// lost.
            /// </summary>
            readonly AutoResetEvent contentsChangedEvent = new AutoResetEvent(false);

            readonly List<PRIRORA.ProjectLib.ServerCommand> commands = new List<ServerCommand>();


            public CommandQueue()
            {
            }

            public event EventHandler<ServerCommandInfoListValueEventArgs> ContentsChanged;
            public void Enqueue(ServerCommand command, bool atHead = false)
            {
                lock (this.syncRoot)
                {
                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information,
                        0, "Queue.Enqueue called: ");

                    // atHead lets a command jump the queue; it still waits behind the command
                    // already executing, which is no longer in this list.
                    if (atHead)
                        commands.Insert(0, command);
                    else
                        commands.Add(command);
                    // Raised while the lock is held, so subscribers see the list in the same order
                    // as the change and must not call back into this queue from another thread and
                    // wait on it.
                    OnContentsChanged();

                }

                // Signalled after the lock is released so the woken runner thread can take the
                // lock at once.
                this.contentsChangedEvent.Set();

            }
            /// <summary>
            /// Must be called with syncRoot held; it enumerates commands directly.
            /// </summary>
            void OnContentsChanged()
            {
                // Listener or logging failures are swallowed here so a bad subscriber cannot abort
                // an enqueue, remove or dequeue that has already changed the list.
                try
                {
                    var commandDataList = commands.Select(command => command.CommandData).ToList();

                    string queueText = "";
                    commandDataList.ForEach(data => queueText += data.Id + ":" + data.CmdType + "\n");
                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information,
                        0, string.Format("OnContentsChanged: queue is now: {0}", queueText));

                    var infoList = commandDataList.Select(data => new CommandInfo(data.Id, data.CmdType)).ToList();

                    ContentsChanged?.Invoke(this, new ServerCommandInfoListValueEventArgs(infoList));
                }
                catch (Exception Ex)
                {
                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error,
                        0, string.Format("OnContentsChanged: threw: {0}", Ex));
                }

            }

            /// <summary>
            /// Called to remove a specific element from the queue, by job ID. 
            /// </summary>
            /// <param name="jobId"></param>
            /// <returns></returns>
            public ServerCommand Remove(int jobId)
            {
                lock (this.syncRoot)
                {
                    // JobId is matched against the first hit only; if two queued commands share a
                    // JobId, only the earliest is removed.
                    var element = commands.FirstOrDefault(command => command.JobId == jobId);
                    // if there is such an element enqueued, remove it.
                    var workElem = commands.Remove(element) ? element : null;

                    // Raised even when nothing matched, so displays get a fresh copy on every
                    // cancel attempt.
                    OnContentsChanged();

                    // Null means the job is not queued; it may be executing or already finished.
                    return workElem;
                }
            }

            /// <summary>
            /// Called to remove a group of elements from the queue, all of the same type.
            /// </summary>
            /// <param name="commandType"></param>
            /// <returns></returns>
            public List<ServerCommand> RemoveAllOfType(Type commandType)
            {
                lock (this.syncRoot)
                {
                    // Exact type match only; subclasses of commandType stay queued. The matches
                    // are copied first so the caller gets them in queue order.
                    List<ServerCommand> workElements = new List<ServerCommand>(commands.Where(command => command.GetType() == commandType));

                    if (workElements.Count > 0)
                    {
                        // remove the elements
                        commands.RemoveAll(command => command.GetType() == commandType);
                    }

                    // Raised even when the list is empty, matching Remove.
                    OnContentsChanged();

                    return workElements;
                }
            }

            /// <summary>
            /// Called by the CommandRunner thread to take out the next command. If the queue is empty, the thread will 
            /// block on the contents changed event until the queue fills again. 
            /// </summary>
            /// <returns></returns>
            public ServerCommand Dequeue()
            {
                // Blocks the calling thread indefinitely; only the runner thread should call this.
                ServerCommand dequeuedCommand;

                // Loops because the event can be set by a change that was a removal, leaving the
                // queue still empty after waking.
                do
                {
                    dequeuedCommand = TryDequeue();

                    // if nothing there, do a wait on the contents changed event
                    if (dequeuedCommand == null)
                        contentsChangedEvent.WaitOne();

                } while (dequeuedCommand == null);

                return dequeuedCommand;
            }

            /// <summary>
            /// Try to remove a command from the queue and return it to the caller.
            /// </summary>
            /// <returns></returns>
            private ServerCommand TryDequeue()
            {

                lock (syncRoot)
                {
                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information,
                        0, "Queue.Dequeue called: ");

                    // Head of the list is always served first, so atHead inserts run next.
                    if (commands.Count > 0)
                    {
                        var command = commands[0];
                        commands.RemoveAt(0);
                        OnContentsChanged();
                        return command;
                    }
                    return null;
                }
            }
        }

        const string ThreadName = "Project Server Q-Handler";
        readonly Thread runnerThread;

        public EventHandler<ServerCommandDataEventArgs> CommandStatusChanged;

        ServerCommand currentCommand;
        readonly AssignerFunction queueContentsFunction;
        readonly object currentCommandLock = new object();
        readonly object queueLock = new object();
        readonly CommandQueue queue = new CommandQueue();
        public CommandRunner()
        {
            // Publishes the queue contents to displays under this name; starts with an empty list.
            queueContentsFunction =
                new ProjectStatusAssignerFunction<ServerCommandInfoListValueEventArgs>("ShowfileCommandQueueContents",
                    AssignerRegularity.Global, 0, 0, new ServerCommandInfoListValueEventArgs(),
                    DisplayAs.BaseType);

            queue.ContentsChanged += OnQueueContentsChanged;
            // Background so a command that never returns cannot keep the process alive at exit.
            runnerThread = new Thread(RunCommands) { Name = ThreadName, IsBackground = true };
            runnerThread.Start();
            ThreadManager.Add(runnerThread);
        }
        static readonly SeverityTraceSource traceSource = new SeverityTraceSource("CommandQueue",
            System.Diagnostics.SourceLevels.Error);
        /// <summary>
        /// Entry point for queuing a command. This can be called by anyone with a reference to 
        /// the singleton at global scope, or in any thread, to queue a command up to run later. 
        /// </summary>
        /// <param name="command">The command to run.</param>
        /// <param name="atHead">Put the command at the head of the list if true, else put it at the tail. Default is to put it at the tail.</param>
        /// <returns>A positive integer that is the command ID/Job ID.</returns>
        /// <exception cref="ProjectCommandException">Thrown for errors deep inside the queuing logic</exception>
        public int QueueCommand(ServerCommand command, bool atHead = false)
        {
            try
            {
                // queueLock keeps an enqueue and its status event from interleaving with a cancel,
                // so a cancel cannot remove a command before its queued status has been raised.
                lock (queueLock)
                {
                    ServerCommandData commandData = command.CommandData;

                    queue.Enqueue(command, atHead);

                    // Raised after the enqueue, so a listener receiving this status can already
                    // cancel the job.
                    RaiseCommandStatus(commandData);

                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information,
                        0, string.Format("QueueCommand: queued command {0}", command));
                }
            }
            catch (Exception Ex)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error,
                    0, string.Format("QueueCommand: exception {0}", Ex));
                // Any failure, including a null command, is wrapped so callers only need to catch
                // ProjectCommandException.
                throw new ProjectCommandException("Cannot queue command.", Ex);
            }

            // Read outside the lock; the command may already be executing by now.
            return command.JobId;
        }

        void RaiseCommandStatus(ServerCommandData commandData)
        {
            // Listeners get a copy, so they cannot change the data the command still holds.
            CommandStatusChanged?.Invoke(this, new ServerCommandDataEventArgs(new ServerCommandData(commandData)));
        }

        /// <summary>
        /// The running thread. 
        /// It may run away so the thread is left in background mode.
        /// </summary>
        void RunCommands()
        {
            ThreadManager.Add((string)null); // adopt this thread, name comes from Thread creation parameter

            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information,
                0, "CommandRunner start");

            // The flag is only checked between commands; a thread blocked in Dequeue with an empty
            // queue stays there until another enqueue or process exit.
            while (!LifetimeManagement.ApplicationIsShuttingDown)
            {

                try
                {
                    ServerCommand command = queue.Dequeue();

                    // order is important here otherwise you can lose a command status callback:
                    // a command could finish and report back before currentCommand was set.
                    lock (currentCommandLock)
                    {
                        this.currentCommand = command;

                        // The handler is never removed, so a command run twice would report each
                        // status twice.
                        currentCommand.CommandStatusHandler += OnCommandStatus;
                    }

                    // Runs outside currentCommandLock so TryCancelCommand can reach RequestCancel
                    // while the command is executing.
                    command.Execute();

                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information,
                        0, string.Format("CommandRunner finished command {0}", command));
                }
                catch (Exception Ex)
                {
                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error,
                        0, string.Format("CommandRunner Exception: {0}", Ex));

                    // this thread must not die because this is only running command processing thread.
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        throw;
                }
                finally
                {
                    // Cleared even when Execute throws, so a failed command can no longer be
                    // targeted by a cancel.
                    lock (currentCommandLock)
                    {
                        // clear once done
                        this.currentCommand = null;
                    }
                }
            }
        }
        void OnCommandStatus(object sender, ServerCommandDataEventArgs e)
        {
            RaiseCommandStatus(new ServerCommandData(e.Data));
        }
        void OnQueueContentsChanged(object sender, ServerCommandInfoListValueEventArgs e)
        {
            queueContentsFunction.SendToDisplays(e);
        }

        /// <summary>
        /// This method will attempt to cancel a command given its unique ID/job ID. 
        /// Note that a command once passed out to the CommandRunner, which may call its 
        /// Execute method, at which point it can no longer be canceled. If it is queued 
        /// but not yet passed out, it can be. 
        /// </summary>
        /// <param name="jobId">The job ID of a command in the queue.</param>
        /// <returns>An enum describing whether the cancel request succeeded or failed.</returns>
        internal CancelRequestState TryCancelCommand(int jobId)
        {
            // The queue is tried first; a queued command is removed outright and never sees
            // Execute.
            lock (queueLock)
            {
                // the command could be in the queue, in which case we can just remove it
                ServerCommand workElement = queue.Remove(jobId);

                if (workElement != null)
                {
                    // notify caller who canceled that we could do that
                    workElement.CommandData.State = CommandState.RemovedFromQueue;
                    RaiseCommandStatus(workElement.CommandData);
                    return CancelRequestState.Finished;
                }
            }

            // or, if failing that, test the one currently executing to see if it is the one
            // and request its cancellation, else reject.
            lock (currentCommandLock)
            {
                // Once executing, the command decides for itself whether it can stop; its answer
                // is returned as is.
                if (currentCommand != null && currentCommand.JobId == jobId)
                    return currentCommand.RequestCancel();

                traceSource.TraceEvent(
                    System.Diagnostics.TraceEventType.Error, 0,
                    string.Format("TryCancelCommand: Error, could not find a command with ID {0}", jobId));

                // Covers unknown IDs and commands that have already finished.
                return CancelRequestState.Rejected;
            }
        }
    }
}
