/*
 * Assigner control that passes each displayed OSC device IP-settings value on to DisplayChanged
 * subscribers and raises an assertion failure for any other argument type.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.OSC;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel
{
    public class OscDevicesIpSettingsAssignerControlViewModel : AssignerControlViewModel
    {
        public event EventHandler<OscDevicesIpSettingsValueEventArgs> DisplayChanged;

        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            // Base handling runs before subscribers are notified.
            base.HandleDisplay(valueEventArgs);
            if (valueEventArgs is OscDevicesIpSettingsValueEventArgs valueArgs)
            {
                DisplayChanged?.Invoke(this, valueArgs);
            }
            else
            {
                PriroraAssert.Fail("Invalid args");
            }
        }
    }
}
