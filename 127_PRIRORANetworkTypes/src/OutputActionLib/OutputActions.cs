/*
 * Serialisable output actions and the commands that edit them. OutputActionEventArgs holds armed,
 * one-shot and has-fired flags shared by three payload kinds: an EventInfo, a GpoCollection or a
 * MidiMessage. Its Valid property lets a sender check an action before sending it.
 * OutputActionCmdData is the root of four commands: set a whole action, set its enabled flag, set
 * its one-shot flag, or delete it. Both roots register their subclasses with ProtoInclude and
 * KnownType, so a field typed as the abstract base can carry any subclass through either
 * serializer.
 */
namespace PRIRORA.NetworkTypes.OutputActionLib
{
    using System.Runtime.Serialization;
    using EventLib;
    using GpioLib;
    using MidiLib;

    /// <summary>
    /// ProtoInclude numbers 100 to 102 identify which subclass a protobuf message holds, so they
    /// must stay unchanged for existing data to read back. Each subclass's own ProtoMember(1) does
    /// not collide with the base's, because protobuf-net keeps each inheritance level in its own
    /// nested message.
    /// </summary>
    [DataContract]
    [ProtoBuf.ProtoContract]
    [ProtoBuf.ProtoInclude(100, typeof(MidiOutputActionEventArgs))]
    [ProtoBuf.ProtoInclude(101, typeof(GpioOutputActionEventArgs))]
    [ProtoBuf.ProtoInclude(102, typeof(EventOutputActionEventArgs))]
    [KnownType(typeof(EventOutputActionEventArgs))]
    [KnownType(typeof(GpioOutputActionEventArgs))]
    [KnownType(typeof(MidiOutputActionEventArgs))]
    public abstract class OutputActionEventArgs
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

        protected OutputActionEventArgs()
        {
        }

        /// <summary>
        /// Chains to the two-flag constructor, then sets hasFired; the two-flag form leaves
        /// HasFired false.
        /// </summary>
        protected OutputActionEventArgs(bool armed, bool oneShot, bool hasFired) : this(armed,oneShot)
        {
            m_hasFired = hasFired;
        }

        protected OutputActionEventArgs(bool armed, bool oneShot)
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

        /// <summary>
        /// Used to determine whether the event to be sent is valid. 
        /// This can be overloaded in derived classes to support specific 
        /// checks prior to sending the OutputActionEventArgs.
        /// </summary>
        public virtual bool Valid { get { return true; } }
    }

    /// <summary>
    /// Event message for Event output action messages.
    /// </summary>
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class EventOutputActionEventArgs : OutputActionEventArgs
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        readonly EventInfo m_message;

        /// <summary>
        /// Private parameterless constructor that protobuf-net can use, while ordinary callers must
        /// supply a message and flags.
        /// </summary>
        private EventOutputActionEventArgs() {}

        /// <summary>
        /// In this and the sibling subclasses the enabled argument becomes the base class's Armed
        /// flag.
        /// </summary>
        public EventOutputActionEventArgs(EventInfo message, bool enabled, bool oneShot, bool hasFired) : base(enabled, oneShot, hasFired)
        {
            m_message = message;
        }

        public EventOutputActionEventArgs(EventInfo message, bool enabled, bool oneShot) : base (enabled,oneShot)
        {
            m_message = message;
        }

        public EventInfo Message
        {
            get
            {
                return m_message;
            }
        }
    }

    /// <summary>
    /// Event message for GPO output action events.
    /// </summary>
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class GpioOutputActionEventArgs : OutputActionEventArgs
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        readonly GpoCollection m_message;

        /// <summary>
        /// Unlike the Event and MIDI variants this parameterless constructor is public, leaving
        /// Message null and every flag false.
        /// </summary>
        public GpioOutputActionEventArgs() {}

        public GpioOutputActionEventArgs(GpoCollection message, bool enabled, bool oneShot, bool hasFired) : base(enabled, oneShot, hasFired)
        {
            m_message = message;
        }

        public GpioOutputActionEventArgs(GpoCollection message, bool enabled, bool oneShot) : base (enabled,oneShot)
        {
            m_message = message;
        }

        public GpoCollection Message
        {
            get
            {
                return m_message;
            }
        }
    }
    
    /// <summary>
    /// Event message for MIDI output action events.
    /// </summary>
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class MidiOutputActionEventArgs : OutputActionEventArgs
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        readonly MidiMessage m_message;
        /// <summary>
        /// Serialised alongside the message but not consulted by Valid.
        /// </summary>
        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        readonly bool m_sendToAllChannels;

        private MidiOutputActionEventArgs() {}

        public MidiOutputActionEventArgs(MidiMessage message, bool enabled, bool oneShot, bool hasFired, bool sendToAllChannels) : base(enabled, oneShot, hasFired)
        {
            m_message = message;
            m_sendToAllChannels = sendToAllChannels;
        }

        public MidiOutputActionEventArgs(MidiMessage message, bool enabled, bool oneShot, bool sendToAllChannels) : base (enabled,oneShot)
        {
            m_message = message;
            m_sendToAllChannels = sendToAllChannels;
        }

        public MidiMessage Message
        {
            get
            {
                return m_message;
            }
        }

        public bool SendToAllChannels
        {
            get
            {
                return m_sendToAllChannels;
            }
        }        
        
        /// <summary>
        /// Override to ensure null messages are not sent.
        /// </summary>
        public override bool Valid
        {
            get
            {
                // Both checks are needed: a null message fails here instead of throwing, and a
                // non-null message must still pass its own Valid check. The base version returns
                // true for every other action kind.
                return m_message != null && m_message.Valid;
            }
        }

        public override string ToString()
        {
            // A null message prints as the NULL MESSAGE! placeholder rather than throwing.
            return "MidiOutputActionEventArgs: Send to all channels:" + m_sendToAllChannels + " Message:[" +
                   (m_message != null ? m_message.ToString() : "NULL MESSAGE!") + "]";
        }
    }

    /// <summary>
    /// Subclass tags are 100 for set, 101 for delete, 102 for set-enabled and 103 for set-one-shot.
    /// Only the numbers matter, not the attribute order, and they must stay fixed for stored or
    /// transmitted commands.
    /// </summary>
    [DataContract]
    [ProtoBuf.ProtoContract]
    [ProtoBuf.ProtoInclude(100, typeof(OutputActionCmdDataSet))]
    [ProtoBuf.ProtoInclude(102, typeof(OutputActionCmdDataSetEnabled))]
    [ProtoBuf.ProtoInclude(103, typeof(OutputActionCmdDataSetOneShot))]
    [ProtoBuf.ProtoInclude(101, typeof(OutputActionCmdDataDelete))]
    [KnownType(typeof(OutputActionCmdDataSet))]
    [KnownType(typeof(OutputActionCmdDataSetEnabled))]
    [KnownType(typeof(OutputActionCmdDataSetOneShot))]
    [KnownType(typeof(OutputActionCmdDataDelete))]
    public abstract class OutputActionCmdData 
    {
        protected OutputActionCmdData()
        {
        }
    }

    
    /// <summary>
    /// Output action command used to set the output action data.
    /// </summary>
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class OutputActionCmdDataSet : OutputActionCmdData
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        readonly OutputActionEventArgs m_outputAction;

        /// <summary>
        /// Holds the action by its base type, so the ProtoInclude and KnownType lists on
        /// OutputActionEventArgs decide which concrete actions can be carried.
        /// </summary>
        public OutputActionCmdDataSet(OutputActionEventArgs outputAction)
        {
            m_outputAction = outputAction;
        }

        public OutputActionCmdDataSet()
        {
        }

        public OutputActionEventArgs OutputAction
        {
            get
            {
                return m_outputAction;
            }
        }
    }

    /// <summary>
    /// Output action command used to delete the output action.
    /// </summary>
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class OutputActionCmdDataDelete : OutputActionCmdData
    {
        /// <summary>
        /// Carries no data; the command's type alone signals deletion.
        /// </summary>
        public OutputActionCmdDataDelete()
        {
        }
    }

    /// <summary>
    /// Output action command used to set the enabled state.
    /// </summary>
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class OutputActionCmdDataSetEnabled : OutputActionCmdData
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        readonly bool m_enabled;

        public OutputActionCmdDataSetEnabled(bool enabled)
        {
            m_enabled = enabled;
        }

        public OutputActionCmdDataSetEnabled()
        {
        }
        public bool Enabled
        {
            get { return m_enabled; }
        }
    }

    /// <summary>
    /// Output action command used to set the one shot setting for an action.
    /// </summary>
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class OutputActionCmdDataSetOneShot : OutputActionCmdData
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        readonly bool m_oneShot;

        public OutputActionCmdDataSetOneShot(bool oneShot)
        {
            m_oneShot = oneShot;
        }

        public OutputActionCmdDataSetOneShot()
        {
        }

        public bool OneShot
        {
            get
            {
                return m_oneShot;
            }
        }
    }
}
