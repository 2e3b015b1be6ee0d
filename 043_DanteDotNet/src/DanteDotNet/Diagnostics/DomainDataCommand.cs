/*
 * Adds a "DomainData" console command that asks the shared domain handler for its list of domains.
 * In the request's callback it prints the count and then each domain's details. If no list came
 * back, it prints the handler's state instead.
 */
using System;
using System.Collections.Generic;
using DanteFacade.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Domains;

namespace DanteDotNet.Diagnostics
{
    internal sealed class DomainDataCommand : Command
    {
        public DomainDataCommand()
        {
        }

        public override Cmd Cmd
        {
            get
            {
                return new Cmd("DomainData", "Show domain data in domain handler",
                    Execute);
            }
        }

        private void Execute()
        {
            var handler = PRIRORA.DanteDotNet.DanteAPI.DomainHandler;
            handler.RequestGetDomainData(new GetDomainDataRequest
            {
                Callback = OnDomainDataReceived
            });
        }

        private void OnDomainDataReceived(GetDomainDataRequest request)
        {
            List<DanteDomainInfo> domainData = request.DomainData;
            // A null list is treated as no answer and is reported along with the handler's current
            // State to help explain why; an empty list instead prints "Domains: 0" and nothing
            // more.
            if (domainData != null)
            {
                Console.WriteLine("Domains: {0}", domainData.Count);
                foreach (DanteDomainInfo domainInfo in domainData)
                {
                    Console.WriteLine();
                    OutputDanteDomainInfoToConsole(domainInfo);
                }
            }
            else
            {
                Console.WriteLine("No domain data returned");
                Console.WriteLine("State is: {0}", PRIRORA.DanteDotNet.DanteAPI.DomainHandler.State);
            }
        }
    }
}
