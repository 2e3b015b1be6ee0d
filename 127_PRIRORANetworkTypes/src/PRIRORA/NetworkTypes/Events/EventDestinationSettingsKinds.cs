using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.EventManagement.Display;
using PRIRORA.NetworkTypes.MidiLib;

namespace PRIRORA.NetworkTypes.Events
{
    // The kinds of event destination settings, as the event manager (069) and the event view
    // models (196) exchange them. Each is reached through its ProtoInclude tag on
    // EventDestinationSettingsValueEventArgs (100 to 105).

    /// <summary>Which fader leg a fader destination sets.</summary>
    public enum FaderDestinationOption
    {
        HardLeft,
        Both,
    }

    /// <summary>How a function destination drives its function when the event changes state.</summary>
    public enum FunctionDestinationOption
    {
        None,
        Press,
        MomentaryPress,
        On,
        Off,
        OnDirectOnly,
        OnInverseOnly,
        OffOnExclusive,
        ToggleActionOnActive,
        ToggleActionOnInactive,
        ContinuousAction,
    }

    /// <summary>Audio follows video: the path whose audio follows the event.</summary>
    [ProtoContract]
    [DataContract]
    public class AfvEventDestinationSettingsValueEventArgs : EventDestinationSettingsValueEventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private AssignerRegularity m_regularity;
        [ProtoMember(2)]
        [DataMember]
        private int m_regular;
        [ProtoMember(3)]
        [DataMember]
        private bool m_inverted;

        public AfvEventDestinationSettingsValueEventArgs(int eventRoutingId, int destinationRoutingId, bool isEnabled, bool state,
                                                         AssignerRegularity regularity, int regular, bool inverted)
            : base(eventRoutingId, destinationRoutingId, isEnabled, state)
        {
            m_regularity = regularity;
            m_regular = regular;
            m_inverted = inverted;
        }

        public AfvEventDestinationSettingsValueEventArgs()
        {
        }

        public override string SettingsClassName { get { return "AfvEventDestinationSettings"; } }

        public AssignerRegularity Regularity { get { return m_regularity; } }

        public int Regular { get { return m_regular; } }

        public bool Inverted { get { return m_inverted; } }
    }

    /// <summary>A cue destination: the input action of a cue that the event fires.</summary>
    [ProtoContract]
    [DataContract]
    public class CueEventDestinationSettingsValueEventArgs : EventDestinationSettingsValueEventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private int m_cueUniqueId;
        [ProtoMember(2)]
        [DataMember]
        private int m_inputActionIndex;

        public CueEventDestinationSettingsValueEventArgs(int eventRoutingId, int destinationRoutingId, bool isEnabled, bool state,
                                                         int cueUniqueId, int inputActionIndex)
            : base(eventRoutingId, destinationRoutingId, isEnabled, state)
        {
            m_cueUniqueId = cueUniqueId;
            m_inputActionIndex = inputActionIndex;
        }

        public CueEventDestinationSettingsValueEventArgs()
        {
        }

        public override string SettingsClassName { get { return "CueEventDestinationSettings"; } }

        public int CueUniqueId { get { return m_cueUniqueId; } }

        public int InputActionIndex { get { return m_inputActionIndex; } }
    }

    /// <summary>A fader destination: the fader the event moves and the gain it moves it to.</summary>
    [ProtoContract]
    [DataContract]
    public class FaderEventDestinationSettingsValueEventArgs : EventDestinationSettingsValueEventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private AssignerRegularity m_regularity;
        [ProtoMember(2)]
        [DataMember]
        private int m_regular;
        [ProtoMember(3)]
        [DataMember]
        private bool m_ignoreRegular;
        [ProtoMember(4)]
        [DataMember]
        private int m_faderIndex;
        [ProtoMember(5)]
        [DataMember]
        private double m_gainValue;
        [ProtoMember(6)]
        [DataMember]
        private FaderDestinationOption m_option;

        public FaderEventDestinationSettingsValueEventArgs(int eventRoutingId, int destinationRoutingId, bool isEnabled, bool state,
                                                           AssignerRegularity regularity, int regular, bool ignoreRegular, int faderIndex,
                                                           double gainValue, FaderDestinationOption option)
            : base(eventRoutingId, destinationRoutingId, isEnabled, state)
        {
            m_regularity = regularity;
            m_regular = regular;
            m_ignoreRegular = ignoreRegular;
            m_faderIndex = faderIndex;
            m_gainValue = gainValue;
            m_option = option;
        }

        public FaderEventDestinationSettingsValueEventArgs()
        {
        }

        public override string SettingsClassName { get { return "FaderEventDestinationSettings"; } }

        public AssignerRegularity Regularity { get { return m_regularity; } }

        public int Regular { get { return m_regular; } }

        public bool IgnoreRegular { get { return m_ignoreRegular; } }

        public int FaderIndex { get { return m_faderIndex; } }

        public double GainValue { get { return m_gainValue; } }

        public FaderDestinationOption Option { get { return m_option; } }
    }

    /// <summary>
    /// A function destination: the function the event drives and how. The function id is kept as
    /// its parts, as in FunctionEventSourceSettingsValueEventArgs.
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class FunctionEventDestinationSettingsValueEventArgs : EventDestinationSettingsValueEventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private string m_name = "";
        [ProtoMember(2)]
        [DataMember]
        private AssignerRegularity m_regularity;
        [ProtoMember(3)]
        [DataMember]
        private int m_regular;
        [ProtoMember(4)]
        [DataMember]
        private int m_index;
        [ProtoMember(5)]
        [DataMember]
        private AssignerFunctionLocation m_location;
        [ProtoMember(6)]
        [DataMember]
        private string m_displayName;
        [ProtoMember(7)]
        [DataMember]
        private FunctionDestinationOption m_option;
        [ProtoMember(8)]
        [DataMember]
        private bool m_ignoreRegular;

        public FunctionEventDestinationSettingsValueEventArgs(int eventRoutingId, int destinationRoutingId, bool isEnabled, bool state,
                                                              NetworkFunctionId functionId, string displayName,
                                                              FunctionDestinationOption option, bool ignoreRegular)
            : base(eventRoutingId, destinationRoutingId, isEnabled, state)
        {
            // With no function the name stays "" and the other parts keep their defaults.
            if (functionId != null)
            {
                m_name = functionId.Name;
                m_regularity = functionId.Regularity;
                m_regular = functionId.Regular;
                m_index = functionId.Index;
                m_location = functionId.Location;
            }
            m_displayName = displayName;
            m_option = option;
            m_ignoreRegular = ignoreRegular;
        }

        public FunctionEventDestinationSettingsValueEventArgs()
        {
        }

        public override string SettingsClassName { get { return "FunctionEventDestinationSettings"; } }

        /// <summary>A new instance on every read, built from the stored parts.</summary>
        public NetworkFunctionId FunctionId
        {
            get { return new NetworkFunctionId(m_name, m_regularity, m_regular, m_index, m_location); }
        }

        public string DisplayName { get { return m_displayName; } }

        public FunctionDestinationOption Option { get { return m_option; } }

        public bool IgnoreRegular { get { return m_ignoreRegular; } }
    }

    /// <summary>A GPI output destination: what the output does when the event changes state.</summary>
    [ProtoContract]
    [DataContract]
    public class GpiEventDestinationSettingsValueEventArgs : EventDestinationSettingsValueEventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private GpiOutputAction m_action;
        [ProtoMember(2)]
        [DataMember]
        private bool m_inverted;

        public GpiEventDestinationSettingsValueEventArgs(int eventRoutingId, int destinationRoutingId, bool isEnabled, bool state,
                                                         GpiOutputAction action, bool inverted)
            : base(eventRoutingId, destinationRoutingId, isEnabled, state)
        {
            m_action = action;
            m_inverted = inverted;
        }

        public GpiEventDestinationSettingsValueEventArgs()
        {
        }

        public override string SettingsClassName { get { return "GpiEventDestinationSettings"; } }

        public GpiOutputAction Action { get { return m_action; } }

        public bool Inverted { get { return m_inverted; } }
    }

    /// <summary>A MIDI destination: the message the event sends.</summary>
    [ProtoContract]
    [DataContract]
    public class MidiEventDestinationSettingsValueEventArgs : EventDestinationSettingsValueEventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private MidiMessage m_message;
        [ProtoMember(2)]
        [DataMember]
        private bool m_sendToAllChannels;

        public MidiEventDestinationSettingsValueEventArgs(int eventRoutingId, int destinationRoutingId, bool isEnabled, bool state,
                                                          MidiMessage message, bool sendToAllChannels,
                                                          ModuleCreationType creationType = ModuleCreationType.Unknown)
            : base(eventRoutingId, destinationRoutingId, isEnabled, state, creationType)
        {
            // The message is kept by reference.
            m_message = message;
            m_sendToAllChannels = sendToAllChannels;
        }

        public MidiEventDestinationSettingsValueEventArgs()
        {
        }

        public override string SettingsClassName { get { return "MidiEventDestinationSettings"; } }

        public MidiMessage Message { get { return m_message; } }

        public bool SendToAllChannels { get { return m_sendToAllChannels; } }
    }
}
