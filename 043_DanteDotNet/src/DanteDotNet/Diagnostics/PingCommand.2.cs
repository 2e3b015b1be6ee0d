/*
 * Implements PING for a named routing device. The callback resolves the device and builds a
 * PingRequest whose callback prints a reply or failure line using the device's provisional name,
 * then hands the request to the device. The result is printed when the request's callback is
 * invoked, not when this method returns.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using DanteFacade.Routing;

namespace DanteDotNet.Diagnostics
{
    internal sealed class PingCommand : Command
    {
        public override Cmd Cmd
        {
            get
            {
                return new Cmd
                        (
                            "PING",
                            "Ping a Dante routing device",
                            CmdCallback,
                            CommonDiagnostics.MandatoryDeviceNameArg
                        );
            }
        }

        private void CmdCallback(UserArgumentValues userArgs)
        {
            RoutingDevice d = GetExistingDeviceFromArg(userArgs);
            // An unresolved device ends the command; no ping is sent.
            if (d == null)
                return;

            // The lambda captures d, so the eventual reply line can name the device that was
            // pinged.
            PingRequest pr = new PingRequest() { Callback = r =>
                {
                    if (r.WasSuccessful)
                        Console.WriteLine("Ping reply from " + d.Names.ProvisionalName);
                    else
                        Console.WriteLine("Ping to " + d.Names.ProvisionalName + " failed with " + r.ResultString);
                }
            };

            d.RequestPing(pr);
        }
    }
}
