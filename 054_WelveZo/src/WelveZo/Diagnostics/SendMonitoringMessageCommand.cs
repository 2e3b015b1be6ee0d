/*
 * Console command TXMon sends an operation's test arguments as vendor monitoring messages. Unlike
 * TXCon, the destination comes from the optional 'd' switch rather than a mandatory argument. The
 * channel type is chosen from that value.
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
    internal class SendMonitoringMessageCommand : OperationCommand
    {
        public SendMonitoringMessageCommand() : base()
        {
        }

        public override CmdBase BuildCmd => new Cmd("TXMon", "Send PRIRORA vendor monitor message(s).",
            new CmdArgsDelegate(Execute), new Argument[] { MandatoryOperationNameArgument, SwitchedDeviceNameArgument });

        private void Execute(UserArgumentValues arguments)
        {
            var operation = FindOperation(arguments);
            if(operation == null)
            {
                return;
            }

            // Operations with no entry in the test data are reported and skipped.
            var args = TestOperationArguments.GetTestArgs(operation);
            if(args == null)
            {
                Console.WriteLine("No test data defined for {0}", operation.GetType().Name);
                return;
            }

            arguments.GetValueForArgument(DestinationDeviceNameArgumentName, out string destination);
            // Passes false here, where TXCon passes true.
            var payloads = PRIRORA.WelveZo.Implementation.Messaging.MessageComposer.Instance.ComposeMessagePayloads(operation, args, false);
            // A null destination selects Multicast and any other value selects Unicast. The same
            // channel type applies to every payload of this call.
            DanteFacade.ConMon.ChannelType channelType = destination == null ? DanteFacade.ConMon.ChannelType.Multicast : DanteFacade.ConMon.ChannelType.Unicast;
            foreach(var payload in payloads)
            {
                // Each payload is queued separately with the vendor id and a label that names this
                // command as the sender.
                PRIRORA.DanteDotNet.DanteAPI.ConMonClient.RequestSendMonitoringMessage(new DanteFacade.ConMon.TxMessageRequest(
                    new DanteFacade.ConMon.TxMessage(destination, Constants.PriroraVendorId, payload, "Diagnostics.SendMonitoringMessageCommand")), channelType, false);
            }
        }
    }
}
