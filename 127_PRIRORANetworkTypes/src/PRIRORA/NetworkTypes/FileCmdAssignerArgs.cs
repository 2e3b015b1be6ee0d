using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>A file browser command with its paths (also needs its KnownType/ProtoInclude line on ValueEventArgs).</summary>
    [DataContract, ProtoContract]
    public class FileCmdAssignerArgs : ValueEventArgs
    {
        public FileCmdAssignerArgs() { }

        public FileCmdAssignerArgs(FileCommand fileCmd)
        {
            FileCmd = fileCmd;
        }

        /// <summary>A command on one path.</summary>
        public FileCmdAssignerArgs(FileCommand fileCmd, string path)
            : this(fileCmd, new List<string> { path })
        {
        }

        /// <summary>A command on one path with a second argument (196's show files page).</summary>
        public FileCmdAssignerArgs(FileCommand fileCmd, string path, string secondArgument)
            : this(fileCmd, new List<string> { path }, secondArgument)
        {
        }

        public FileCmdAssignerArgs(FileCommand fileCmd, List<string> paths, string secondArgument = null)
        {
            FileCmd = fileCmd;
            FirstArgument = paths;
            SecondArgument = secondArgument;
        }

        public FileCmdAssignerArgs(FileCommand fileCmd, List<string> paths, FileAttributes attributes)
            : this(fileCmd, paths)
        {
            Attributes = attributes;
        }

        [DataMember, ProtoMember(1)]
        public FileCommand FileCmd { get; set; }

        [DataMember, ProtoMember(2)]
        public BrowserPaneType PaneType { get; set; }

        /// <summary>The paths the command acts on; commands on one path use the first.</summary>
        [DataMember, ProtoMember(3)]
        public List<string> FirstArgument { get; set; }

        /// <summary>The destination folder, new name or item to highlight, as the command needs.</summary>
        [DataMember, ProtoMember(4)]
        public string SecondArgument { get; set; }

        [DataMember, ProtoMember(5)]
        public FileAttributes Attributes { get; set; }
    }
}
