/*
 * Tracks the Dante device range through the DevicesMonitor base and reports its controlled indices
 * through IReportsAllocatedIndices. On every controller connect or disconnect, the base handler
 * runs first and AllocatedIndicesChanged is raised afterwards, so listeners can reread the
 * indices.
 */
using System;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.GenericControl.Snmp;

namespace DraneNo.IODevice.GenericControl
{
    sealed class DanteDevicesMonitor : DevicesMonitor, IReportsAllocatedIndices
    {
        #region Constructors
        public DanteDevicesMonitor() : base(DanteDevicesHost.Instance, ALL_DANTE_DEVICES_REGULAR) 
        {
            new DeviceRangeIndicesMonitor(ALL_DANTE_DEVICES_REGULAR, this);
        }

        #endregion

        protected override void HandleControllerConnected(DeviceDriverBase deviceDriver)
        {
            base.HandleControllerConnected(deviceDriver);
            // The event is raised only after the base handler has run, so subscribers see the
            // state the base leaves behind.
            RaiseAllocatedIndicesChanged();
        }

        protected override void HandleControllerDisconnected(DeviceDriverBase deviceDriver)
        {
            base.HandleControllerDisconnected(deviceDriver);
            RaiseAllocatedIndicesChanged();
        }
        int[] IReportsAllocatedIndices.AllocatedIndices
        {
            // ToArray builds a new array on each read, so callers cannot alter the monitor's own
            // collection.
            get { return this.ControlledIndices.ToArray(); }
        }
        public event EventHandler AllocatedIndicesChanged;
        private void RaiseAllocatedIndicesChanged()
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // invocation list if a subscriber detaches in between.
            EventHandler copy = AllocatedIndicesChanged;
            if (copy != null)
            {
                copy(this, EventArgs.Empty);
            }
        }
        public const AssignerRegularity 
            ALL_DANTE_DEVICES_REGULAR = AssignerRegularity.DanteDevices;
    }
}
