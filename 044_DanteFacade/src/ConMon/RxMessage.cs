namespace DanteFacade.ConMon
{
    /// <summary>
    /// Head of a received message: who sent it, under which vendor, and its type.
    /// </summary>
    public class MessageHead
    {
        private DeviceId m_sourceDeviceId;
        private VendorId m_vendorId;
        private ushort m_type;
        private ushort m_bodySize;

        internal unsafe MessageHead(conmon_message_head* head)
        {
            m_sourceDeviceId = new DeviceId((byte*)Module1.conmon_message_head_get_source_device_id(head));
            m_vendorId = new VendorId(Module1.conmon_message_head_get_vendor_id(head));
            m_type = Module1.conmon_message_head_get_type(head);
            m_bodySize = Module1.conmon_message_head_get_body_size(head);
        }

        public DeviceId SourceDeviceId { get { return m_sourceDeviceId; } }
        public VendorId VendorId { get { return m_vendorId; } }
        public ushort Type { get { return m_type; } }
        public ushort BodySize { get { return m_bodySize; } }
    }

    /// <summary>
    /// Body of a received message: its payload bytes.
    /// </summary>
    public class RxMessageBody
    {
        private MessagePayload m_payload;

        internal RxMessageBody(MessagePayload payload)
        {
            m_payload = payload;
        }

        public MessagePayload Payload { get { return m_payload; } }

        public override string ToString() { return m_payload.ToString(); }
    }

    /// <summary>
    /// A received control or monitoring message, copied out of the native buffers.
    /// </summary>
    public class RxMessage
    {
        private MessageHead m_head;
        private RxMessageBody m_body;

        internal unsafe RxMessage(conmon_message_head* head, conmon_message_body_t* body)
        {
            m_head = new MessageHead(head);
            m_body = new RxMessageBody(new MessagePayload((byte*)body, m_head.BodySize));
        }

        public MessageHead Head { get { return m_head; } }
        public RxMessageBody Body { get { return m_body; } }

        public override string ToString()
        {
            return string.Format("[src: {0}][vendor: {1}][type: {2}]{3}", m_head.SourceDeviceId, m_head.VendorId, m_head.Type, m_body);
        }
    }

    /// <summary>
    /// A received metering message.
    /// </summary>
    public class MeteringRxMessage : RxMessage
    {
        internal unsafe MeteringRxMessage(conmon_message_head* head, conmon_message_body_t* body) : base(head, body)
        {
        }

        /// <summary>
        /// The peak level of each of the sending device's transmit channels, in channel order.
        /// </summary>
        public MeterValue[] GetTxMeterValues()
        {
            return ReadMeterValues(true);
        }

        /// <summary>
        /// The peak level of each of the sending device's receive channels, in channel order.
        /// </summary>
        public MeterValue[] GetRxMeterValues()
        {
            return ReadMeterValues(false);
        }

        private unsafe MeterValue[] ReadMeterValues(bool tx)
        {
            fixed (byte* data = Body.Payload.Data)
            {
                conmon_message_body_t* body = (conmon_message_body_t*)data;
                ushort count = tx ? Module1.conmon_metering_message_get_num_txchannels(body) : Module1.conmon_metering_message_get_num_rxchannels(body);
                MeterValue[] values = new MeterValue[count];
                for (ushort i = 0; i < count; i++)
                {
                    byte peak = tx ? Module1.conmon_metering_message_get_peak_txchannel(body, i) : Module1.conmon_metering_message_get_peak_rxchannel(body, i);
                    // The peak is the level in dB below full scale; a clipped channel reads as full
                    // scale with its overload flag set.
                    values[i] = peak == Module1.CONMON_METERING_PEAK_CLIP ? new MeterValue(0f, true) : new MeterValue(-peak, false);
                }
                return values;
            }
        }
    }

    /// <summary>
    /// Takes the Audinate messages that are not metering and hands each status to its hook with
    /// the id of the device that sent it; types it does not know are left.
    /// </summary>
    public abstract class AudinateVendorMessagesHandler
    {
        internal const ushort ClockingStatusType = 0x20;
        internal const ushort AudioInterfaceStatusType = 0x40;
        internal const ushort TopologyChangeType = 0x41;
        internal const ushort RxFlowErrorChangeType = 0x42;

        protected virtual void ProcessDeviceInterfacesUpdate(DeviceId deviceId, NetworkInterfaceStatus[] networkInterfaces) { }

        protected virtual void ProcessDeviceSwitchVlanStatusUpdate(DeviceId deviceId, SwitchVlanConfig[] configs, SwitchVlanId current, SwitchVlanId onReboot) { }

        protected virtual void ProcessClockingStatus(DeviceId deviceId, ClockingStatus clockingStatus) { }

        protected virtual void ProcessAudioInterfaceStatus(DeviceId deviceId, AudioInterfaceStatus audioInterfaceStatus) { }

        protected virtual void ProcessInterfaceStatsStatus(DeviceId deviceId, IfStatsStatus ifStatsStatus) { }

        protected virtual void ProcessMasterStatus(DeviceId deviceId, MasterStatus masterStatus) { }

        protected virtual void ProcessRxChannelRxError(DeviceId deviceId, RxChannelRxErrorMessage rxChannelRxErrorMessage) { }

        protected virtual void ProcessRxFlowErrorChange(DeviceId deviceId) { }

        protected virtual void ProcessTopologyChange(DeviceId deviceId) { }

        protected virtual void ProcessUnicastClockingStatus(DeviceId deviceId, UnicastClockingStatus unicastClockingStatus) { }

        protected virtual void ProcessRoutingDeviceComponentChange(DeviceId deviceId, Routing.DeviceComponentId componentId, byte[] indices) { }

        protected virtual void ProcessDeviceRoutingReadyUpdate(DeviceId deviceId, RoutingReadyStatus routingReadyStatus) { }

        protected virtual void ProcessDeviceManufacturerVersionsUpdate(DeviceId deviceId, DeviceManufacturerVersionsStatus status) { }

        protected virtual void ProcessDeviceSampleRateUpdate(DeviceId deviceId, DeviceSampleRateStatus deviceSampleRateStatus) { }

        internal unsafe void ProcessMessage(ChannelType channelType, ChannelDirection channelDirection, conmon_message_head* head, conmon_message_body_t* body)
        {
            RxMessage message = new RxMessage(head, body);
            DeviceId deviceId = message.Head.SourceDeviceId;
            switch (message.Head.Type)
            {
                case ClockingStatusType:
                    ProcessClockingStatus(deviceId, new ClockingStatus(message.Head.BodySize, body));
                    break;
                case AudioInterfaceStatusType:
                    ProcessAudioInterfaceStatus(deviceId, new AudioInterfaceStatus(message.Head.BodySize, body));
                    break;
                case TopologyChangeType:
                    ProcessTopologyChange(deviceId);
                    break;
                case RxFlowErrorChangeType:
                    ProcessRxFlowErrorChange(deviceId);
                    break;
            }
        }
    }

    public partial class ClockingStatus
    {
        private unsafe string BuildDescription(ushort bodySize, conmon_message_body_t* messageBody)
        {
            return string.Format("  clock source = {0}{1}  preferred master = {2}{1}", m_clockSource, System.Environment.NewLine, m_preferredMaster);
        }
    }

    public partial class ManagerInterface
    {
        /// <summary>
        /// "name (index) aa:bb:cc:dd:ee:ff"; a missing MAC address is left out.
        /// </summary>
        private static unsafe string BuildDescription(string name, int index, byte* macAddress)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(name).Append(" (").Append(index).Append(")");
            if (macAddress != null)
            {
                sb.Append(" ");
                for (int i = 0; i < 6; ++i)
                {
                    sb.Append(i == 0 ? "" : ":").Append(macAddress[i].ToString("x2"));
                }
            }
            return sb.ToString();
        }
    }
}
