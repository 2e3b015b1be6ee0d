/*
 * Receives callbacks from the system start sequencer service and turns each one into work on a
 * thread-pool task, so the service's call returns without waiting for that work. Most callbacks
 * run one of seven delegates supplied by the constructor. Each task names its thread for
 * debugging, runs its work, traces any exception to a shared trace source and clears the name
 * again, so a failing delegate never reaches the caller. Progress percentages are the only
 * callbacks that are ordered: they are chained onto one task under a lock so they arrive in
 * sequence, while every other callback runs independently and may overlap with the rest.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading.Tasks;
using PRIRORA.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.SystemStartSequencerService;
using PRIRORA.UtilsLib;

namespace SystemStartSequencerClient
{
    /// <summary>
    /// With UseSynchronizationContext set to false, WCF does not marshal callbacks to the context
    /// that was current when the channel opened, so these methods must not assume they run on any
    /// particular thread.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false)]
    internal class DirectoryOptionsPaneEditor : ISystemStartSequencerCallback
    {
        /// <summary>
        /// Static, so every instance writes to the same trace source. Scheduling failures and task
        /// failures are both reported here.
        /// </summary>
        private static readonly SeverityTraceSource selectionStream =
            new SeverityTraceSource("SystemStartSequencerCallbackHandler");

        /// <summary>
        /// Lock object that guards reads and writes of queryEnabled in TotalStartupProgress.
        /// </summary>
        private readonly object dataInstance = new object();

        private readonly Action currentPath;
        private readonly Action currentWindow;
        private readonly Action parentNames;
        private readonly Action<int> versionSet;
        private readonly Action<DetailedProgressEventArgs> wrapperToken;
        private readonly Action rootWindow;
        private readonly Action outputToken;
        /// <summary>
        /// Tail of the progress chain. It is null until the first TotalStartupProgress call, and
        /// each later call replaces it with a continuation.
        /// </summary>
        private Task queryEnabled;

        /// <summary>
        /// Arguments bind by position: the first runs on Close, the second on
        /// PrintStacktraceToLogfile, the third on BeginClose, the fourth receives
        /// TotalStartupProgress percentages, the fifth receives DetailedProgress arguments, the
        /// sixth runs on BringToFront and the seventh on ResetWindowAttributes. The parameter names
        /// do not match the fields they fill.
        /// </summary>
        public DirectoryOptionsPaneEditor(Action valuesDisposed, Action currentPath, Action currentWindow,
            Action<int> parentNames, Action<DetailedProgressEventArgs> versionSet, Action wrapperToken,
            Action rootWindow)
        {
            this.currentPath = valuesDisposed;
            this.currentWindow = currentPath;
            this.parentNames = currentWindow;
            this.versionSet = parentNames;
            this.wrapperToken = versionSet;
            this.rootWindow = wrapperToken;
            outputToken = rootWindow;
        }

        /// <summary>
        /// Calls no delegate and only writes the application name sent by the server to the
        /// console.
        /// </summary>
        public void Reply(string appName)
        {
            try
            {
                // The outer catch only sees failures to queue the task. Anything thrown while the
                // task runs is handled by the inner catch.
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName(
                            "SSSCallbackHandler.Reply");
                        Console.WriteLine("Reply: callback from server: " + appName + ".");
                    }
                    catch (Exception e)
                    {
                        selectionStream.TraceEvent(TraceEventType.Error, 0, $"ReplyTask: Failed with {e}");
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
            catch (Exception e)
            {
                selectionStream.TraceEvent(TraceEventType.Error, 0, $"Reply: Failed with {e}");
            }
        }

        public void Close()
        {
            try
            {
                Task.Run(() => CloseTask());
            }
            catch (Exception e)
            {
                selectionStream.TraceEvent(TraceEventType.Error, 0, $"Close: Failed with {e}");
            }
        }

        public void PrintStacktraceToLogfile()
        {
            try
            {
                Task.Run(() => PrintStackTraceToLogfileTask());
            }
            catch (Exception e)
            {
                selectionStream.TraceEvent(TraceEventType.Error, 0, $"PrintStackTraceToLogfile: Failed with {e}");
            }
        }

        public void BeginClose()
        {
            try
            {
                Task.Run(() => BeginCloseTask());
            }
            catch (Exception e)
            {
                selectionStream.TraceEvent(TraceEventType.Error, 0, $"BeginClose: Failed with {e}");
            }
        }

        public void ForceGarbageCollection()
        {
            try
            {
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName(
                            "SSSCallbackHandler.ForceGarbageCollection");
                        selectionStream.TraceEvent(TraceEventType.Error, 0,
                            "ForceGarbageCollectionTask: Asked to force garbage collection.");
                        // Environment.TickCount is an int in milliseconds. Subtracting the start
                        // value with unchecked int arithmetic gives the elapsed time even if the
                        // counter wraps during collection.
                        int startTick = Environment.TickCount;
                        GarbageTest.ForceGc2("System Start Sequencer", true);
                        // Both messages use the Error event type, the same one used for failures.
                        selectionStream.TraceEvent(TraceEventType.Error, 0,
                            "ForceGarbageCollectionTask: Garbage collection took {0}ms",
                            Environment.TickCount - startTick);
                    }
                    catch (Exception e)
                    {
                        selectionStream.TraceEvent(TraceEventType.Error, 0,
                            $"ForceGarbageCollectionTask: Failed with {e}");
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
            catch (Exception e)
            {
                selectionStream.TraceEvent(TraceEventType.Error, 0, $"ForceGarbageCollection: Failed with {e}");
            }
        }

        /// <summary>
        /// Body of one link in the progress chain. Because it catches everything itself, the task
        /// it runs in never faults, and the next continuation always receives a completed
        /// antecedent.
        /// </summary>
        private void TotalStartupProgressAsync(int progressPercent)
        {
            try
            {
                ThreadManager.AddAndSetDebugName(
                    "SSSCallbackHandler.TotalStartupProgressAsync");
                versionSet(progressPercent);
            }
            catch (Exception e)
            {
                selectionStream.TraceEvent(TraceEventType.Error, 0, $"TotalStartupProgressAsync: Failed with {e}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        public void TotalStartupProgress(int progressPercent)
        {
            try
            {
                // The lock makes reading and replacing the chain tail atomic. Without it, two
                // concurrent calls could both continue from the same tail, and one update could
                // run out of order or in parallel with the other.
                lock (dataInstance)
                {
                    // First call: there is no tail yet, so a new task starts the chain. For
                    // example, 10, 40 and 80 arriving in that order produce a Task.Run for 10,
                    // then continuations for 40 and 80, so the delegate sees 10, 40, 80.
                    if (queryEnabled == null)
                        queryEnabled = Task.Run(() => TotalStartupProgressAsync(progressPercent));
                    else
                    {
                        // With default continuation options, the continuation runs however the
                        // previous link ended. TaskScheduler.Default keeps it on the thread pool
                        // rather than any ambient scheduler. progressPercent is captured per call,
                        // so each link reports its own value.
                        queryEnabled = queryEnabled.ContinueWith(sp => TotalStartupProgressAsync(progressPercent),
                            TaskScheduler.Default);
                    }
                }
            }
            catch (Exception e)
            {
                selectionStream.TraceEvent(TraceEventType.Error, 0, $"TotalStartupProgress: Failed with {e}");
            }
        }

        public void InformLocalEndpoints(List<string> localEndpoints)
        {
            try
            {
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName(
                            "SSSCallbackHandler.InformLocalEndpoints");
                        // The endpoint list is passed on as received to the network database
                        // singleton. No delegate from the constructor is used here.
                        PRIRORA.NetworkDatabaseLib.NetworkDatabase.Instance.InformLocalEndpoints(localEndpoints);
                    }
                    catch (Exception e)
                    {
                        selectionStream.TraceEvent(TraceEventType.Error, 0,
                            $"InformLocalEndpointsTask: Failed with {e}");
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
            catch (Exception e)
            {
                selectionStream.TraceEvent(TraceEventType.Error, 0,
                    $"InformLocalEndpoints: Failed with {e}");
            }
        }

        public void DetailedProgress(DetailedProgressEventArgs detailedProgressEventArgs)
        {
            try
            {
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName(
                            "SSSCallbackHandler.DetailedProgress");
                        // Unlike progress percentages, detailed progress updates are not chained,
                        // so two updates sent close together may reach the delegate in either
                        // order.
                        wrapperToken(detailedProgressEventArgs);
                    }
                    catch (Exception e)
                    {
                        selectionStream.TraceEvent(TraceEventType.Error, 0, $"DetailedProgressTask: Failed with {e}");
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
            catch (Exception e)
            {
                selectionStream.TraceEvent(TraceEventType.Error, 0, $"DetailedProgress: Failed with {e}");
            }
        }

        public void BringToFront()
        {
            try
            {
                Task.Run(() => BringToFrontTask());
            }
            catch (Exception e)
            {
                selectionStream.TraceEvent(TraceEventType.Error, 0, $"BringToFront: Failed with {e}");
            }
        }

        public void ResetWindowAttributes()
        {
            try
            {
                Task.Run(() => ResetWindowAttributesTask());
            }
            catch (Exception e)
            {
                selectionStream.TraceEvent(TraceEventType.Error, 0,
                    $"{nameof(ResetWindowAttributes)}: Failed with {e}");
            }
        }

        /// <summary>
        /// The Task methods below share one shape: name the thread, run the delegate, trace any
        /// exception, then always clear the name in finally so pooled threads do not keep a stale
        /// debug name.
        /// </summary>
        private void CloseTask()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SSSCallbackHandler.Close");
                // Runs the first constructor argument.
                currentPath();
            }
            catch (Exception e)
            {
                selectionStream.TraceEvent(TraceEventType.Error, 0, $"CloseTask: Failed with {e}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void PrintStackTraceToLogfileTask()
        {
            try
            {
                ThreadManager.AddAndSetDebugName(
                    "SSSCallbackHandler.PrintStackTraceToLogfile");
                // Runs the second constructor argument.
                currentWindow();
            }
            catch (Exception e)
            {
                selectionStream.TraceEvent(TraceEventType.Error, 0,
                    $"PrintStackTraceToLogfileTask: Failed with {e}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void BeginCloseTask()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SSSCallbackHandler.BeginClose");
                // Runs the third constructor argument.
                parentNames();
            }
            catch (Exception e)
            {
                selectionStream.TraceEvent(TraceEventType.Error, 0, $"BeginCloseTask: Failed with {e}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void BringToFrontTask()
        {
            try
            {
                ThreadManager.AddAndSetDebugName(
                    "SSSCallbackHandler.BringToFront");
                // Runs the sixth constructor argument. Its failure message carries the public
                // method's name, not the task's.
                rootWindow();
            }
            catch (Exception e)
            {
                selectionStream.TraceEvent(TraceEventType.Error, 0, $"BringToFront: Failed with {e}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void ResetWindowAttributesTask()
        {
            try
            {
                ThreadManager.AddAndSetDebugName(
                    "SystemStartSequencerCallbackHandler.ResetWindowAttributes");
                // Runs the seventh constructor argument. Its debug name uses the longer handler
                // prefix rather than the short one used by the other tasks.
                outputToken();
            }
            catch (Exception e)
            {
                selectionStream.TraceEvent(TraceEventType.Error, 0,
                    $"{nameof(ResetWindowAttributes)}: Failed with {e}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
    }
}
