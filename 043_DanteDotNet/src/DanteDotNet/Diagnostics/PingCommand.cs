/*
 * Implements PING: it resolves the named device and submits a PingRequest. The request's callback
 * prints a reply or a failure line with the result string, at whatever time the request completes.
 */
namespace DanteDotNet.Diagnostics {
    using System;

    using DanteFacade.Routing;

    using PRIRORA.CmdInterp;
    using PRIRORA.DanteDotNet.Diagnostics;
    using PRIRORA.DanteDotNet.Diagnostics.Routing;

    internal sealed class PingCommand : Command
    {
        public override Cmd Cmd => new Cmd("PING", "Ping a Dante routing device", CmdCallback, CommonDiagnostics.MandatoryDeviceNameArg);

        private void CmdCallback(UserArgumentValues args)
        {
            var device = GetExistingDeviceFromArg(args);

            if (device == null) return;

            // The callback captures device so that its provisional name can be printed in the
            // result line.
            var pingRequest = new PingRequest { Callback = request =>
            {
                if (request.WasSuccessful) Console.WriteLine("Ping reply from " + device.Names.ProvisionalName);
                else Console.WriteLine("Ping to " + device.Names.ProvisionalName + " failed with " + request.ResultString);
            }
            };

            device.RequestPing(pingRequest);
        }
    }
}
