using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.FileAssignerArgs.Commands
{
        /// <summary>
        /// This file operation request is suitable for all file operations other than "settings" related.
        /// </summary>
    [DataContract]
    [ProtoContract]
    public class GenericFileOperationRequest : FileOperationRequest
    {
        public GenericFileOperationRequest()
        {
        }

        /// <summary>
        /// All three values are plain strings set after construction; any that is not assigned
        /// stays null.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public string OperationStr { get; set; }

        [ProtoMember(2)]
        [DataMember]
        public string FirstParameter { get; set; }

        [ProtoMember(3)]
        [DataMember]
        public string SecondParameter { get; set; }
    }
}
