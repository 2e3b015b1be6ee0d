using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// Settings for a device's inputs and outputs (a settings object of the device's own kind), by
    /// device index and settings index.
    /// </summary>
    [DataContract, ProtoContract]
    public class DeviceIOSettingsValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] public int DeviceIndex { get; set; }
        [DataMember, ProtoMember(2, DynamicType = true)] public object Settings { get; set; }
        [DataMember, ProtoMember(3)] public int SettingsIndex { get; set; }

        public override string ToDisplayString()
        {
            return Settings + " at " + DeviceIndex + "." + SettingsIndex;
        }
    }
}
