using System;
using System.Diagnostics;

namespace DanteFacade.ConMon
{
    /// <summary>
    /// Settings a client is built with.
    /// </summary>
    public class ClientConfig : IDisposable
    {
        private string m_name;

        public ClientConfig(string name)
        {
            m_name = name;
        }

        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// Null keeps the native default limit of requests in flight.
        /// </summary>
        public uint? RequestLimit { get; set; }

        private readonly System.Collections.Generic.HashSet<ChannelType> m_enabledChannels = new System.Collections.Generic.HashSet<ChannelType>();

        public void SetMeteringChannelEnabled(bool enabled) { SetChannelEnabled(ChannelType.Metering, enabled); }

        public void SetVendorBroadcastChannelEnabled(bool enabled) { SetChannelEnabled(ChannelType.VendorBroadcast, enabled); }

        public void SetSerialChannelEnabled(bool enabled) { SetChannelEnabled(ChannelType.Serial, enabled); }

        /// <summary>
        /// Whether the client built with this config takes the optional channel; none is until set.
        /// </summary>
        public bool IsChannelEnabled(ChannelType channel)
        {
            lock (m_enabledChannels) { return m_enabledChannels.Contains(channel); }
        }

        private void SetChannelEnabled(ChannelType channel, bool enabled)
        {
            lock (m_enabledChannels)
            {
                if (enabled) { m_enabledChannels.Add(channel); } else { m_enabledChannels.Remove(channel); }
            }
        }

        /// <summary>
        /// A config holds no native resource; subclasses release what they hold.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public abstract partial class Client
    {
        /// <summary>
        /// Makes the native client, registers it under its handle and applies the config while it
        /// is still disconnected.
        /// </summary>
        protected unsafe Client(ClientConfig config, DapiEnvironment dapiEnvironment)
        {
            if (dapiEnvironment == null)
            {
                throw new ArgumentNullException("dapiEnvironment");
            }

            m_requestLock = new object();
            m_diagnosticSummaryLock = new object();
            m_requests = new RequestCollection<Request>();
            m_connectionState = ClientState.NoConnection;

            using (msclr.interop.marshal_context context = new msclr.interop.marshal_context())
            {
                string name = config != null ? config.Name : string.Empty;
                m_dapiResourceId = new IntPtr(Module1.conmon_client_new(dapiEnvironment.Dapi, context.marshal_as(name)));
            }
            if (m_dapiResourceId == IntPtr.Zero)
            {
                throw new ApplicationException("Failed to create ConMon client.");
            }

            Instances.Register(m_dapiResourceId, this);
            IntPtr id = m_dapiResourceId;
            Module1.conmon_client_set_connection_state_changed_callback((conmon_client*)id.ToPointer(), () => OnConnectionStateChanged(id));
            Module1.conmon_client_set_monitoring_message_callback((conmon_client*)id.ToPointer(), (type, direction, head, body) => OnMonitoringMessage(id, type, direction, head, body));

            ConfigureRequestLimit(config);
            m_activeRequestsLimit = Module1.conmon_client_request_limit((conmon_client*)id.ToPointer());
        }

        private static void OnConnectionStateChanged(IntPtr id)
        {
            Client client = Instances.Get(id);
            if (client != null)
            {
                client.ProcessConnectionStateChanged();
            }
        }

        /// <summary>
        /// The native client hands over each monitoring message it receives (metering among them).
        /// </summary>
        private static unsafe void OnMonitoringMessage(IntPtr id, ushort channelType, ushort channelDirection, conmon_message_head* head, conmon_message_body_t* body)
        {
            Client client = Instances.Get(id);
            if (client != null)
            {
                client.ProcessMonitoringMessage(channelType, channelDirection, head, body);
            }
        }
    }

    /// <summary>
    /// A client's subscription to a device's channel. Built for a channel type and device name it
    /// reads the native subscription afresh each time, so it may find none.
    /// </summary>
    public partial class ClientSubscription
    {
        private IntPtr m_clientId;
        private IntPtr m_subscriptionId;
        private ChannelType m_channelType;
        private string m_deviceName;

        internal unsafe ClientSubscription(IntPtr subscriptionId)
        {
            conmon_client_subscription* subscription = (conmon_client_subscription*)subscriptionId.ToPointer();
            m_subscriptionId = subscriptionId;
            m_channelType = (ChannelType)Module1.conmon_client_subscription_get_channel_type(subscription);
            m_deviceName = new string(Module1.conmon_client_subscription_get_device_name(subscription));
        }

        internal ClientSubscription(IntPtr clientId, ChannelType channelType, string deviceName)
        {
            m_clientId = clientId;
            m_channelType = channelType;
            m_deviceName = deviceName;
        }

        public ChannelType Channel
        {
            get { return m_channelType; }
        }

        public string DeviceName
        {
            get { return m_deviceName; }
        }

        /// <summary>
        /// RxStatus.None when the client holds no such subscription.
        /// </summary>
        public unsafe RxStatus RxStatus
        {
            get
            {
                conmon_client_subscription* subscription = Native();
                return subscription == null ? RxStatus.None : (RxStatus)Module1.conmon_client_subscription_get_rxstatus(subscription);
            }
        }

        /// <summary>
        /// The networks the subscription is available on and its local address on each; null when
        /// the client holds no such subscription.
        /// </summary>
        public unsafe MultiNetworkEndpoint Addresses
        {
            get
            {
                conmon_client_subscription* subscription = Native();
                if (subscription == null)
                {
                    return null;
                }
                System.Net.IPAddress[] addresses = new System.Net.IPAddress[2];
                for (int network = 0; network < addresses.Length; network++)
                {
                    uint address = Module1.conmon_client_subscription_get_address(subscription, network);
                    addresses[network] = address == 0 ? null : new System.Net.IPAddress(address);
                }
                return new MultiNetworkEndpoint(Module1.conmon_client_subscription_get_connections_available(subscription), addresses);
            }
        }

        /// <summary>
        /// The instance of the subscribed device; null while it is not known.
        /// </summary>
        public unsafe InstanceId InstanceId
        {
            get
            {
                conmon_client_subscription* subscription = Native();
                dante_instance_id* instanceId = subscription == null ? null : Module1.conmon_client_subscription_get_instance_id(subscription);
                return instanceId == null ? null : new InstanceId(*instanceId);
            }
        }

        private unsafe conmon_client_subscription* Native()
        {
            if (m_clientId == IntPtr.Zero)
            {
                return (conmon_client_subscription*)m_subscriptionId.ToPointer();
            }
            using (msclr.interop.marshal_context context = new msclr.interop.marshal_context())
            {
                return Module1.conmon_client_get_subscription((conmon_client*)m_clientId.ToPointer(), (ushort)m_channelType, context.marshal_as(m_deviceName));
            }
        }

        public override string ToString()
        {
            return string.Format("[{0}@{1}: {2}]", NamedChannelType.GetName(m_channelType), m_deviceName, RxStatus);
        }
    }
}
