using System;
using System.Diagnostics;

namespace DanteFacade.ConMon
{
    /// <summary>
    /// The client's requests to the ConMon server: subscriptions, registrations and messages. Each
    /// is answered with the native result as soon as the native call returns.
    /// </summary>
    public abstract unsafe partial class Client
    {
        conmon_client* Native
        {
            get { return (conmon_client*)m_dapiResourceId.ToPointer(); }
        }

        /// <summary>Subscribes to the device's channel; the changed subscription is then reported.</summary>
        protected void Subscribe(SubscriptionRequest request)
        {
            ChangeSubscription(request, "Subscribe", (channel, deviceName) => Module1.conmon_client_subscribe(Native, channel, deviceName));
        }

        protected void Unsubscribe(SubscriptionRequest request)
        {
            ChangeSubscription(request, "Unsubscribe", (channel, deviceName) => Module1.conmon_client_unsubscribe(Native, channel, deviceName));
        }

        private delegate uint SubscriptionChange(ushort channel, sbyte* deviceName);

        private void ChangeSubscription(SubscriptionRequest request, string action, SubscriptionChange change)
        {
            uint result;
            using (msclr.interop.marshal_context context = new msclr.interop.marshal_context())
            {
                result = change((ushort)request.Channel, context.marshal_as(request.DeviceName ?? string.Empty));
            }
            Respond(request, result, action);
            if (result == 0)
            {
                ProcessSubscriptionChanges(new[] { GetSubscription(request.Channel, request.DeviceName) });
            }
        }

        protected void GlobalSubscribe(GlobalSubscriptionRequest request)
        {
            Respond(request, Module1.conmon_client_subscribe_global(Native, (ushort)request.Channel, 1), "GlobalSubscribe");
        }

        protected void GlobalUnsubscribe(GlobalSubscriptionRequest request)
        {
            Respond(request, Module1.conmon_client_subscribe_global(Native, (ushort)request.Channel, 0), "GlobalUnsubscribe");
        }

        protected void SendControlMessage(TxMessageRequest request)
        {
            uint result = Send(request.Message, ChannelType.Control);
            if (result == 0)
            {
                lock (m_diagnosticSummaryLock)
                {
                    m_diagControlSentDelta++;
                }
            }
            Respond(request, result, "SendControlMessage");
        }

        protected void SendMonitoringMessage(TxMessageRequest request, ChannelType channelType)
        {
            uint result = Send(request.Message, channelType);
            if (result == 0)
            {
                lock (m_diagnosticSummaryLock)
                {
                    m_diagMonitorSentDelta++;
                }
            }
            Respond(request, result, "SendMonitoringMessage");
        }

        /// <summary>The request's value says whether control messages are to be received.</summary>
        protected void RegisterForControlMessages(ValueRequest<bool> request)
        {
            Respond(request, Module1.conmon_client_register_control_messages(Native, request.Value ? 1 : 0), "RegisterForControlMessages");
        }

        protected void RegisterForMonitoringMessages(MonitoringMessageRequest request)
        {
            Respond(request, Module1.conmon_client_register_monitoring_messages(Native, (ushort)request.Channel, (ushort)request.Direction, request.Status ? 1 : 0), "RegisterForMonitoringMessages");
        }

        uint Send(TxMessage message, ChannelType channelType)
        {
            if (message == null)
            {
                return (uint)Result.AUD_ERR_INVALIDPARAMETER;
            }
            byte[] body = message.Payload.Data;
            fixed (byte* data = body)
            {
                conmon_vendor_id_t vendorId;
                message.VendorId.CopyToUnmanaged(&vendorId);
                return Module1.conmon_client_send_message(Native, (ushort)channelType, message.DestinationDeviceNameChars, &vendorId, data, (ushort)body.Length);
            }
        }

        void Respond(Request request, uint result, string action)
        {
            if (result != 0)
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, "{0}: {1} failed with {2}.", action, request, Module1.ResultToString((Result)result));
            }
            request.ProcessResponse((Result)result);
        }
    }

    public partial class ClientSubscription
    {
        private bool m_invalidated;

        /// <summary>False once the client has lost the connection the subscription was made on.</summary>
        public bool IsValid
        {
            get { return !m_invalidated; }
        }

        public void Invalidate()
        {
            m_invalidated = true;
        }

        /// <summary>Same channel of the same device.</summary>
        public bool Matches(ClientSubscription other)
        {
            return other != null && other.Channel == Channel && string.Equals(other.DeviceName, DeviceName, StringComparison.Ordinal);
        }
    }
}
