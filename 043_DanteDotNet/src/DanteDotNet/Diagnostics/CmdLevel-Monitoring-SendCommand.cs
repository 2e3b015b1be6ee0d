using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using static PRIRORA.DanteDotNet.DanteAPI;
using PRIRORA.DanteDotNet.Diagnostics;
using System.Diagnostics;
using ConMon = PRIRORA.DanteDotNet.Diagnostics.ConMon;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    ///     Monitoring command sending menu
    /// </summary>
    class SendCommand : ConMon.Command
    {
        /// <summary>
        ///     Node to hold child command menus
        /// </summary>
        private readonly CmdLevel menu;

        /// <summary>
        ///     Constructor
        /// </summary>
        internal SendCommand()
        {
            // Every SEND subcommand is constructed here once and registered in the order listed.
            menu = new CmdLevel("SEND", "Commands that send ConMon messages.");

            menu.AddCmd(new SendBroadcastCommand().Cmd);
            menu.AddCmd(new SendControlCommand().Cmd);
            menu.AddCmd(new SendIdentifyCommand().Cmd);
            menu.AddCmd(new SendStatusCommand().Cmd);
        }

        /// <summary>
        ///     Command attach point
        /// </summary>
        public override CmdBase Cmd => menu;
    }

    /// <summary>
    /// Command to send a Broadcast message, which is implemented
    /// here as a monitoring message on the broadcast ConMon channel
    /// </summary>
    class SendBroadcastCommand : MonitoringMessageCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SendBroadcastCommand()
        {
        }

        /// <summary>
        /// Command attach point
        /// </summary>
        public override CmdBase Cmd => new Cmd("BROADcast", "Send a broadcast message using PRIRORA vendor ID, optionally with data.", SendBroadcast, OptionalDataArgument);

        /// <summary>
        /// Send the message
        /// </summary>
        /// <param name="args">User supplied argument values</param>
        void SendBroadcast(UserArgumentValues args)
        {
            // The broadcast command sends a monitoring message on the Broadcast channel; the data
            // argument may be absent.
            OrderToolbox(ChannelType.Broadcast, ExtractOptionalData(args));
        }
    }

    /// <summary>
    /// Command to send a unicast control message with PRIRORA vendor ID
    /// </summary>
    class SendControlCommand : ConMon.Command
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SendControlCommand()
        {
        }

        /// <summary>
        /// Command attach point
        /// </summary>
        public override CmdBase Cmd => new Cmd("CONTrol", "Send a unicast control message using PRIRORA vendor ID, optionally with data.", SendControl, CommonDiagnostics.MandatoryDeviceNameArg, OptionalDataArgument);

        /// <summary>
        /// Send the message
        /// </summary>
        /// <param name="args">User supplied argument values</param>
        void SendControl(UserArgumentValues args)
        {
            // A null name ends the command before any message is built.
            var deviceName = ExtractMandatoryDeviceName(args);
            if (deviceName == null)
            {
                return;
            }

            // Unlike monitoring messages, a control message is addressed to a named device and
            // carries the vendor ID and optional data.
            TxMessageRequest request = new TxMessageRequest(new TxMessage(deviceName, PriroraVendorId, new MessagePayload(ExtractOptionalData(args)), "Diagnostics.ControlCommand")) { Callback = FindVector };
            ConMonClient.RequestSendControlMessage(request, false);
            // The printed result is always reported as true, since only submission of the request
            // is shown here; the real outcome arrives in the callback.
            StandardPrintResult("Request to send control message to " + deviceName, true);
        }

        /// <summary>
        /// To be executed when a send request completes
        /// </summary>
        /// <param name="request">The completed request</param>
        public static void FindVector(TxMessageRequest request)
        {
            Trace.TraceEvent(TraceEventType.Information, 0, "Response to request to send control message to " + request.Message.DestinationDeviceName + ": " + request.ResultString);
        }
    }

    /// <summary>
    /// Command to send an identify message
    /// </summary>
    class SendIdentifyCommand : ConMon.Command
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SendIdentifyCommand()
        {
        }

        /// <summary>
        /// Command attach point
        /// </summary>
        public override CmdBase Cmd => new Cmd("IDentify", "Send an identification request to a device.", SendIdentify, CommonDiagnostics.MandatoryDeviceNameArg);

        /// <summary>
        /// Send the message
        /// </summary>
        /// <param name="args">User supplied argument values</param>
        void SendIdentify(UserArgumentValues args)
        {
            // A null name ends the command before any identify message is built.
            var deviceName = ExtractMandatoryDeviceName(args);
            if (deviceName == null)
            {
                return;
            }

            // The identify message is built by its factory rather than from user data, so this
            // command takes no data argument.
            TxMessageRequest request = new TxMessageRequest(new IdentifyQueryMessageFactory().BuildMessage(deviceName)) { Callback = FindVector };
            ConMonClient.RequestSendControlMessage(request, false);
            // The result is printed as true once the request is submitted; the real outcome
            // arrives in the callback.
            StandardPrintResult("Request to send identify message to " + deviceName, true);
        }

        /// <summary>
        /// To be executed when a send request completes
        /// </summary>
        /// <param name="request">The completed request</param>
        public static void FindVector(TxMessageRequest request)
        {
            Trace.TraceEvent(TraceEventType.Information, 0, "Response to request to send identify message to " + request.Message.DestinationDeviceName + ": " + request.ResultString);
        }
    }

    /// <summary>
    /// Base type for monitoring message commands
    /// </summary>
    abstract class MonitoringMessageCommand : ConMon.Command
    {
        protected MonitoringMessageCommand()
        {
        }

        /// <summary>
        /// Send the message
        /// </summary>
        /// <param name="channel">Channel to send the message on</param>
        /// <param name="data">Message data</param>
        protected void OrderToolbox(ChannelType channel, byte[] data)
        {
            // The Control channel only triggers a warning here; execution continues and the
            // request below is still made for that channel.
            if (channel == ChannelType.Control)
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, "{0} is invalid for monitoring messages; message not sent.", channel);
            }

            // Monitoring messages carry no destination device; the channel passed below decides
            // where they go.
            TxMessageRequest request = new TxMessageRequest(new TxMessage(PriroraVendorId, new MessagePayload(data), "Diagnostics.MonitoringCommand")) { Callback = CheckEmulator };
            ConMonClient.RequestSendMonitoringMessage(request, channel, false);
            // The result is printed as true once the request is submitted; the real outcome
            // arrives in the callback.
            StandardPrintResult("Request to send monitoring message on " + channel + " channel", true);
        }

        /// <summary>
        /// To be executed when a send request completes
        /// </summary>
        /// <param name="request">The completed request</param>
        public static void CheckEmulator(TxMessageRequest request)
        {
            // The log line does not name the channel, since the request does not carry it.
            Trace.TraceEvent(TraceEventType.Information, 0, "Response to request to send monitoring message: " + request.ResultString);
        }
    }

    /// <summary>
    /// Command to send a multicast PRIRORA status message
    /// </summary>
    class SendStatusCommand : MonitoringMessageCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SendStatusCommand()
        {
        }

        /// <summary>
        /// Command attach point
        /// </summary>
        public override CmdBase Cmd => new Cmd("STATus", "Send a multicast status message using PRIRORA vendor ID, optionally with data.", SendStatus, OptionalDataArgument);

        /// <summary>
        /// Send the message
        /// </summary>
        /// <param name="args">User supplied argument values</param>
        void SendStatus(UserArgumentValues args)
        {
            // The status command sends a monitoring message on the Status channel; the data
            // argument may be absent.
            OrderToolbox(ChannelType.Status, ExtractOptionalData(args));
        }
    }
}
