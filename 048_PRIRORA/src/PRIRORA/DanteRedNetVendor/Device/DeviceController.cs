/*
 * Turns device requests into outgoing control messages over one ConMon client. Each method has the
 * MessageComposer singleton build a message for the named device, wraps it in a TxMessageRequest
 * and passes it to RequestSendControlMessage with the flag set to false. The class keeps no state
 * apart from the client, so calls can come in any order. The owning RedNetConMonDevice checks that
 * the device is online before it calls any of these methods.
 */
using System;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet.ConMon;
using static PRIRORA.DanteRedNetVendor.Implementation.Constants;
using PRIRORA.DanteRedNetVendor.Implementation.Messaging;
using PRIRORA.UtilsLib;
using Client = PRIRORA.DanteDotNet.ConMon.Client;

namespace PRIRORA.DanteRedNetVendor.Device
{
    public sealed class DeviceController
    {
        internal DeviceController(Client conMonClient)
        {
            // The client must be non-null, because every send method dereferences it without
            // checking.
            PriroraAssert.Assert(conMonClient != null, "conMonClient != null");

            this.conMonClient = conMonClient;
        }

        internal void RequestDeviceStatus(String deviceName)
        {
            // The composer receives both the method-name label and the device name, alongside any
            // command arguments.
            var message = MessageComposer.Instance.ComposeStatusRequest("RequestDeviceStatus", deviceName);
            var txMessage = new TxMessageRequest(message);

            this.conMonClient.RequestSendControlMessage(txMessage, false);
        }

        internal void SendDeviceAction(String deviceName, Command command)
        {
            var message = MessageComposer.Instance.ComposeDeviceAction(command, "SendDeviceAction", deviceName);
            var txMessage = new TxMessageRequest(message);

            this.conMonClient.RequestSendControlMessage(txMessage, false);
        }

        internal void SendDeviceCommand(String deviceName, Command command, Int16 value)
        {
            var message = MessageComposer.Instance.ComposeDeviceCommand(command, value, "SendDeviceCommand", deviceName);
            var txMessage = new TxMessageRequest(message);

            this.conMonClient.RequestSendControlMessage(txMessage, false);
        }

        /// <summary>
        /// Both the channel and the value are single bytes, so each is limited to the range 0–255.
        /// </summary>
        internal void SendChannelCommand(String deviceName, Command command, Byte channel, Byte value)
        {
            var message = MessageComposer.Instance.ComposeChannelCommand(command, channel, value, "SendChannelCommand", deviceName);
            var txMessage = new TxMessageRequest(message);

            this.conMonClient.RequestSendControlMessage(txMessage, false);
        }

        #region Fields

        readonly Client conMonClient;

        #endregion;

    }
}
