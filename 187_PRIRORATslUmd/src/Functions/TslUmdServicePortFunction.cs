/*
 * Holds the TSL UMD listening port as a permanent knob assigner function displayed as an integer,
 * limited to 1 to 65535, starting at 16005 and kept through console storage. SetPortNumber filters
 * out unchanged and out-of-range values before SetValue. The UpdateHardware override sends the
 * current port to both the UDP and the TCP client held by TslUmdManager.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TslUmd.Functions
{
    internal class TslUmdServicePortFunction : IntRealGenericFunction
    {
        private const double MinValidPortNumber = 1;
        private const double MaxValidPortNumber = 65535;

        private static readonly string[] s_legends = { @"TUSP", "TslUmd Port" };

        private static readonly RealValueEventArgs s_initVal = new RealValueEventArgs(16005d);

        public TslUmdServicePortFunction(string suffix) : base(s_initVal, MinValidPortNumber, MaxValidPortNumber)
        {
            SetFunctions(
                new KnobGenericAssignerFunction(
                    @"TslUmdServicePort." + suffix, AssignerRegularity.Permanent,
                    0, 0, DisplayAs.Integer, s_legends, this),
                new ConsoleStorageGenericStorage(this),
                new NoGenericGrouping(this));
        }

        protected override void UpdateHardware()
        {
            // TslUmdTcpClient.SetPort ignores a port equal to its current one; otherwise it drops
            // any open connection and stops its listener, so its receive thread rebinds on the new
            // port.
            TslUmdManager.UdpClient.SetPort(GetPortNumber());
            TslUmdManager.TcpClient.SetPort(GetPortNumber());
        }

        public int GetPortNumber()
        {
            return CurrentIntValue;
        }

        public bool SetPortNumber(int portNumber)
        {
            if (portNumber == CurrentIntValue) return false;
            // Example: SetPortNumber(0) fails the inclusive 1 to 65535 check and returns false, as
            // does passing the current port; from the default, SetPortNumber(16010) returns true.
            if (!IsValidPortNumber(portNumber)) return false;

            SetValue(new RealValueEventArgs(portNumber));
            return true;
        }

        private static bool IsValidPortNumber(int portNumber)
        {
            return portNumber >= MinValidPortNumber && portNumber <= MaxValidPortNumber;
        }
    }
}
