/*
 * Publishes the configured device type of a primary Blacklight port as an output-only enum
 * function. The constructor subscribes to the driver's ConfiguredDeviceTypeChanged event and then
 * pushes the current value once. Every later change calls the same update step. A null or Unknown
 * type only marks the output Unknown, and any other type marks it Good and sends the enum as an
 * int.
 */
#region Using

using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;
using System;

#endregion

namespace Blacklight.GenericControl
{
    /// <summary>
    /// This class reports the configured device type of a primary Blacklight port.
    /// </summary>
    class ConfiguredDeviceTypeFunction : OutputOnlyAssignerFunction
    {
        private readonly PRIRORA.Blacklight.PrimaryBlacklightPortDriver blacklightPortDriver;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfiguredDeviceTypeFunction"/> class.
        /// </summary>
        /// <param name="functionId">The function ID.</param>
        /// <param name="portDriver">The primary Blacklight port driver.</param>
        public ConfiguredDeviceTypeFunction(FunctionId functionId, PRIRORA.Blacklight.PrimaryBlacklightPortDriver portDriver) : base(functionId, DisplayAs.Enum, null)
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(functionId != null, "functionId != null");
            PRIRORA.UtilsLib.PriroraAssert.Assert(portDriver != null, "blacklightPortDriver != null");


            blacklightPortDriver = portDriver;


            // Subscribing before the first UpdateControl lets displays start from the current
            // value and follow every later change.
            blacklightPortDriver.ConfiguredDeviceTypeChanged += OnConfiguredDeviceTypeChanged;
            UpdateControl();
        }

        private void OnConfiguredDeviceTypeChanged(object sender, EventArgs e)
        {
            UpdateControl();
        }

        private void UpdateControl()
        {
            PRIRORA.NetworkTypes.IODevice.BlacklightDeviceType? device = blacklightPortDriver.ConfiguredDeviceType;
            // A null value and Unknown are treated alike; in that case no value is sent, only the
            // validity.
            if (device == null || device == PRIRORA.NetworkTypes.IODevice.BlacklightDeviceType.Unknown)
            {
                SetOutputValidity(OutputValidity.Unknown, true);
            }
            else
            {
                SetOutputValidity(OutputValidity.Good, true);
                // The cast sends the enum's underlying integer, matching DisplayAs.Enum given to
                // the base.
                SendToDisplays(new IntValueEventArgs((int)device));
            }
        }
    }
}
