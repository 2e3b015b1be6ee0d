/*
 * Carries a switch event type as an event value. Six shared static presets cover the event types
 * without a surface id. The public two-argument constructor adds a surface id, and
 * TileSwitchValueEventArgs is registered as a subtype for both serializers.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes {
    /// <summary>Passed as the e in a <see cref="ISwitchEvents.SwitchEvent"/></summary>
    [DataContract, ProtoContract]
    [KnownType(typeof(TileSwitchValueEventArgs))]
    [ProtoInclude(100, typeof(TileSwitchValueEventArgs))]
    public class SwitchValueEventArgs : ValueEventArgs {
        /// <summary>
        /// readonly, so code can only set it in a constructor; it is serialized as member 1.
        /// </summary>
        [DataMember, ProtoMember(1)] private readonly SwitchEventType m_switchValue;

        /// <summary>
        /// Protected, so outside code needing a value without a surface id uses the static presets,
        /// while subclasses can still call it.
        /// </summary>
        protected SwitchValueEventArgs(SwitchEventType switchValue) {
            m_switchValue = switchValue;
        }

        public SwitchValueEventArgs(SwitchEventType switchValue, short surfaceId)
            : this(switchValue) {
            SurfaceId = surfaceId;
        }

        /// <summary> Serialization constructor (empty) </summary>
        public SwitchValueEventArgs() {
        }

        /// <summary>
        /// Shared by all callers; none of these presets sets a surface id.
        /// </summary>
        public static readonly SwitchValueEventArgs NotSet = new SwitchValueEventArgs(SwitchEventType.NotSet);
        public static readonly SwitchValueEventArgs PrePress = new SwitchValueEventArgs(SwitchEventType.PrePress);
        public static readonly SwitchValueEventArgs Press = new SwitchValueEventArgs(SwitchEventType.Press);
        public static readonly SwitchValueEventArgs Release = new SwitchValueEventArgs(SwitchEventType.Release);
        public static readonly SwitchValueEventArgs On = new SwitchValueEventArgs(SwitchEventType.On);
        public static readonly SwitchValueEventArgs Off = new SwitchValueEventArgs(SwitchEventType.Off);

        /// <summary> The value to represent with this object instance </summary>
        public SwitchEventType SwitchValue {
            get { return m_switchValue; }
        }

        public override string ToString() {
            return base.ToString() + " " + m_switchValue.ToString();
        }
    }
}
