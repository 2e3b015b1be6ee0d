/*
 * Drives an on/off LED display that shows whether the current Dante device has been browsed,
 * starting Off. When the component's device changes, the browsed-changed subscription moves from
 * the old driver to the new one. Each browsed change then calls Refresh. A nested builder creates
 * one component per regularity and index under the function id DeviceHasBeenBrowsed.
 */
using System;
using JetBrains.Annotations;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.IODevice;

namespace PRIRORA.DraneNo.IODevice.GenericControl
{
    internal sealed class TreeNodeLoaderPaneEditor : DeviceStatusAssignerFunction
    {
        public TreeNodeLoaderPaneEditor([NotNull] FunctionId valuesDisposed) : base(valuesDisposed, DisplayAs.IconMultipleChoice, LedValueEventArgs.Off) { }

        protected override void HandleDeviceChanged([CanBeNull] DanteDeviceDriver oldDeviceDriver)
        {
            base.HandleDeviceChanged(oldDeviceDriver);

            // Unsubscribing from the old driver stops its browsed changes from refreshing this
            // component after the device has changed.
            if (oldDeviceDriver != null)
            {
                oldDeviceDriver.HasBeenBrowsedChanged -= HandleHasBeenBrowsedChanged;
            }
            DanteDeviceDriver danteDeviceDriver = DanteDeviceDriver;
            if (danteDeviceDriver != null)
            {
                danteDeviceDriver.HasBeenBrowsedChanged += HandleHasBeenBrowsedChanged;
            }
        }

        private void HandleHasBeenBrowsedChanged(object sender, [NotNull] EventArgs args)
        {
            Refresh();
        }

        protected override void RefreshDisplays()
        {
            SendToDisplays(GetBrowsedLedValue());
        }

        private LedValueEventArgs GetBrowsedLedValue()
        {
            DanteDeviceDriver danteDeviceDriver = DanteDeviceDriver;
            // A missing device and a device not yet browsed both show Off, and only a browsed
            // device shows On.
            if (danteDeviceDriver == null)
            {
                return LedValueEventArgs.Off;
            }

            if (!danteDeviceDriver.HasBeenBrowsed)
            {
                return LedValueEventArgs.Off;
            }

            return LedValueEventArgs.On;
        }

        public class GroupLoaderPaneEditor : IBuildsDeviceControlComponent
        {
            IDeviceControlComponent IBuildsDeviceControlComponent.Build(AssignerRegularity regularity, int index)
            {
                return new TreeNodeLoaderPaneEditor(new FunctionId(@"DeviceHasBeenBrowsed", regularity, index));
            }
        }
    }
}
