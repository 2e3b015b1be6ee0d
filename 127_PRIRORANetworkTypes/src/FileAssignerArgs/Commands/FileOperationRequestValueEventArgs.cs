/*
 * Wraps one file operation request for sending. The abstract request base maps its two concrete
 * kinds to tags 100 and 101 for protobuf-net and lists them as known types for
 * DataContractSerializer. That way the Request property keeps its concrete type through either
 * serializer.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.FileAssignerArgs.Commands
{
    [ProtoContract]
    [DataContract]
    [ProtoInclude(100, typeof(GenericFileOperationRequest))]
    [ProtoInclude(101, typeof(SettingsFileOperationRequest))]
    [KnownType(typeof(SettingsFileOperationRequest))]
    [KnownType(typeof(GenericFileOperationRequest))]
    public abstract class FileOperationRequest
    {
        protected FileOperationRequest()
        {}
    }

    [ProtoContract]
    [DataContract]
    public class FileOperationRequestValueEventArgs : ValueEventArgs
    {
        public FileOperationRequestValueEventArgs()
        {
        }

        public FileOperationRequestValueEventArgs(FileOperationRequest request)
        {
            Request = request;
        }

        /// <summary>
        /// The private setter leaves the constructor and the serializers as the only writers.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public FileOperationRequest Request { get; private set; }
    }
}
