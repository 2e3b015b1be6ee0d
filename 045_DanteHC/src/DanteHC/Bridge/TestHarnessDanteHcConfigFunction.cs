/*
 * Test harness function that applies Dante HC configuration changes sent as events and then echoes
 * the port's resulting state to the displays. SetConfig builds a full device configuration and
 * stores it in the global configuration; Remove deletes the entry at the port; LogActive changes
 * nothing. Whatever the action, the function then looks the port up again and sends back a
 * LogActive event carrying the stored name, location, channel range and SRC flag, or placeholder
 * text when nothing is stored.
 */
using PRIRORA.AssignerLib;
using PRIRORA.DanteHC.Bridge.Config;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.TestHarnessArgs;
using PRIRORA.UtilsLib;

namespace DanteHC.Bridge
{
    internal class TestHarnessDanteHcConfigFunction : AssignerFunction
    {
        public TestHarnessDanteHcConfigFunction(string name, AssignerRegularity regularity, int regular, int index)
            : base(name, regularity, regular, index, DisplayAs.THD, null,
                InputValidity.RegularAndGlobalScope, OutputValidity.RegularAndGlobalScope, DisplayUnits.None)
        {
            AddLegend("THDHC");
        }

        protected override void Input(ValueEventArgs e)
        {
            // Whatever the assert does, the cast on the next line throws InvalidCastException for
            // any other argument type.
            PriroraAssert.Assert(e is TestHarnessDanteHcConfigValueEventArgs, "Expecting TestHarnessDanteHcConfigValueEventArgs");
            var danteHcConfigValueEventArgs = (TestHarnessDanteHcConfigValueEventArgs)e;
            switch (danteHcConfigValueEventArgs.DanteHcConfigAction)
            {
                case TestHarnessDanteHcConfigValueEventArgs.TestHarnessDanteHcConfigAction.SetConfig:
                    // One channel range, built from the event's count and offset, serves as both
                    // the dual-domain inputs and the outputs of the device.
                    var dualDomainChannelsConfiguration =
                        new DualDomainChannelsConfiguration(danteHcConfigValueEventArgs.DualDomainChannelCount,
                            danteHcConfigValueEventArgs.DualDomainChannelOffset);

                    // The event's port number keys the stored configuration.
                    var deviceConfiguration =
                        new DeviceConfiguration(danteHcConfigValueEventArgs.BlacklightPortNumber,
                            danteHcConfigValueEventArgs.DanteHcName,
                            ((danteHcConfigValueEventArgs.Location.ToUpper() == "REMOTE")
                                ? Location.Remote
                                : Location.Local), dualDomainChannelsConfiguration,
                            dualDomainChannelsConfiguration,
                            danteHcConfigValueEventArgs.HasSampleRateConverter);

                    HcDevicesConfigurationProvider.GlobalConfiguration.UpdateDeviceConfiguration(deviceConfiguration);
                    break;

                case TestHarnessDanteHcConfigValueEventArgs.TestHarnessDanteHcConfigAction.Remove:
                    HcDevicesConfigurationProvider.GlobalConfiguration.RemoveConfigurationAtBlacklightPort(
                        danteHcConfigValueEventArgs.BlacklightPortNumber);
                    break;

                // LogActive only asks for the report that follows.
                case TestHarnessDanteHcConfigValueEventArgs.TestHarnessDanteHcConfigAction.LogActive:
                    break;
            }

            // Runs after every action, including values outside the three cases, so the reply
            // reflects the port's state after the change.
            var device =
                HcDevicesConfigurationProvider.GlobalConfiguration.GetConfigurationAtBlacklightPortNumber(danteHcConfigValueEventArgs
                    .BlacklightPortNumber);

            if (device != null)
            {
                SendToDisplays(new TestHarnessDanteHcConfigValueEventArgs(danteHcConfigValueEventArgs.BlacklightPortNumber,
                    TestHarnessDanteHcConfigValueEventArgs.TestHarnessDanteHcConfigAction.LogActive, device.DeviceName,
                    device.Location.ToString(), device.DualDomainChannels.ChannelCount,
                    device.DualDomainChannels.StartingChannelOffset, device.HasSrc));
            }
            else
            {
                // An unconfigured port is reported with the message in both the name and location
                // slots, zero count and offset, and no SRC.
                SendToDisplays(
                    new TestHarnessDanteHcConfigValueEventArgs(danteHcConfigValueEventArgs.BlacklightPortNumber,
                        TestHarnessDanteHcConfigValueEventArgs.TestHarnessDanteHcConfigAction.LogActive,
                        "This Dante HC port is not configured", "This Dante HC port is not configured", 0, 0, false));
            }
        }
    }
}
