/*
 * Handles a console command that points the domain handler at a Domain Manager by host and port
 * instead of finding one through discovery. Both arguments must be read successfully before the
 * request is sent, and its callback prints the outcome.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;

namespace DanteDotNet.Diagnostics
{
    sealed internal class SetManualDdmCommand : Command
    {
        public SetManualDdmCommand()
        {}

        public override Cmd Cmd
        {
            get 
            {
                return new Cmd( "SetManualDdm", "Manually configures a Domain Manager connection, bypassing discovery.", SetManualDdm,
                                new MandatoryArgument( "HostnameOrIpAddress", "Hostname or IP address to connect to" ),
                                new MandatoryArgument( "Port", "Port to connect to" ));
            }
        }

        private void SetManualDdm( UserArgumentValues values )
        {
            string hostname;

            if ( !values.GetValueForArgument( "HostnameOrIpAddress", out hostname ) )
                return;

            uint port;

            // A missing or unparsable port ends the command without sending a request.
            if ( !values.GetUInt32ValueForArgument( "Port", out port ) )
                return;

            // The port is read as a 32-bit value and cast to ushort here, which keeps only the low
            // 16 bits, so 70000 becomes 4464.
            DanteAPI.DomainHandler.RequestSetManualDdm( new DanteFacade.Domains.SetManualDdmRequest( hostname, (ushort)port )
            {
                Callback = request => Console.WriteLine( "Request ({0}) {1}", request, request.WasSuccessful ? "succeeded" : "failed" )
            } );
        }
    }
}
