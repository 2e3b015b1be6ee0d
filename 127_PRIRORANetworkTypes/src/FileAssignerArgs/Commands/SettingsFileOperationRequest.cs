/*
 * Request for a settings file operation. It holds the operation, a file path and client details,
 * serialized as members 1 to 3, and is registered as subtype 101 of the request base.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.FileAssignerArgs.Commands
{
    [ProtoContract]
    [DataContract]
    public class SettingsFileOperationRequest : FileOperationRequest
    {
        /// <summary>
        /// All three values are set only here or by the serializers, because the setters are private.
        /// </summary>
        public SettingsFileOperationRequest(FileOperation operation, string path, string clientDetails)
        {
            SettingsFileOperation = operation;
            OperationFilePath = path;
            SettingsClientDetails = clientDetails;
        }

        /// <summary>
        /// Parameterless constructor kept for serializers; all three values stay at their defaults
        /// until the data fills them.
        /// </summary>
        private SettingsFileOperationRequest()
        {
        }

        [ProtoMember(1)]
        [DataMember]
        public FileOperation SettingsFileOperation { get; private set; }

        [ProtoMember(2)]
        [DataMember]
        public string OperationFilePath { get; private set; }

        [ProtoMember(3)]
        [DataMember]
        public string SettingsClientDetails { get; private set; }
    }
}
