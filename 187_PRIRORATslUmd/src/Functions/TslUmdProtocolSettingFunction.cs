/*
 * Holds the TSL UMD transport choice as a permanent switch assigner function, where false means
 * UDP and true means TCP. It starts at UDP and is kept through console storage. UpdateHardware
 * does nothing here; the value is read through GetProtocol, and TslUmdFunctions watches this
 * switch's LED to enable or disable the DLE setting.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TslUmd.Functions
{
    internal class TslUmdProtocolSettingFunction : BoolGenericFunction
    {
        public const bool UdpValue = false;
        public const bool TcpValue = true;

        private static readonly string[] s_legends = { @"TUP", "TslUmd Protocol Setting" };

        private static readonly BoolValueEventArgs s_initVal = new BoolValueEventArgs(false);

        public TslUmdProtocolSettingFunction(string suffix) : base(s_initVal, false)
        {
            SetFunctions(
                new SwitchGenericAssignerFunction(
                    @"TslUmdProtocol." + suffix, AssignerRegularity.Permanent,
                    0, 0, s_legends, this),
                new ConsoleStorageGenericStorage(this),
                new NoGenericGrouping(this));
        }

        protected override void UpdateHardware()
        {

        }

        public bool GetProtocol() // false = UDP, true = TCP
        {
            return CurrentBoolValue.BoolValue;
        }
    }
}
