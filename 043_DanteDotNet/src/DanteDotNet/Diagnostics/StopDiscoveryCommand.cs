/*
 * Works like the discovery start command but sends the domain handler a parameterless request to
 * stop automatic Domain Manager discovery, then prints the request and its success or failure when
 * the callback runs.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;

namespace DanteDotNet.Diagnostics
{
    sealed internal class StopDiscoveryCommand : Command
    {
        public StopDiscoveryCommand()
        {}

        public override Cmd Cmd
        {
            get 
            {
                return new Cmd( "STOpDiscovery", "Stop automatic discovery of DDM", StopDiscovery );
            }
        }

        private void StopDiscovery()
        {
            DanteAPI.DomainHandler.RequestStopDiscovery( new DanteFacade.Domains.DomainHandlerRequest
            {
                Callback = request => Console.WriteLine( "Request ({0}) {1}", request, request.WasSuccessful ? "succeeded" : "failed" )
            } );
        }
    }
}
