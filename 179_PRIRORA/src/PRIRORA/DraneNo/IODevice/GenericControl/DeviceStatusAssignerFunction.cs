/*
 * Base for output-only functions that show a status read from a Dante device driver. Assigning
 * DeviceDriver stores the new driver (non-Dante values become null) and calls HandleDeviceChanged,
 * which by default calls Refresh. Refresh recomputes output validity and asks the subclass to
 * RefreshDisplays only when output can be generated. Subclasses narrow CanGenerateOutput and
 * override HandleDeviceChanged to subscribe to their own driver events before calling the base.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.IONet.GenericControl;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.GenericControl
{
    public abstract class DeviceStatusAssignerFunction : OutputOnlyAssignerFunction, IDeviceControlComponent
    {
        DanteDeviceDriver deviceDriver;
        /// <summary>
        /// Cached result of the most recent CanGenerateOutput check, made available to subclasses.
        /// </summary>
        bool lastOutputValidityAsBool;

        protected abstract void RefreshDisplays();

        protected DeviceStatusAssignerFunction(FunctionId functionId, DisplayAs displayAs, ValueEventArgs initialValue = null)
            : base(functionId, displayAs, initialValue)
        {
            // This calls the virtual CanGenerateOutput before any driver is set and before the
            // subclass constructor body runs, so overrides must handle a null driver and
            // uninitialised subclass state.
            UpdateOutputValidity();
        }

        protected bool LastOutputValidityAsBool
        {
            get { return lastOutputValidityAsBool; }
            private set { lastOutputValidityAsBool = value; }
        }

        protected virtual bool CanGenerateOutput { get { return deviceDriver != null; } }

        public DeviceDriverBase DeviceDriver
        {
            get { return deviceDriver; }
            set
            {
                if (value == deviceDriver) return;

                var oldDeviceDriver = deviceDriver;
                deviceDriver = value as DanteDeviceDriver;
                HandleDeviceChanged(oldDeviceDriver);
            }
        }

        protected DanteDeviceDriver DanteDeviceDriver { get { return deviceDriver; } }

        protected virtual void HandleDeviceChanged(DanteDeviceDriver oldDeviceDriver)
        {
            // A driver change does not subscribe to anything here. It only re-evaluates validity
            // and displays.
            Refresh();
        }

        protected virtual void Refresh()
        {
            UpdateOutputValidity();

            // When output is unavailable the displays are not cleared. Only the validity changes.
            if (CanGenerateOutput)
            {
                RefreshDisplays();
            }
        }

        void UpdateOutputValidity()
        {
            LastOutputValidityAsBool = CanGenerateOutput;
            OutputValidity outputValidity = LastOutputValidityAsBool ? OutputValidity.InputOutputAvailable : OutputValidity.NoInputOutputPresent;
            SetOutputValidity(outputValidity, true);
        }
    }
}
