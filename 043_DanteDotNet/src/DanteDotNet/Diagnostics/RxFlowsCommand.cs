/*
 * Implements RxFlows: it resolves the named device and asks it to trace its RX flows. An
 * unresolved device results in no request.
 */
namespace DanteDotNet.Diagnostics {
    using PRIRORA.CmdInterp;
    using PRIRORA.DanteDotNet.Diagnostics;
    using PRIRORA.DanteDotNet.Diagnostics.Routing;

    internal sealed class RxFlowsCommand : Command
    {
        public override Cmd Cmd => new Cmd("RxFlows", "Prints information about the RX flows to a device.", CmdCallback, CommonDiagnostics.MandatoryDeviceNameArg);

        private void CmdCallback(UserArgumentValues args)
        {
            var device = GetExistingDeviceFromArg(args);
            // The null-conditional call skips the request when the device lookup returned null.
            device?.RequestTraceRxFlows();
        }
    }
}
