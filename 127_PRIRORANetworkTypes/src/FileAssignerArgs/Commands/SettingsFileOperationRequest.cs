using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.FileAssignerArgs.Commands
{
    [ProtoContract]
    [DataContract]
    public class SettingsFileOperationRequest : FileOperationRequest
    {
        /// <summary>
        /// All three values are set only here, because the setters are private and nothing else
        /// assigns them.
        /// </summary>
        public SettingsFileOperationRequest(FileOperation operation, string path, string clientDetails)
        {
            SettingsFileOperation = operation;
            OperationFilePath = path;
            SettingsClientDetails = clientDetails;
        }

        public FileOperation SettingsFileOperation { get; private set; }

        public string OperationFilePath { get; private set; }

        public string SettingsClientDetails { get; private set; }
    }
}
