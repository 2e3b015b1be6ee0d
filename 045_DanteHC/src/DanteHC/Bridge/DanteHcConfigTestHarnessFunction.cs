/*
 * Test-harness assigner function that creates, deletes or reports the Dante HC configuration at a
 * single Blacklight port. Each input carries an action and a port number. CREATE stores a new
 * configuration, DELETE removes the one at the port, and REQUEST changes nothing. Every input then
 * reads back whatever is stored at that port and sends it to the displays as a REQUEST reply. When
 * the port has no configuration, the reply carries placeholder text instead.
 */
using PRIRORA.AssignerLib;
using PRIRORA.DanteHC.Bridge.Config;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.TestHarnessArgs;
using PRIRORA.UtilsLib;
using static PRIRORA.NetworkTypes.TestHarnessArgs.TestHarnessDanteHcConfigValueEventArgs;

namespace DanteHC.Bridge
{
    /// <summary>
    /// DEVGUI D-FUNCTION Assigner function.
    /// Creates, deletes and reports Dante HC configurations for the test harness.
    /// </summary>
    class DanteHcConfigTestHarnessFunction : AssignerFunction
    {
        /// <summary>
        /// Initialize an instance.
        /// </summary>
        public DanteHcConfigTestHarnessFunction(string functionName, AssignerRegularity regularity, int index, int subIndex)
            : base(functionName, regularity, index, subIndex, DisplayAs.VariableID, null, InputValidity.ViaRegularity,
                OutputValidity.Regularity)
        {
            this.AddLegends("THDHC");
        }

        /// <summary>
        /// Process inputs.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
            // Any other argument type makes the cast on the next line throw.
            PriroraAssert.Assert(e is TestHarnessDanteHcConfigValueEventArgs, "Expecting TestHarnessDanteHcConfigValueEventArgs");

            var testHarnessDanteHcConfigValueEventArgs = (TestHarnessDanteHcConfigValueEventArgs)e;
            DeviceConfiguration deviceConfiguration;
            var danteHcConfigAction = testHarnessDanteHcConfigValueEventArgs.DanteHcConfigAction;

            switch (danteHcConfigAction)
            {
                case TestHarnessDanteHcConfigAction.CREATE:
                    // One channel configuration, built from the harness count and offset, is
                    // passed for both dual-domain channel arguments below.
                    var dualDomainChannels = new DualDomainChannelsConfiguration(testHarnessDanteHcConfigValueEventArgs.DualDomainChannelCount, testHarnessDanteHcConfigValueEventArgs.DualDomainChannelOffset);
                    // Matching ignores letter case through ToUpper, so "remote" and "Remote" both
                    // give Remote. Any other text, including an empty string, gives Local. A null
                    // Location would throw.
                    var location = (testHarnessDanteHcConfigValueEventArgs.Location.ToUpper() == "REMOTE" ? Location.Remote : Location.Local);
                    deviceConfiguration = new DeviceConfiguration(testHarnessDanteHcConfigValueEventArgs.BlacklightPortNumber, testHarnessDanteHcConfigValueEventArgs.DanteHcName,
                        location, dualDomainChannels, dualDomainChannels, testHarnessDanteHcConfigValueEventArgs.HasSampleRateConverter);
                    // Writes to the shared global configuration, the same instance that
                    // ConfiguredDeviceTypesProvider and the device detector read.
                    HcDevicesConfigurationProvider.GlobalConfiguration.UpdateDeviceConfiguration(deviceConfiguration);
                    break;
                case TestHarnessDanteHcConfigAction.DELETE:
                    // Only the port number is used; the other argument fields are ignored for
                    // DELETE.
                    HcDevicesConfigurationProvider.GlobalConfiguration.RemoveConfigurationAtBlacklightPort(testHarnessDanteHcConfigValueEventArgs.BlacklightPortNumber);
                    break;
                case TestHarnessDanteHcConfigAction.REQUEST:
                    // REQUEST only falls through to the read-back below. An unlisted action value
                    // does the same, because the switch has no default case.
                    break;
            }

            // Reading back after the change makes the reply show the stored state. For example,
            // DELETE at port 3 is answered with the not-configured reply for port 3.
            deviceConfiguration = HcDevicesConfigurationProvider.GlobalConfiguration.GetConfigurationAtBlacklightPortNumber(testHarnessDanteHcConfigValueEventArgs.BlacklightPortNumber);
            if (deviceConfiguration != null)
            {
                // Echoes the port number, marks the reply as REQUEST and sends Location as its
                // enum name, "Local" or "Remote".
                SendToDisplays(new TestHarnessDanteHcConfigValueEventArgs(testHarnessDanteHcConfigValueEventArgs.BlacklightPortNumber,
                                                                            TestHarnessDanteHcConfigAction.REQUEST,
                                                                            deviceConfiguration.DeviceName,
                                                                            deviceConfiguration.Location.ToString(),
                                                                            deviceConfiguration.DualDomainChannels.ChannelCount,
                                                                            deviceConfiguration.DualDomainChannels.StartingChannelOffset,
                                                                            deviceConfiguration.HasSrc));
            }
            else
            {
                // An unconfigured port puts the same message in the name and location fields, uses
                // zero for the channel count and offset, and reports no sample rate converter.
                SendToDisplays(new TestHarnessDanteHcConfigValueEventArgs(testHarnessDanteHcConfigValueEventArgs.BlacklightPortNumber,
                                                                            TestHarnessDanteHcConfigAction.REQUEST,
                                                                            "This Dante HC port is not configured",
                                                                            "This Dante HC port is not configured",
                                                                            0,
                                                                            0,
                                                                            false));
            }
            
        }
    }
}
