using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    // The lists the event manager (069) sends to its displays, and the links between event modules
    // and cue actions or paths that the event view models (196) send back.

    /// <summary>Every event of the event manager, in its order.</summary>
    [ProtoContract]
    [DataContract]
    public class EventListValueEventArgs : ValueEventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private List<EventValueEventArgs> m_eventList;

        public EventListValueEventArgs(List<EventValueEventArgs> eventList)
        {
            m_eventList = eventList;
        }

        public EventListValueEventArgs()
        {
            m_eventList = new List<EventValueEventArgs>();
        }

        public List<EventValueEventArgs> EventList { get { return m_eventList; } }
    }

    /// <summary>
    /// The link between an event module and a cue action: the action (0-based) of the cue that the
    /// module fires or is fired by. Cue 0 with action 0 asks for the link to be removed.
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class EventCueActionValueEventArgs : ValueEventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private int m_eventUniqueId;
        [ProtoMember(2)]
        [DataMember]
        private int m_eventModuleUniqueId;
        [ProtoMember(3)]
        [DataMember]
        private int m_cueUniqueId;
        [ProtoMember(4)]
        [DataMember]
        private int m_actionIndex;

        public EventCueActionValueEventArgs(int eventUniqueId, int eventModuleUniqueId, int cueUniqueId, int actionIndex)
        {
            m_eventUniqueId = eventUniqueId;
            m_eventModuleUniqueId = eventModuleUniqueId;
            m_cueUniqueId = cueUniqueId;
            m_actionIndex = actionIndex;
        }

        public EventCueActionValueEventArgs()
        {
        }

        public int EventUniqueId { get { return m_eventUniqueId; } }

        public int EventModuleUniqueId { get { return m_eventModuleUniqueId; } }

        public int CueUniqueId { get { return m_cueUniqueId; } }

        public int ActionIndex { get { return m_actionIndex; } }
    }

    /// <summary>Every link between an event module and a cue action of one direction.</summary>
    [ProtoContract]
    [DataContract]
    public class EventCueActionListValueEventArgs : ValueEventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private List<EventCueActionValueEventArgs> m_cueActionList;

        public EventCueActionListValueEventArgs(List<EventCueActionValueEventArgs> cueActionList)
        {
            m_cueActionList = cueActionList;
        }

        public EventCueActionListValueEventArgs()
        {
            m_cueActionList = new List<EventCueActionValueEventArgs>();
        }

        public List<EventCueActionValueEventArgs> CueActionList { get { return m_cueActionList; } }
    }

    /// <summary>
    /// The link between an event module and a path (and one of its path controls). A path of
    /// regularity Nil asks for the module's link to be removed.
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class EventModulePathValueEventArgs : ValueEventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private int m_eventUniqueId;
        [ProtoMember(2)]
        [DataMember]
        private int m_moduleUniqueId;
        [ProtoMember(3)]
        [DataMember]
        private AssignerRegularity m_pathRegularity;
        [ProtoMember(4)]
        [DataMember]
        private int m_pathRegular;
        [ProtoMember(5)]
        [DataMember]
        private int m_pathControlIndex;

        public EventModulePathValueEventArgs(int eventUniqueId, int moduleUniqueId, AssignerRegularity pathRegularity, int pathRegular, int pathControlIndex = 0)
        {
            m_eventUniqueId = eventUniqueId;
            m_moduleUniqueId = moduleUniqueId;
            m_pathRegularity = pathRegularity;
            m_pathRegular = pathRegular;
            m_pathControlIndex = pathControlIndex;
        }

        public EventModulePathValueEventArgs()
        {
        }

        public int EventUniqueId { get { return m_eventUniqueId; } }

        public int ModuleUniqueId { get { return m_moduleUniqueId; } }

        public AssignerRegularity PathRegularity { get { return m_pathRegularity; } }

        public int PathRegular { get { return m_pathRegular; } }

        public int PathControlIndex { get { return m_pathControlIndex; } }
    }

    /// <summary>Links between event modules and paths, as a list.</summary>
    [ProtoContract]
    [DataContract]
    public class EventModulePathListValueEventArgs : ValueEventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private List<EventModulePathValueEventArgs> m_modulePathList;

        public EventModulePathListValueEventArgs(List<EventModulePathValueEventArgs> modulePathList)
        {
            m_modulePathList = modulePathList;
        }

        public EventModulePathListValueEventArgs()
        {
            m_modulePathList = new List<EventModulePathValueEventArgs>();
        }

        public List<EventModulePathValueEventArgs> ModulePathList { get { return m_modulePathList; } }
    }
}
