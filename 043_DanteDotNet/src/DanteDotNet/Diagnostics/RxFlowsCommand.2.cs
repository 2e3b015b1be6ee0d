/*
 * Implements the RxFlows command, which takes a device name. It resolves the named device and asks
 * it to trace its RX flows. When the device cannot be resolved, the callback does nothing further.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics.Routing;

namespace DanteDotNet.Diagnostics
{
    internal sealed class RxFlowsCommand : Command
    {
        public override Cmd Cmd
        {
            get
            {
                return new Cmd
                        (
                            "RxFlows",
                            "Prints information about the RX flows to a device.",
                            CmdCallback,
                            CommonDiagnostics.MandatoryDeviceNameArg
                        );
            }
        }

        private void CmdCallback(UserArgumentValues userArgs)
        {
            var dev = GetExistingDeviceFromArg(userArgs);
            // With no resolved device, no trace request is made.
            if (dev != null)
                dev.RequestTraceRxFlows();
        }
    }
}
