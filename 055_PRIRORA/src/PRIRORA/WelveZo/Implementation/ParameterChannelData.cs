using System.Text;

namespace PRIRORA.WelveZo.Implementation
{
    /// <summary>
    /// Parameter data that is optionally bound to a channel number. With a channel, the component
    /// id includes that channel. Without one, the id falls back to ParameterData's id, which holds
    /// the parameter id only.
    /// </summary>
    public class ParameterChannelData : ParameterData
    {
        public ParameterChannelData(uint? channel = null, object state = null) : base(state)
        {
            this.channel = channel;
        }

        /// <summary>
        /// This constructor is the same as the first but carries an explicit result code. Both
        /// channel and state may stay null.
        /// </summary>
        public ParameterChannelData(ResultCode resultCode, uint? channel = null, object state = null) : base(resultCode, state)
        {
            this.channel = channel;
        }

        public uint? Channel => channel;

        public override ComponentId BuildComponentId(ParameterId parameterId)
        {
            // With a null channel, the result matches plain ParameterData, so channel-less entries
            // share one component id per parameter.
            if (Channel == null)
            {
                return base.BuildComponentId(parameterId);
            }

            return new ComponentId(parameterId, Channel.Value);
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();

            // For example, channel 3 with state "on" and a non-Success result renders "Ch: 3
            // [on][Result: <code>]".
            if (Channel != null)
            {
                stringBuilder.Append("Ch: ").Append(Channel.Value);
            }

            if (State != null)
            {
                stringBuilder.Append(" [").Append(State).Append("]");
            }

            if (ResultCode != ResultCode.Success)
            {
                stringBuilder.Append("[Result: ").Append(ResultCode).Append("]");
            }

            return stringBuilder.ToString();
        }

        private readonly uint? channel;
    }
}
