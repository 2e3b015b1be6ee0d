/*
 * Holds the on/off setting that tells TslUmdMessageHandler whether UDP packets are expected to
 * arrive wrapped in DLE framing. It is a permanent switch assigner function that starts at false,
 * is kept through console storage and has no grouping. Its UpdateHardware override forwards the
 * current value, and TslUmdFunctions marks it invalid and forces it to false while the protocol
 * switch shows TCP.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TslUmd.Functions
{
    internal class TslUmdIsUdpExpectingToReceiveDleSettingFunction : BoolGenericFunction
    {
        private static readonly string[] s_legends = { @"DLE", "TslUmd Is Udp Expecting To Receive DLE Setting" };

        private static readonly BoolValueEventArgs s_initVal = new BoolValueEventArgs(false);

        public TslUmdIsUdpExpectingToReceiveDleSettingFunction(string suffix) : base(s_initVal, false)
        {
            SetFunctions(
                new SwitchGenericAssignerFunction(
                    @"TslUmdIsUdpExpectingToReceiveDle." + suffix, AssignerRegularity.Permanent,
                    0, 0, s_legends, this),
                new ConsoleStorageGenericStorage(this),
                new NoGenericGrouping(this));
        }

        protected override void UpdateHardware()
        {
            TslUmdMessageHandler.SetExpectingToReceiveDle(IsUdpExpectingToReceiveDle);
        }

        public bool IsUdpExpectingToReceiveDle => CurrentBoolValue.BoolValue;
    }
}
