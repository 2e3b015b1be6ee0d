/*
 * Keeps one classification assigner control per allocated device index and republishes each
 * control's value changes as ClassificationAtIndexChanged events carrying the zero-based device
 * index. A DeviceIndexAllocationsMonitor drives it. When the allocated indices change, controls
 * for allocated indices are created if needed and assigned to their function, and every other
 * stored control is assigned to no function. When a control is prepared, every stored control is
 * unhooked, reported as Classification.None and destroyed, and the map is emptied. All map work
 * happens under one lock, so subscribers are called while that lock is held.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;

namespace PRIRORA.IODevice.ClientControl 
{
    public abstract class IndexedDeviceClassificationsMonitor 
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("IndexedDeviceClassificationsMonitor");
        
        private readonly object _syncRoot = new object();
        private readonly AssignerRegularity _assignerRegularity;
        private readonly AssignerFunctionLocation _assignerFunctionLocation;
        private readonly DeviceIndexAllocationsMonitor _deviceIndexAllocationsMonitor;
        /// <summary>
        /// Keyed by device index plus one, which is also the id given to the control. Entries stay
        /// after their index is deallocated and are removed only by the purge in
        /// AssignAndPrepareAssignments.
        /// </summary>
        private readonly Dictionary<int, DeviceClassificationAssignerControl> _indexToControlMap = new Dictionary<int, DeviceClassificationAssignerControl>();

        protected IndexedDeviceClassificationsMonitor(AssignerRegularity deviceRegularity, AssignerFunctionLocation serverLocation = AssignerFunctionLocation.Client) 
        {
            this._assignerRegularity = deviceRegularity;
            this._assignerFunctionLocation = serverLocation;
            this._deviceIndexAllocationsMonitor = new DeviceIndexAllocationsMonitor(deviceRegularity, this._assignerFunctionLocation);
            this._deviceIndexAllocationsMonitor.AllocatedIndicesChanged += this.DeviceIndex_Changed;
            this._deviceIndexAllocationsMonitor.ControlPrepared += this.DeviceIndex_ControlPrepared;
            
            // Builds the initial controls from whatever indices are allocated now, rather than
            // waiting for the first change event.
            this.UpdateControlAssignments();

            ClassificationHandlerContainer.Instance.AttachMonitor(this);
        }

        private void DeviceIndex_Changed(object sender, EventArgs e) 
        {
            this.UpdateControlAssignments();
        }

        private void DeviceIndex_ControlPrepared(object sender, EventArgs e) 
        {
            lock (this._syncRoot) {
                this.AssignAndPrepareAssignments();
            }
        }

        private void UpdateControlAssignments() 
        {
            lock (this._syncRoot) {
                this.DeactivateUnallocatedIndices();
            }
        }

        private void DeactivateUnallocatedIndices() 
        {
            // ToArray materialises the controls, so GetOrCreateControl, which may add to the map,
            // runs once per index before the map's values are enumerated below.
            DeviceClassificationAssignerControl[] allocatedControls = this._deviceIndexAllocationsMonitor.AllocatedIndices
                .Select(this.GetOrCreateControl)
                .ToArray();

            foreach (DeviceClassificationAssignerControl control in allocatedControls) {
                control.AssignToCorrespondingFunction( this._assignerFunctionLocation);
            }

            // Controls are never removed here, so an index that is allocated again later reuses
            // its existing control. For example, map keys 1, 2 and 3 with allocated indices 0 and
            // 2 leave only the control under key 2 in this set.
            IEnumerable<DeviceClassificationAssignerControl> unallocatedIndices = this._indexToControlMap.Values.Except(allocatedControls);

            foreach (DeviceClassificationAssignerControl control in unallocatedIndices) {
                control.AssignToNoFunction(this._assignerFunctionLocation);
            }
        }

        private void AssignAndPrepareAssignments() 
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "PurgeDeviceClassificationControlAssignments[Start]");
            foreach (KeyValuePair<int, DeviceClassificationAssignerControl> kvp in this._indexToControlMap) {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, "PurgeDeviceClassificationControlAssignments: {0}", kvp.Key - 1);
                // Unsubscribing first means the control being destroyed can no longer raise a
                // value change through this monitor.
                kvp.Value.ValueChanged -= this.DeviceClassificationAssignerControl_ValueChanged;
                // Subscribers see each index as cleared: key 3 is reported as Classification.None
                // for device index 2.
                this.TriggerClassificationAtIndexChanged(new IndexedDeviceClassificationEventArgs(Classification.None, kvp.Key - 1));
                kvp.Value.PrepareForDestroy();
            }
            // Clearing after the loop avoids changing the dictionary while it is enumerated. The
            // next allocation change recreates controls for the allocated indices.
            this._indexToControlMap.Clear();
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "PurgeDeviceClassificationControlAssignments[End]");
        }

        private DeviceClassificationAssignerControl GetOrCreateControl(int deviceIndex) 
        {
            // Device index 0 maps to key 1, which RegisterIndex passes to the control as its id.
            int key = deviceIndex + 1;
            if (!this._indexToControlMap.TryGetValue(key, out DeviceClassificationAssignerControl assignerControl)) {
                return this.RegisterIndex(key);
            }
            return assignerControl;
        }

        private DeviceClassificationAssignerControl RegisterIndex(int key) 
        {
            DeviceClassificationAssignerControl assignerControl = new DeviceClassificationAssignerControl(this._assignerRegularity, key);
            assignerControl.ValueChanged += this.DeviceClassificationAssignerControl_ValueChanged;
            this._indexToControlMap[key] = assignerControl;
            return assignerControl;
        }

        private void DeviceClassificationAssignerControl_ValueChanged(object sender, EventArgs e) 
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "DeviceClassificationAssignerControl_ValueChanged: {0}", e);
            lock (this._syncRoot) {
                DeviceClassificationAssignerControl assignerControl = sender as DeviceClassificationAssignerControl;
                // Only a control that is still the one stored under its own key reports a change.
                if (ReferenceEquals(this._indexToControlMap[assignerControl.Id.Regular], assignerControl)) {
                    TraceSource.TraceEvent(TraceEventType.Verbose, 0, "DeviceClassificationAssignerControl_ValueChanged: {0}, {1}", assignerControl.Value, (int) assignerControl.Id.Regular - 1);
                    // Subtracting one turns the key back into the zero-based device index, so key
                    // 1 is reported as index 0.
                    this.TriggerClassificationAtIndexChanged(new IndexedDeviceClassificationEventArgs(assignerControl.Value, (int) assignerControl.Id.Regular - 1));
                }
            }
        }

        #region OnClassificationAtIndexChanged

        public event EventHandler<IndexedDeviceClassificationEventArgs> ClassificationAtIndexChanged;

        private void TriggerClassificationAtIndexChanged(IndexedDeviceClassificationEventArgs e) 
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot cause a null dereference.
            EventHandler<IndexedDeviceClassificationEventArgs> onClassificationAtIndex = this.ClassificationAtIndexChanged;
            
            onClassificationAtIndex?.Invoke(this, e);
        }

        #endregion
    }
}
