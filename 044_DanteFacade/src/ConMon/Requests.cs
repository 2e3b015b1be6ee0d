namespace DanteFacade.ConMon
{
    /// <summary>Subscribe to (or unsubscribe from) a channel of one device.</summary>
    public class SubscriptionRequest : RequestWithCallback<SubscriptionRequest>
    {
        public SubscriptionRequest(ChannelType channel, string deviceName)
        {
            Channel = channel;
            DeviceName = deviceName;
        }

        public ChannelType Channel { get; }

        public string DeviceName { get; }

        public override string ToString() => base.ToString() + "[" + NamedChannelType.GetName(Channel) + "@" + DeviceName + "]";
    }

    /// <summary>Subscribe to (or unsubscribe from) a channel of every device.</summary>
    public class GlobalSubscriptionRequest : RequestWithCallback<GlobalSubscriptionRequest>
    {
        public GlobalSubscriptionRequest(ChannelType channel)
        {
            Channel = channel;
        }

        public ChannelType Channel { get; }

        public override string ToString() => base.ToString() + "[" + NamedChannelType.GetName(Channel) + "]";
    }

    /// <summary>Send one message.</summary>
    public class TxMessageRequest : RequestWithCallback<TxMessageRequest>
    {
        public TxMessageRequest(TxMessage message)
        {
            Message = message;
        }

        public TxMessage Message { get; }

        public override string ToString() => base.ToString() + Message;
    }

    /// <summary>Start (status true) or stop receiving monitoring messages of a channel and direction.</summary>
    public class MonitoringMessageRequest : RequestWithCallback<MonitoringMessageRequest>
    {
        public MonitoringMessageRequest(ChannelType channel, ChannelDirection direction, bool status)
        {
            Channel = channel;
            Direction = direction;
            Status = status;
        }

        public ChannelType Channel { get; }

        public ChannelDirection Direction { get; }

        public bool Status { get; }

        public override string ToString() => base.ToString() + "[" + NamedChannelType.GetName(Channel) + " " + Direction + " " + Status + "]";
    }
}
