namespace DanteFacade.ConMon
{
    /// <summary>
    /// Head of a received message: who sent it, under which vendor, and its type.
    /// </summary>
    public class RxMessageHead
    {
        private Id64 m_sourceDeviceId;
        private VendorId m_vendorId;
        private ushort m_type;
        private ushort m_bodySize;

        internal unsafe RxMessageHead(conmon_message_head* head)
        {
            m_sourceDeviceId = new Id64((byte*)Module1.conmon_message_head_get_source_device_id(head));
            m_vendorId = new VendorId(Module1.conmon_message_head_get_vendor_id(head));
            m_type = Module1.conmon_message_head_get_type(head);
            m_bodySize = Module1.conmon_message_head_get_body_size(head);
        }

        public Id64 SourceDeviceId { get { return m_sourceDeviceId; } }
        public VendorId VendorId { get { return m_vendorId; } }
        public ushort Type { get { return m_type; } }
        public ushort BodySize { get { return m_bodySize; } }
    }

    /// <summary>
    /// A received control or monitoring message, copied out of the native buffers.
    /// </summary>
    public class RxMessage
    {
        private RxMessageHead m_head;
        private MessagePayload m_body;

        internal unsafe RxMessage(conmon_message_head* head, conmon_message_body_t* body)
        {
            m_head = new RxMessageHead(head);
            m_body = new MessagePayload((byte*)body, m_head.BodySize);
        }

        public RxMessageHead Head { get { return m_head; } }
        public MessagePayload Body { get { return m_body; } }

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
    }

    /// <summary>
    /// Takes the Audinate messages that are not metering: clocking and audio interface status go
    /// to their hooks, others are left.
    /// </summary>
    public abstract class AudinateVendorMessagesHandler
    {
        internal const ushort ClockingStatusType = 0x20;
        internal const ushort AudioInterfaceStatusType = 0x40;

        protected virtual void ProcessClockingStatus(RxMessage message, ClockingStatus clockingStatus) { }

        protected virtual void ProcessAudioInterfaceStatus(RxMessage message, AudioInterfaceStatus audioInterfaceStatus) { }

        internal unsafe void ProcessMessage(ChannelType channelType, ChannelDirection channelDirection, conmon_message_head* head, conmon_message_body_t* body)
        {
            RxMessage message = new RxMessage(head, body);
            switch (message.Head.Type)
            {
                case ClockingStatusType:
                    ProcessClockingStatus(message, new ClockingStatus(message.Head.BodySize, body));
                    break;
                case AudioInterfaceStatusType:
                    ProcessAudioInterfaceStatus(message, new AudioInterfaceStatus(message.Head.BodySize, body));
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
