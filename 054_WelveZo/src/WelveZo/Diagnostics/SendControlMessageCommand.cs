/*
 * Console command TXCon sends an operation's predefined test arguments to one named device as
 * vendor control messages. It resolves the operation, fetches the test data, composes one or more
 * payloads and queues a send request for each payload.
 */
using PRIRORA.CmdInterp;
using PRIRORA.WelveZo.Diagnostics;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;
using System;
using System.ComponentModel.Composition;

namespace WelveZo.Diagnostics
{
    [Export(typeof(PRIRORA.WelveZo.Diagnostics.Command))]
    internal class SendControlMessageCommand : OperationCommand
    {
        public SendControlMessageCommand() : base()
        {
        }

        public override CmdBase BuildCmd => new Cmd("TXCon", "Send PRIRORA vendor control message(s).",
            new CmdArgsDelegate(Execute), new Argument[] { MandatoryOperationNameArgument, MandatoryDeviceNameArgument });

        private void Execute(UserArgumentValues arguments)
        {
            var operation = FindOperation(arguments);
            if(operation == null)
            {
                return;
            }

            // Only operations with test data defined can be sent, because the user cannot supply
            // argument values here.
            var args = TestOperationArguments.GetTestArgs(operation);
            if(args == null)
            {
                Console.WriteLine("No test data defined for {0}", operation.GetType().Name);
                return;
            }

            arguments.GetValueForArgument(DestinationDeviceNameArgumentName, out string destination);
            // Passes true here, where the monitoring command passes false for the same call.
            var payloads = PRIRORA.WelveZo.Implementation.Messaging.MessageComposer.Instance.ComposeMessagePayloads(operation, args, true);
            foreach(DanteFacade.ConMon.MessagePayload payload in payloads)
            {
                // Each payload becomes its own request, carrying the vendor id and a source label
                // that names this command.
                PRIRORA.DanteDotNet.DanteAPI.ConMonClient.RequestSendControlMessage(new DanteFacade.ConMon.TxMessageRequest(
                    new DanteFacade.ConMon.TxMessage(destination, Constants.PriroraVendorId, payload, "Diagnostics.SendControlMessageCommand")), false);
            }
        }
    }
}
