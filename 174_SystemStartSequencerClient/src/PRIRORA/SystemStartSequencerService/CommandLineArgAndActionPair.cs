using System.Runtime.Serialization;

namespace PRIRORA.SystemStartSequencerService
{
    /// <summary>
    /// What the sequencer does with a command line argument of a program it starts.
    /// </summary>
    public enum CommandLineArgAction
    {
        Add,
        Remove,
        Edit,
        AppInfoPath,
        AppInfoPathExternal
    }

    /// <summary>
    /// A command line argument and the action the sequencer takes on it when it starts the program.
    /// </summary>
    [DataContract]
    public class CommandLineArgAndActionPair
    {
        [DataMember]
        public string Arg { get; set; }

        [DataMember]
        public CommandLineArgAction Action { get; set; }
    }
}
