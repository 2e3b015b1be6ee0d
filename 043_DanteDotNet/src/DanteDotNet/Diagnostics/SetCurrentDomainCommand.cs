/*
 * Handles a console command that asks the domain handler to make a named domain current. The name
 * is checked against the ad-hoc naming rule first: an ad-hoc name is sent as the fixed AdHoc
 * domain id, and any other name is sent as text. Either request carries a callback that prints
 * whether it succeeded.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;
using PRIRORA.DanteDotNet.Domains;

namespace DanteDotNet.Diagnostics
{
    sealed internal class SetCurrentDomainCommand : Command
    {
        public SetCurrentDomainCommand()
        {}

        public override Cmd Cmd
        {
            get 
            {
                return new Cmd( "SetCurrentDomain", "Sets the current domain", SetCurrentDomain,
                                new MandatoryArgument( "Name", "Name of the domain to make current" ) );
            }
        }

        private void SetCurrentDomain( UserArgumentValues values )
        {
            string name;

            // A missing or unreadable Name ends the command without sending any request.
            if ( !values.GetValueForArgument( "Name", out name ) )
                return;

            if ( AdHocDomainExtensions.IsAdHocDomainName( name ) )
            {
                DanteAPI.DomainHandler.RequestSetCurrentDomain(
                    new DanteFacade.Domains.SetCurrentDomainRequest( DanteFacade.Domains.DanteDomainUuid.AdHoc )
                    {
                        Callback = request => Console.WriteLine( "Request ({0}) {1}", request, request.WasSuccessful ? "succeeded" : "failed" )
                    } );
                // Returning here keeps the by-name request below from also being sent for an
                // ad-hoc name.
                return;
            }

            DanteAPI.DomainHandler.RequestSetCurrentDomain( new DanteFacade.Domains.SetCurrentDomainRequest( name )
            {
                Callback = request => Console.WriteLine( "Request ({0}) {1}", request, request.WasSuccessful ? "succeeded" : "failed" )
            } );
        }
    }
}
