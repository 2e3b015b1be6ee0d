using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>A command of the preset file browser (196's presets file manager).</summary>
    public enum PresetCommand
    {
        // Saves the notes of a preset file.
        Save,
        // The preset browser's (190 PresetsBrowserViewModel) load of the highlighted preset, store over it, and
        // select of the highlighted preset.
        Load,
        Store,
        Select,
    }

    /// <summary>A preset file command with the preset's path and its notes.</summary>
    [DataContract, ProtoContract]
    public class PresetCmdAssignerArgs : ValueEventArgs
    {
        public PresetCmdAssignerArgs()
        {
        }

        public PresetCmdAssignerArgs(PresetCommand presetCmd, string pathArgument, string stringArgument)
        {
            PresetCmd = presetCmd;
            PathArgument = pathArgument;
            StringArgument = stringArgument;
        }

        /// <summary>A preset browser command on a preset file, with the preset type it loads or stores
        /// (190 PresetsBrowserViewModel).</summary>
        public PresetCmdAssignerArgs(PresetCommand presetCmd, string pathArgument, PresetCommandArg presetArgument, string stringArgument)
            : this(presetCmd, pathArgument, stringArgument)
        {
            PresetArgument = presetArgument;
        }

        /// <summary>The preset's type, and the path or rack slots it belongs to; null for a notes command.</summary>
        [DataMember, ProtoMember(4)]
        public PresetCommandArg PresetArgument { get; private set; }

        [DataMember, ProtoMember(1)]
        public PresetCommand PresetCmd { get; private set; }

        [DataMember, ProtoMember(2)]
        public string PathArgument { get; private set; }

        /// <summary>The preset's notes.</summary>
        [DataMember, ProtoMember(3)]
        public string StringArgument { get; private set; }
    }
}
