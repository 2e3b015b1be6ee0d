/*
 * A single shared handler for RedNet vendor messages. It claims the RedNet vendor id, receives
 * control and monitoring messages through its overrides, and deserializes each one into event
 * arguments. It then raises ReceivedMessage with those arguments. Control messages always carry
 * ChannelType.Control and the RX direction, while monitoring messages pass on the channel and
 * direction they arrived with.
 */
using DanteFacade;
using DanteFacade.ConMon;
using System;
using PRIRORA.DanteRedNetVendor.Implementation;


namespace PRIRORA.DanteRedNetVendor.Implementation.Messaging
{
    public class MessageHandler : PRIRORA.DanteDotNet.ConMon.VendorMessageHandler
    {
        private MessageHandler() {
        }

        private static readonly Lazy<MessageHandler> lazy = new Lazy<MessageHandler>(() => new MessageHandler());
        
        public static MessageHandler Instance => lazy.Value;
        
        public override VendorId VendorId => Constants.RedNetVendorId;

        private void HandleMessage(RxMessage message, ChannelType type, ChannelDirection direction) {
            // The global:: prefix is needed because inside PRIRORA, DanteRedNetVendor would
            // resolve to PRIRORA.DanteRedNetVendor, while MessageDeserializer is in the top-level
            // namespace.
            var eventArgs = global::DanteRedNetVendor.Implementation.MessageDeserializer.Instance.DeserializeMessage(message, type, direction);
            if (eventArgs != null) {
                PublishMessage(eventArgs);
            }
        }
        
        protected override void HandleControlMessage(RxMessage message) {
            HandleMessage(message, ChannelType.Control, ChannelDirection.RX);
        }

        protected override void HandleMonitoringMessage(RxMessage message, ChannelType channel, ChannelDirection direction) {
            HandleMessage(message, channel, direction);
        }
        
        public event EventHandler<MessageEventArgs> ReceivedMessage;
    
        private void PublishMessage(MessageEventArgs args) {
            // With no subscribers the message is dropped. Subscribers run on the same thread that
            // called the handler override.
            ReceivedMessage?.Invoke(this, args);
        }
    }
}
