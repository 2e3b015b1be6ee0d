/*
 * Adds a "Disconnect" console command. It asks the shared domain handler to drop its connection to
 * the domain manager. Once the handler invokes the request's callback, it prints whether the
 * request succeeded.
 */
using System;
using DanteFacade.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Domains;
using PRIRORA.DanteDotNet.Domains;
using DomainHandler = PRIRORA.DanteDotNet.Domains.DomainHandler;

namespace DanteDotNet.Diagnostics
{
    internal sealed class DisconnectCommand : Command
    {
        public DisconnectCommand()
        {
        }

        public override Cmd Cmd
        {
            get
            {
                return new Cmd("Disconnect", "Terminate a connection to the domain manager",
                    Execute);
            }
        }

        private void Execute()
        {
            DomainHandler handler = PRIRORA.DanteDotNet.DanteAPI.DomainHandler;
            DomainHandlerRequest request = new DomainHandlerRequest();
            // The callback must be attached before RequestDisconnect, because the request carries
            // it; without it, OnRequestCompleted would never run and nothing would be printed.
            request.Callback = OnRequestCompleted;
            handler.RequestDisconnect(request);
        }

        private static void OnRequestCompleted(DomainHandlerRequest request)
        {
            Console.WriteLine("Request ({0}) {1}", request, request.WasSuccessful ? "succeeded" : "failed");
        }
    }
}
