/*
 * Defines a base message event carrying text, a display duration, an id and a creation time, plus
 * subclasses for status, warning, error, debug, debug-error and acknowledgement messages. The base
 * lists its subclasses for both serializers, KnownType for DataContractSerializer and ProtoInclude
 * tags 100 to 106 for protobuf-net, so a message sent as MsgEventArgs keeps its concrete type
 * across the wire. All state lives in private serialised fields exposed through getter-only
 * properties. Only the warning and acknowledgement subclasses let a caller pass a message id; the
 * status, error, debug and debug-error subclasses get a freshly generated one.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    [KnownType(typeof(DebugErrorMsgEventArgs))]
    [KnownType(typeof(AcknowledgeMsgEventArgs))]
    [KnownType(typeof(MsgAssignerArgs.StatusMessageDuration))]
    [KnownType(typeof(DebugMsgEventArgs))]
    [KnownType(typeof(StatusMsgEventArgs))]
    [KnownType(typeof(WarningMsgEventArgs))]
    [KnownType(typeof(ErrorMsgEventArgs))]
    [ProtoInclude(100, typeof(StatusMsgEventArgs))]
    [ProtoInclude(101, typeof(WarningMsgEventArgs))]
    [ProtoInclude(102, typeof(ErrorMsgEventArgs))]
    [ProtoInclude(103, typeof(DebugMsgEventArgs))]
    [ProtoInclude(104, typeof(DebugErrorMsgEventArgs))]
    [ProtoInclude(105, typeof(AcknowledgeMsgEventArgs))]
    [ProtoInclude(106, typeof(MsgAssignerArgs.StatusMessageDuration))]
    public class MsgEventArgs : EventArgs
    {
        /// <summary>
        /// The serialisation attributes sit on the fields rather than on the properties, so both
        /// serializers read and write the private state directly.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private string m_message;

        [DataMember]
        [ProtoMember(2)]
        private MsgAssignerArgs.StatusMessageDuration m_duration;

        [DataMember]
        [ProtoMember(3)]
        private Guid m_id;

        [DataMember]
        [ProtoMember(4)]
        private DateTime m_timestamp;

        public MsgEventArgs(string msg, MsgAssignerArgs.StatusMessageDuration duration = MsgAssignerArgs.StatusMessageDuration.Standard, Guid messageId = default(Guid))
        {
            m_message = msg;
            m_duration = duration;
            // An empty Guid means no id was given, so a new one is generated; any other value is
            // kept as the id.
            m_id = messageId == default(Guid) ? Guid.NewGuid() : messageId;
            // The timestamp is taken from the local clock at construction.
            m_timestamp = DateTime.Now;
        }

        /// <summary>
        /// Used by deserialisation and by subclasses; it leaves every field at its default until a
        /// serializer fills it.
        /// </summary>
        protected MsgEventArgs()
        {

        }

        public string Message => m_message;

        public MsgAssignerArgs.StatusMessageDuration Duration => m_duration;

        public Guid Id => m_id;

        public DateTime Timestamp => m_timestamp;
    }


    [DataContract]
    [ProtoContract]
    public class StatusMsgEventArgs : MsgEventArgs
    {
        public StatusMsgEventArgs(string msg, MsgAssignerArgs.StatusMessageDuration duration = MsgAssignerArgs.StatusMessageDuration.Standard)
            : base(msg, duration, new Guid())
        {

        }

        public StatusMsgEventArgs()
        {

        }
    }

    [DataContract]
    [ProtoContract]
    public class WarningMsgEventArgs : MsgEventArgs
    {
        /// <summary>
        /// Forwards the caller's id, which the base keeps unless it is empty.
        /// </summary>
        public WarningMsgEventArgs(string msg, MsgAssignerArgs.StatusMessageDuration duration = MsgAssignerArgs.StatusMessageDuration.Standard, Guid messageId = default(Guid))
            : base(msg, duration, messageId)
        {

        }

        public WarningMsgEventArgs()
        {

        }
    }

    [DataContract]
    [ProtoContract]
    public class ErrorMsgEventArgs : MsgEventArgs
    {
        public ErrorMsgEventArgs(string msg, MsgAssignerArgs.StatusMessageDuration duration = MsgAssignerArgs.StatusMessageDuration.Standard)
            : base(msg, duration, new Guid())
        {

        }

        public ErrorMsgEventArgs()
        {

        }
    }

    [DataContract]
    [ProtoContract]
    public class DebugMsgEventArgs : MsgEventArgs
    {
        public DebugMsgEventArgs(string msg, MsgAssignerArgs.StatusMessageDuration duration = MsgAssignerArgs.StatusMessageDuration.Standard)
            : base(msg, duration, new Guid())
        {

        }

        public DebugMsgEventArgs()
        {

        }
    }

    [DataContract]
    [ProtoContract]
    public class DebugErrorMsgEventArgs : MsgEventArgs
    {
        public DebugErrorMsgEventArgs(string msg, MsgAssignerArgs.StatusMessageDuration duration = MsgAssignerArgs.StatusMessageDuration.Standard)
            : base(msg, duration, new Guid())
        {

        }

        public DebugErrorMsgEventArgs()
        {

        }
    }

    [DataContract]
    [ProtoContract]
    public class AcknowledgeMsgEventArgs : MsgEventArgs
    {
        /// <summary>
        /// The text is always empty and the duration is always Standard, so only the id varies. A
        /// call with no arguments binds to the parameterless overload below instead, which leaves
        /// the message null and the id empty.
        /// </summary>
        public AcknowledgeMsgEventArgs(Guid messageId = default(Guid))
            : base(string.Empty, MsgAssignerArgs.StatusMessageDuration.Standard, messageId)
        {

        }

        public AcknowledgeMsgEventArgs()
        {

        }
    }
}
