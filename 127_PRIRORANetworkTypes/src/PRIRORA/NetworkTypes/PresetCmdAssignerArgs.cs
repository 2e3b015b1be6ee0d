using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>A command of the preset file browser (196's presets file manager).</summary>
    public enum PresetCommand
    {
        // Saves the notes of a preset file.
        Save,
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

        [DataMember, ProtoMember(1)]
        public PresetCommand PresetCmd { get; private set; }

        [DataMember, ProtoMember(2)]
        public string PathArgument { get; private set; }

        /// <summary>The preset's notes.</summary>
        [DataMember, ProtoMember(3)]
        public string StringArgument { get; private set; }
    }
}
