using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    // Value messages that the first commit's classes list among their subtypes.

    [DataContract, ProtoContract]
    public class DisplayRealValueEventArgs : RealValueEventArgs
    {
        public DisplayRealValueEventArgs() { }

        /// <summary>The stored value together with the value in effect now (after any offset or
        /// modulation); the two are the same when nothing acts on the value.</summary>
        public DisplayRealValueEventArgs(double realValue, double effectiveValue)
            : base(realValue)
        {
            EffectiveValue = effectiveValue;
        }

        [DataMember, ProtoMember(1)] public double EffectiveValue { get; private set; }
    }

    [DataContract, ProtoContract]
    public class InputRealValueEventArgs : RealValueEventArgs
    {
        public InputRealValueEventArgs() { }

        public InputRealValueEventArgs(double realValue, RealValueLinkingMode linkingMode)
            : base(realValue)
        {
            LinkingMode = linkingMode;
        }

        /// <summary>How a function linked to the one that gets this input takes it on.</summary>
        [DataMember, ProtoMember(1)] public RealValueLinkingMode LinkingMode { get; private set; }
    }

    /// <summary>How an input real value reaches linked functions: as a change (Relative) or as the
    /// value itself (Absolute).</summary>
    public enum RealValueLinkingMode
    {
        Relative,
        Absolute,
        // As the display shows it (190 InputRealValueDisplayStringViewModel).
        MatchDisplay,
    }

    [DataContract, ProtoContract]
    public class CustomStringRealValueEventArgs : RealValueEventArgs
    {
        public CustomStringRealValueEventArgs() { }

        /// <summary>A real value shown as the given text instead of the number.</summary>
        public CustomStringRealValueEventArgs(double realValue, string customString)
            : base(realValue)
        {
            CustomString = customString;
        }

        [DataMember, ProtoMember(1)] public string CustomString { get; private set; }

        public override string ToDisplayString()
        {
            return CustomString ?? string.Empty;
        }
    }

    [DataContract, ProtoContract]
    public class TileSwitchValueEventArgs : SwitchValueEventArgs
    {
        /// <summary> Serialization constructor (empty) </summary>
        public TileSwitchValueEventArgs() { }

        /// <summary>A switch event from the tile with this ID (162's press mode controls).</summary>
        public TileSwitchValueEventArgs(SwitchEventType switchValue, int tileId) : base(switchValue)
        {
            TileId = tileId;
        }

        [DataMember, ProtoMember(1)] public int TileId { get; private set; }
    }

    [DataContract, ProtoContract]
    public class FunctionLabelStringListValueEventArgs : StringListValueEventArgs
    {
        /// <summary>The input validity of the function the labels name.</summary>
        [DataMember, ProtoMember(1)] public InputValidity LabelledFunctionInputValidity { get; set; } = InputValidity.NotApplicable;
    }

    [DataContract, ProtoContract]
    [KnownType(typeof(RegularityIntListValueEventArgs))]
    [ProtoInclude(100, typeof(RegularityIntListValueEventArgs))]
    public class IntListValueEventArgs : ValueEventArgs
    {
        public IntListValueEventArgs()
        {
            IntListValue = new List<int>();
        }

        public IntListValueEventArgs(List<int> intListValue)
        {
            IntListValue = intListValue ?? new List<int>();
        }

        [DataMember, ProtoMember(1)]
        public List<int> IntListValue { get; private set; }

        public override string ToString()
        {
            return base.ToString() + " [" + ToDisplayString() + "]";
        }

        public override string ToDisplayString()
        {
            return IntListValue == null ? string.Empty : string.Join(",", IntListValue.Select(i => i.ToString()));
        }
    }

    /// <summary>A path's long and short names, each with how far it has been edited.</summary>
    [DataContract, ProtoContract]
    [KnownType(typeof(ChannelNameOptionDisplayValueEventArgs))]
    [ProtoInclude(100, typeof(ChannelNameOptionDisplayValueEventArgs))]
    public class NameDisplayValueEventArgs : ValueEventArgs
    {
        public NameDisplayValueEventArgs() { }

        public NameDisplayValueEventArgs(NameEditStatus longNameEditStatus, string longName, NameEditStatus shortNameEditStatus, string shortName)
        {
            LongNameEditStatus = longNameEditStatus;
            LongName = longName;
            ShortNameEditStatus = shortNameEditStatus;
            ShortName = shortName;
        }

        [DataMember, ProtoMember(1)] public NameEditStatus LongNameEditStatus { get; private set; }
        [DataMember, ProtoMember(2)] public string LongName { get; private set; }
        [DataMember, ProtoMember(3)] public NameEditStatus ShortNameEditStatus { get; private set; }
        [DataMember, ProtoMember(4)] public string ShortName { get; private set; }
        /// <summary>The path's format component (e.g. "L", "Ls"), shown after the name; empty when the path has one leg.</summary>
        [DataMember, ProtoMember(5)] public string FormatCompString { get; set; } = string.Empty;

        public override string ToString()
        {
            return base.ToString() + " \"" + LongName + "\" \"" + ShortName + "\"";
        }

        public override string ToDisplayString()
        {
            return LongName ?? string.Empty;
        }
    }

    [DataContract, ProtoContract]
    [KnownType(typeof(SetSceneStoreValueEventArgs))]
    [ProtoInclude(100, typeof(SetSceneStoreValueEventArgs))]
    [KnownType(typeof(SetSceneRecallValueEventArgs))]
    [ProtoInclude(101, typeof(SetSceneRecallValueEventArgs))]
    public class SetSceneFilterValueEventArgs : ValueEventArgs { }

    [DataContract, ProtoContract]
    public class SetTransitionBypassValueEventArgs : AllCueCmdValueEventArgs
    {
        [DataMember, ProtoMember(1)]
        private bool m_transitionBypass;

        public SetTransitionBypassValueEventArgs(bool transitionBypass)
        {
            m_transitionBypass = transitionBypass;
        }

        public SetTransitionBypassValueEventArgs() { }

        public bool TransitionBypass
        {
            get { return m_transitionBypass; }
        }
    }

    /// <summary>The show file browser's state, with the show last loaded or saved.</summary>
    [DataContract, ProtoContract]
    public class ProjectNavigatorAssignerArgs : FileNavigatorAssignerArgs
    {
        /// <summary>Whether the current show's file exists; CurrentProject is then that file.</summary>
        [DataMember, ProtoMember(1)] public bool CurrentProjectValid { get; set; }
        [DataMember, ProtoMember(2)] public DirItem CurrentProject { get; set; }
        /// <summary>Whether the current show lies in a system or user template folder.</summary>
        [DataMember, ProtoMember(3)] public bool CurrentProjectIsTemplate { get; set; }
    }
}
