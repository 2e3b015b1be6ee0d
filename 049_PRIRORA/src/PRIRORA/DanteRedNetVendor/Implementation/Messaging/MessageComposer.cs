/*
 * Builds outgoing vendor messages for the Dante transport. Each public method creates a body:
 * empty for a status request, or an 8-byte command record. It then prefixes a 16-byte big-endian
 * header whose type and unit match the request kind, and wraps the bytes in a TxMessage addressed
 * by the RedNet vendor id. Messages go to a named device when one is given; otherwise the other
 * TxMessage constructor is used. One lazily created instance is shared, and it holds no state.
 */
using DanteFacade.ConMon;
using System;
using System.Linq;

namespace PRIRORA.DanteRedNetVendor.Implementation.Messaging
{
    public sealed class MessageComposer {
        
        private MessageComposer() {
        }

        private static readonly Lazy<MessageComposer> lazy = new Lazy<MessageComposer>(() => new MessageComposer());

        
        public static MessageComposer Instance => lazy.Value;
        
        /// <summary>
        /// Writes size, type, unit and a sequence that is always 0, each as 4 big-endian bytes,
        /// giving 16 bytes. For example, size 32 becomes 00 00 00 20.
        /// </summary>
        private byte[] GetHeaderBytes(uint size, Constants.Type type, Constants.Unit unit) {
            var intValues = new[] {size, (uint) type, (uint) unit, 0u};
            
            return intValues.Select(BitConverter.GetBytes).SelectMany(a => a.Reverse()).ToArray();
        }

        private byte[] GetStatusRequestHeaderBytes(uint size) {
            return GetHeaderBytes(size, Constants.Type.StatusRequest, Constants.Unit.None);
        }

        private byte[] GetMp8rCommandHeaderBytes(uint size) {
            return GetHeaderBytes(size, Constants.Type.Command, Constants.Unit.Mp8R);
        }
        
        /// <summary>
        /// A missing data array, or one not exactly 2 bytes long, is replaced by two zero bytes.
        /// The record is 8 bytes: command, 0, the two data bytes, then four zeros.
        /// </summary>
        private byte[] CreateCommand(Constants.Command command, byte[] data = null) {
            const int MaxData = 2;
            
            if (data == null || data.Length != MaxData) {
                data = new byte [MaxData];
            }
            
            return new [] {(byte) command, (byte) 0, data[0], data[1], (byte) 0, (byte) 0, (byte) 0, (byte) 0};
        }
        
        private byte[] CreateCommand(Constants.Command command, short data) {
            // Puts the value in big-endian order. For example, -10 becomes FF F6.
            var dataBytes = BitConverter.GetBytes(data).Reverse().ToArray();
            return CreateCommand(command, dataBytes);
        }
        
        /// <summary>
        /// The channel takes the first data byte and the value the second.
        /// </summary>
        private byte[] CreateCommand(Constants.Command command, byte channel, byte value) {
            return CreateCommand(command, new[] {channel, value});
        }
        
        /// <summary>
        /// The body is empty, so the header size is 0 and the payload is just the 16 header bytes.
        /// </summary>
        public TxMessage ComposeStatusRequest(string description, string destinationDeviceName = null) {
            var bytes = new byte[0];
            return CreateVendorMessage(bytes, description, destinationDeviceName);
        }

        public TxMessage ComposeDeviceAction(Constants.Command command, string description, string destinationDeviceName = null) {
            // Passing null selects two zero data bytes.
            var commandBytes = CreateCommand(command, null);
            return CreateMp8rCommandMessage(commandBytes, description, destinationDeviceName);
        }
        
        public TxMessage ComposeDeviceCommand(Constants.Command command, short value, string description, string destinationDeviceName = null) {
            var commandBytes = CreateCommand(command, value);
            return CreateMp8rCommandMessage(commandBytes, description, destinationDeviceName);
        }

        public TxMessage ComposeChannelCommand(Constants.Command command, byte channel, byte value, string description, string destinationDeviceName = null) {
            var commandBytes = CreateCommand(command, channel, value);
            return CreateMp8rCommandMessage(commandBytes, description, destinationDeviceName);
        }
        
        private TxMessage CreateVendorMessage(byte[] messageBytes, string description, string destinationDeviceName) {
            // The size field is the body length times 4, which is 0 for the empty status request
            // body.
            var headerBytes = GetStatusRequestHeaderBytes((uint) (messageBytes.Length * 4));
            var messagePayload = GetMessagePayload(headerBytes, messageBytes);
            return CreateMessage(messagePayload, description, destinationDeviceName);
        }

        private TxMessage CreateMp8rCommandMessage(byte[] messageBytes, string description, string destinationDeviceName) {
            // An 8-byte command record gives a size field of 32.
            var headerBytes = GetMp8rCommandHeaderBytes((uint) (messageBytes.Length * 4));
            var messagePayload = GetMessagePayload(headerBytes, messageBytes);
            return CreateMessage(messagePayload, description, destinationDeviceName);
        }

        private MessagePayload GetMessagePayload(byte[] headerBytes, byte[] messageBytes) {
            var payloadBytes = headerBytes.Concat(messageBytes).ToArray();
            return new MessagePayload(payloadBytes);
        }
        
        /// <summary>
        /// A null or empty destination name uses the constructor without a device name.
        /// </summary>
        private TxMessage CreateMessage(MessagePayload payload, string description, string destinationDeviceName) {
            return string.IsNullOrEmpty(destinationDeviceName)
                ? new TxMessage(Constants.RedNetVendorId, payload, description)
                : new TxMessage(destinationDeviceName, Constants.RedNetVendorId, payload, description);
        }
    }
}
