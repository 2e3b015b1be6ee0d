/*
 * Registers a SetRequestLimit command that parses an integer and submits it as the global request
 * limit on DanteAPI.Devices, reporting the outcome later through OnRequestLimitSet.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using DanteFacade;

namespace DanteDotNet.Diagnostics
{
    internal sealed class CommandResolverPluginEventArgs : Command
    {
        public CommandResolverPluginEventArgs()
        {
        }

        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                    "SetRequestLimit",
                    "Sets the global DAPI Routing request limit.",
                    Execute,
                    new MandatoryArgument
                    (
                    "limit",
                    "Request limit"));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            // A missing or non-integer limit prints a hint and stops.
            if (!args.GetInt32ValueForArgument("limit", out int limit))
            {
                System.Console.WriteLine("Please specify a number for the request limit.");
                return;
            }

            // When no Devices object exists, the command does nothing and prints nothing.
            if (DanteAPI.DevicesExists)
            {
                var devices = DanteAPI.Devices;
                // The parsed Int32 is cast to uint for the request. The callback is attached
                // before the request is submitted so the result can be reported.
                var request = new ValueRequest<uint>((uint)limit)
                {
                    Callback = OnRequestLimitSet
                };
                devices.RequestSetRequestLimit(request);
            }
        }

        private static void OnRequestLimitSet(ValueRequest<uint> request)
        {
            System.Console.WriteLine(
                "Request ({0}) {1}", request, request.WasSuccessful ? "succeeded" : "failed");
            // RequestLimit is read after the outcome line, so a failed request shows the limit
            // that is still in place.
            System.Console.WriteLine(
                "Request limit is now {0}", DanteAPI.Devices.RequestLimit);
        }
    }
}
