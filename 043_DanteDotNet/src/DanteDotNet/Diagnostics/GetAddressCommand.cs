/*
 * Adds a "GetAddress" console command that requests the connected domain manager's address from
 * the shared domain handler and prints the host and port in the callback.
 */
using System;
using DanteFacade.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Domains;

namespace DanteDotNet.Diagnostics
{
    internal sealed class GetAddressCommand : Command
    {
        public GetAddressCommand()
        {
        }

        public override Cmd Cmd
        {
            get
            {
                return new Cmd("GetAddress", "Show the address of the connected Domain Manager",
                    Execute);
            }
        }

        private void Execute()
        {
            var handler = PRIRORA.DanteDotNet.DanteAPI.DomainHandler;
            handler.RequestGetAddress(new GetAddressRequest
            {
                Callback = OnAddressReceived
            });
        }

        private static void OnAddressReceived(GetAddressRequest request)
        {
            // D4 zero-pads the port to at least four digits, so port 80 prints as host:0080 while
            // 8000 prints unchanged.
            Console.WriteLine("Address is {0}:{1:D4}", request.HostnameOrIpAddress, request.Port);
        }
    }
}
