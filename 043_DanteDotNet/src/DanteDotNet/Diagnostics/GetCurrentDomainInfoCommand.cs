/*
 * Adds a "GetCurrentDomainInfo" console command that asks the shared domain handler for the
 * current domain. In the request's callback it prints that domain's details, or the handler's
 * state if none came back.
 */
using System;
using DanteFacade.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Domains;

namespace DanteDotNet.Diagnostics
{
    internal sealed class GetCurrentDomainInfoCommand : Command
    {
        public GetCurrentDomainInfoCommand()
        {
        }

        public override Cmd Cmd
        {
            get
            {
                return new Cmd("GetCurrentDomainInfo", "Gets info about the current domain",
                    Execute);
            }
        }

        private void Execute()
        {
            var handler = PRIRORA.DanteDotNet.DanteAPI.DomainHandler;
            handler.RequestGetCurrentDomainInfo(new GetCurrentDomainInfoRequest
            {
                Callback = OnDomainInfoReceived
            });
        }

        private void OnDomainInfoReceived(GetCurrentDomainInfoRequest request)
        {
            // Returning early after printing keeps the fallback messages below for the null case
            // only, where the handler's State is shown to help explain the missing info.
            if (request.CurrentDomainInfo != null)
            {
                OutputDanteDomainInfoToConsole(request.CurrentDomainInfo);
                return;
            }

            Console.WriteLine("No domain info returned");
            Console.WriteLine("State is: {0}", PRIRORA.DanteDotNet.DanteAPI.DomainHandler.State);
        }
    }
}
