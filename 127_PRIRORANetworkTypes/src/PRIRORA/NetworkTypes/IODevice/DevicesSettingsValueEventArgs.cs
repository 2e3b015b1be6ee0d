using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>The settings of a host's devices; sent empty, it asks for them.</summary>
    [DataContract, ProtoContract]
    public class DevicesSettingsValueEventArgs : ValueEventArgs
    {
        public DevicesSettingsValueEventArgs()
        {
            DevicesSettings = new DeviceSettings[0];
        }

        public DevicesSettingsValueEventArgs(DeviceSettings[] devicesSettings)
        {
            DevicesSettings = devicesSettings;
        }

        [DataMember, ProtoMember(1)] public DeviceSettings[] DevicesSettings { get; set; }

        public override string ToDisplayString()
        {
            return (DevicesSettings?.Length ?? 0) + " device settings";
        }
    }
}
