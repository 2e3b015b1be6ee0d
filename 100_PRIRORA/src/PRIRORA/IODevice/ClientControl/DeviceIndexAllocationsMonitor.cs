/*
 * Tracks which device indices are currently allocated, as reported by an integer-list display
 * value, and raises AllocatedIndicesChanged when that set changes. OnDisplay replaces the set from
 * each IntListValueEventArgs, treating a null list as empty; OnPrepare empties it and then raises
 * ControlPrepared. Reads and writes of the array go through lockObject, and events are raised
 * outside it.
 */
using System;
using System.Diagnostics;
using System.Linq;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.IODevice.ClientControl
{
    public sealed partial class DeviceIndexAllocationsMonitor
    {
        public DeviceIndexAllocationsMonitor(AssignerRegularity deviceRegularity, AssignerFunctionLocation serverLocation)
        {
            this.deviceRegularity = deviceRegularity;
            SaveConfig(serverLocation);
        }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DeviceIndexAllocationsMonitor");
        private readonly AssignerRegularity deviceRegularity;
        private readonly object lockObject = new object();
        private int[] allocatedIndices = new int[0];

        public int[] AllocatedIndices
        {
            get
            {
                lock( lockObject )
                    return allocatedIndices.ToArray();
            }
            private set
            {
                lock( lockObject )
                {
                    // Order is ignored: with {3, 5} stored, a new {5, 3} has the same length and
                    // every element already allocated, so nothing changes and no event is raised.
                    if( value.Length == allocatedIndices.Length && value.All(IsAllocated) )
                        return;
                    allocatedIndices = value;
                }
                // Raised after the lock is released, so subscriber code does not run while
                // lockObject is held.
                OnAllocatedIndicesChanged();
            }
        }

        public event EventHandler AllocatedIndicesChanged;

        private void OnAllocatedIndicesChanged()
        {
            AllocatedIndicesChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler ControlPrepared;

        private void OnControlPrepared()
        {
            ControlPrepared?.Invoke(this, EventArgs.Empty);
        }

        private void OnDisplay(object sender, ValueEventArgs e)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "New DisplayData: {0}", e);
            if (!(e is IntListValueEventArgs listValueEventArgs))
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Unexpected event args: {0}", e);
            }
            else
            {
                if (traceSource.Switch.ShouldTrace(TraceEventType.Verbose))
                    traceSource.TraceEvent(TraceEventType.Verbose, 0, "DisplayData: {0}", (object)listValueEventArgs.ToDisplayString());
                this.AllocatedIndices = listValueEventArgs.IntListValue?.ToArray() ?? new int[0];
            }
        }

        private void OnPrepare(object sender, PrepareEventArgs e)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "New PrepareData: {0}", e);
            // Clearing first means AllocatedIndicesChanged, if the set was non-empty, fires before
            // ControlPrepared.
            this.AllocatedIndices = new int[0];
            this.OnControlPrepared();
        }

        private bool IsAllocated(int index)
        {
            return allocatedIndices.Contains(index);
        }
    }
}
