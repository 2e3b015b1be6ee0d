/*
 * Monitors the Dante host's devices for one fixed regularity and reports which indices it
 * currently controls. Connect and disconnect handling goes to the base class first.
 * AllocatedIndicesChanged is raised only after that, so listeners reading AllocatedIndices do so
 * once the base class has handled the change.
 */
using PRIRORA.IODevice.GenericControl;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.IODevice;
using System;
using System.Linq;

namespace PRIRORA.DraneNo.IODevice.GenericControl
{
    internal sealed class ProjectEditorPaneEditor : DevicesMonitor, IReportsAllocatedIndices
    {
        public const AssignerRegularity parentNames = (AssignerRegularity)47;

        public ProjectEditorPaneEditor()
            : base(DanteDevicesHost.Instance, parentNames)
        {
            // The range monitor is given this object and the same regularity, and no reference to
            // it is kept here.
            new DeviceRangeIndicesMonitor(parentNames, this);
        }

        protected override void HandleControllerConnected(PRIRORA.IODevice.DeviceDriverBase deviceDriver)
        {
            base.HandleControllerConnected(deviceDriver);
            RaiseAllocatedIndicesChanged();
        }

        protected override void HandleControllerDisconnected(PRIRORA.IODevice.DeviceDriverBase deviceDriver)
        {
            base.HandleControllerDisconnected(deviceDriver);
            RaiseAllocatedIndicesChanged();
        }

        int[] IReportsAllocatedIndices.AllocatedIndices => ControlledIndices.ToArray();

        public event EventHandler AllocatedIndicesChanged;

        private void RaiseAllocatedIndicesChanged() => AllocatedIndicesChanged?.Invoke(this, EventArgs.Empty);
    }
}
