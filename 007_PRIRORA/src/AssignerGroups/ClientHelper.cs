/*
 * Queues control-to-function assignments and runs them on a background thread started in the
 * constructor, so callers of DeployDeployment do not wait on the assigner. Callers add work under
 * a lock and set an auto-reset event. The loop wakes, takes the whole pending dictionary at once,
 * and calls the assigner for each entry outside the lock. Pending work is keyed by control, so
 * only the latest request per control remains until the loop takes it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace AssignerGroups
{
    internal sealed class ClientHelper : IDisposable
    {
        public ClientHelper()
        {
            Thread thread = new Thread(AssignmentLoop)
            {
                IsBackground = true,
                Name = "Grouping Make Assignment",
                Priority = ThreadPriority.Normal
            };
            ThreadManager.Add(thread);
            thread.Start();
        }

        public void DeployDeployment(NetworkControlId controlId, NetworkFunctionId functionId)
        {
            PendingAssignment newItem = new PendingAssignment(controlId, functionId);
            lock (syncRoot)
            {
                // A newer request for the same control replaces the older one: assigning control C
                // to F1 and then to F2 before the loop wakes runs only the F2 assignment.
                if (pendingAssignments != null && pendingAssignments.ContainsKey(controlId))
                {
                    pendingAssignments[controlId] = newItem;
                }
                else
                {
                    // The field is set to null each time the loop takes a batch, so the dictionary
                    // is created again here.
                    if (pendingAssignments == null)
                    {
                        pendingAssignments = new Dictionary<NetworkControlId, PendingAssignment>();
                    }
                    pendingAssignments.Add(controlId, newItem);
                }
            }
            // Several Set calls before the loop wakes collapse into one wake-up, which loses
            // nothing because the loop takes everything pending.
            signal.Set();
        }

        private void AssignmentLoop()
        {
            ThreadManager.Add((string)null);
            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                // Blocks until work is signalled, so the shutdown flag is checked only after a
                // wake-up.
                signal.WaitOne();
                Dictionary<NetworkControlId, PendingAssignment> items;
                lock (syncRoot)
                {
                    // Moving the field to null under the lock lets callers queue into a new
                    // dictionary while this batch runs without the lock held.
                    items = pendingAssignments;
                    pendingAssignments = null;
                }
                if (items != null)
                {
                    foreach (KeyValuePair<NetworkControlId, PendingAssignment> dictionary in items)
                    {
                        try
                        {
                            NetworkControlId controlId = dictionary.Value.ControlId;
                            NetworkFunctionId functionId = dictionary.Value.FunctionId;
                            Assigner.TheAssigner.AssignById(controlId, controlId.Location, functionId, functionId.Location);
                        }
                        catch (Exception ex)
                        {
                            trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Assignment failed with {0}", new object[] { ex });
                            // Otherwise the failure is only traced and the remaining entries of
                            // the batch still run; rethrowing ends the loop thread.
                            if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                            {
                                throw;
                            }
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            signal?.Dispose();
        }

        private readonly System.Threading.AutoResetEvent signal = new AutoResetEvent(false);
        private readonly object syncRoot = new object();
        private Dictionary<NetworkControlId, PendingAssignment> pendingAssignments;

        private class PendingAssignment
        {
            public PendingAssignment(NetworkControlId controlId, NetworkFunctionId functionId)
            {
                this.controlId = controlId;
                this.functionId = functionId;
            }

            public NetworkControlId ControlId => controlId;

            public NetworkFunctionId FunctionId => functionId;

            private readonly NetworkControlId controlId;
            private readonly NetworkFunctionId functionId;
        }

        private static readonly PRIRORA.Severity.SeverityTraceSource trace = new PRIRORA.Severity.SeverityTraceSource("GroupContentAssigner");
    }
}
