/*
 * Publishes a primary port driver's detected device type to displays as an output-only function
 * value. It sends the enum's integer value once at construction and again each time the driver
 * raises its detected-type change event.
 */
using System;
using PRIRORA.Blacklight;
using PRIRORA.Blacklight.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;
using PRIRORA.IONet.GenericControl;

namespace Blacklight.GenericControl
{
    internal class DetectedDeviceTypeFunction : OutputOnlyAssignerFunction
    {
        public DetectedDeviceTypeFunction(FunctionId functionId, PrimaryBlacklightPortDriver blacklightPortDriver)
            : base(functionId, DisplayAs.Default, null)
        {
            PriroraAssert.Assert(functionId != null, "functionId != null");
            PriroraAssert.Assert(blacklightPortDriver != null, "blacklightPortDriver != null");

            _blacklightPortDriver = blacklightPortDriver;
            _blacklightPortDriver.DetectedDeviceTypeChanged += OnDetectedDeviceTypeChanged;

            // Sends the current value at once, so displays hold the right type before any change
            // event arrives.
            UpdateControl();
        }

        private void OnDetectedDeviceTypeChanged(object sender, EventArgs e)
        {
            UpdateControl();
        }

        private void UpdateControl()
        {
            SendToDisplays(new IntValueEventArgs((int)_blacklightPortDriver.DetectedDeviceType));
        }

        private readonly PrimaryBlacklightPortDriver _blacklightPortDriver;
    }
}
