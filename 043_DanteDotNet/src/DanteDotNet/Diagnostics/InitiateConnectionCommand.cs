/*
 * Adds an "InitiateConnection" console command that takes a user name and password and packs them
 * into a connection request for the shared domain handler. The request's callback prints whether
 * the connection attempt succeeded.
 */
using System;
using DanteFacade.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Domains;

namespace DanteDotNet.Diagnostics
{
    internal sealed class InitiateConnectionCommand : Command
    {
        public InitiateConnectionCommand()
        {
        }

        public override Cmd Cmd
        {
            get
            {
                // Both arguments are declared mandatory, and Execute reads them back by these
                // exact names, so renaming one here requires renaming it there too.
                return new Cmd("InitiateConnection", "Initiate a connection to the domain manager",
                    Execute, new Argument[]
                    {
                        new MandatoryArgument("Username", "User name to connect with"),
                        new MandatoryArgument("Password", "Password to connect with")
                    });
            }
        }

        private void Execute(UserArgumentValues values)
        {
            // If either value cannot be read, the command returns silently, with no request sent
            // and nothing printed.
            if (!values.GetValueForArgument("Username", out string userName))
            {
                return;
            }

            if (!values.GetValueForArgument("Password", out string password))
            {
                return;
            }

            var handler = PRIRORA.DanteDotNet.DanteAPI.DomainHandler;
            InitiateConnectionRequest request = new InitiateConnectionRequest(userName, password);
            request.Callback = OnRequestCompleted;
            handler.RequestInitiateConnection(request);
        }

        private static void OnRequestCompleted(InitiateConnectionRequest request)
        {
            Console.WriteLine("Request ({0}) {1}", request, request.WasSuccessful ? "succeeded" : "failed");
        }
    }
}
