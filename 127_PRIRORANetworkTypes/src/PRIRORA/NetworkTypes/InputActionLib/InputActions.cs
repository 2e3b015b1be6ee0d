namespace PRIRORA.NetworkTypes.InputActionLib
{
    using System.Runtime.Serialization;
    using EventLib;
    using GpioLib;
    using MidiLib;
    using TimecodeLib;

    /// <summary>
    /// The settings of one input action as they travel between processes; the input-side twin of
    /// OutputActionEventArgs. ProtoInclude tags pick the concrete subclass on the wire.
    /// </summary>
    [DataContract]
    [ProtoBuf.ProtoContract]
    [ProtoBuf.ProtoInclude(100, typeof(MidiInputActionEventArgs))]
    [ProtoBuf.ProtoInclude(101, typeof(GpioInputActionEventArgs))]
    [ProtoBuf.ProtoInclude(102, typeof(EventInputActionEventArgs))]
    [ProtoBuf.ProtoInclude(103, typeof(TimecodeInputActionEventArgs))]
    [KnownType(typeof(MidiInputActionEventArgs))]
    [KnownType(typeof(GpioInputActionEventArgs))]
    [KnownType(typeof(EventInputActionEventArgs))]
    [KnownType(typeof(TimecodeInputActionEventArgs))]
    public abstract class InputActionEventArgs
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        bool m_armed;
        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        bool m_oneShot;
        [DataMember]
        [ProtoBuf.ProtoMember(3)]
        bool m_hasFired;

        protected InputActionEventArgs()
        {
        }

        protected InputActionEventArgs(bool armed, bool oneShot, bool hasFired) : this(armed, oneShot)
        {
            m_hasFired = hasFired;
        }

        protected InputActionEventArgs(bool armed, bool oneShot)
        {
            m_armed = armed;
            m_oneShot = oneShot;
        }

        public bool Armed
        {
            get { return m_armed; }
        }

        public bool OneShot
        {
            get { return m_oneShot; }
        }

        public bool HasFired
        {
            get { return m_hasFired; }
        }
    }

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class EventInputActionEventArgs : InputActionEventArgs
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        readonly EventInfo m_message;

        private EventInputActionEventArgs() { }

        public EventInputActionEventArgs(EventInfo message, bool armed, bool oneShot, bool hasFired) : base(armed, oneShot, hasFired)
        {
            m_message = message;
        }

        public EventInputActionEventArgs(EventInfo message, bool armed, bool oneShot) : base(armed, oneShot)
        {
            m_message = message;
        }

        public EventInfo Message
        {
            get { return m_message; }
        }
    }

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class GpioInputActionEventArgs : InputActionEventArgs
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        readonly GpiCollection m_message;

        private GpioInputActionEventArgs() { }

        public GpioInputActionEventArgs(GpiCollection message, bool armed, bool oneShot, bool hasFired) : base(armed, oneShot, hasFired)
        {
            m_message = message;
        }

        public GpioInputActionEventArgs(GpiCollection message, bool armed, bool oneShot) : base(armed, oneShot)
        {
            m_message = message;
        }

        public GpiCollection Message
        {
            get { return m_message; }
        }
    }

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class MidiInputActionEventArgs : InputActionEventArgs
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        readonly MidiMessage m_message;
        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        readonly bool m_respondToAllChannels;

        private MidiInputActionEventArgs() { }

        public MidiInputActionEventArgs(MidiMessage message, bool armed, bool oneShot, bool hasFired, bool respondToAllChannels) : base(armed, oneShot, hasFired)
        {
            m_message = message;
            m_respondToAllChannels = respondToAllChannels;
        }

        public MidiInputActionEventArgs(MidiMessage message, bool armed, bool oneShot, bool respondToAllChannels) : base(armed, oneShot)
        {
            m_message = message;
            m_respondToAllChannels = respondToAllChannels;
        }

        public MidiMessage Message
        {
            get { return m_message; }
        }

        public bool RespondToAllChannels
        {
            get { return m_respondToAllChannels; }
        }
    }

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class TimecodeInputActionEventArgs : InputActionEventArgs
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        readonly Timecode m_timecode;

        private TimecodeInputActionEventArgs() { }

        public TimecodeInputActionEventArgs(Timecode timecode, bool armed, bool oneShot, bool hasFired) : base(armed, oneShot, hasFired)
        {
            m_timecode = timecode;
        }

        public TimecodeInputActionEventArgs(Timecode timecode, bool armed, bool oneShot) : base(armed, oneShot)
        {
            m_timecode = timecode;
        }

        public Timecode Timecode
        {
            get { return m_timecode; }
        }
    }
}
