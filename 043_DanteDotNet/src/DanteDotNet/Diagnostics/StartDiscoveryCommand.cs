/*
 * Sends the domain handler a request to begin automatic discovery of a Domain Manager. The request
 * is a plain one with no parameters, and its callback prints the request and whether it succeeded.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;
using PRIRORA.DanteDotNet.Domains;

namespace DanteDotNet.Diagnostics
{
    sealed internal class StartDiscoveryCommand : Command
    {
        public StartDiscoveryCommand()
        {}

        public override Cmd Cmd
        {
            get 
            {
                return new Cmd( "STArtDiscovery", "Start automatic discovery of DDM", StartDiscovery);
            }
        }

        private void StartDiscovery()
        {
            DanteAPI.DomainHandler.RequestStartDiscovery( new DanteFacade.Domains.DomainHandlerRequest
            {
                Callback = request => Console.WriteLine( "Request ({0}) {1}", request, request.WasSuccessful ? "succeeded" : "failed" )
            } );
        }
    }
}
