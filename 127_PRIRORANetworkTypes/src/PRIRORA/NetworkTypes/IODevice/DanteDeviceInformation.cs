using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// A Dante device as the menus list it: its device index where it has one (183's registry of device view
    /// models gives it; 106's remote devices have none), its name and its classification.
    /// </summary>
    [DataContract, ProtoContract]
    public class DanteDeviceInformation
    {
        private DanteDeviceInformation() { }

        public DanteDeviceInformation(int? index, string name, Classification classification)
        {
            Index = index;
            Name = name;
            Classification = classification;
        }

        [DataMember, ProtoMember(1)] public int? Index { get; private set; }
        [DataMember, ProtoMember(2)] public string Name { get; private set; }
        [DataMember, ProtoMember(3)] public Classification Classification { get; private set; }

        public override string ToString() => Index.HasValue ? $"{Index}: {Classification} {Name}" : $"{Classification} {Name}";
    }

    /// <summary>The Dante devices that came or went, with nothing telling which (183's DanteDevicesRegistryViewModel).</summary>
    [DataContract, ProtoContract]
    public class DanteDeviceListValueEventArgs : ValueEventArgs
    {
        public DanteDeviceListValueEventArgs() { }

        public DanteDeviceListValueEventArgs(List<DanteDeviceInformation> danteDeviceInformationValue)
        {
            DanteDeviceInformationValue = danteDeviceInformationValue;
        }

        [DataMember, ProtoMember(1)] public List<DanteDeviceInformation> DanteDeviceInformationValue { get; set; }

        public override string ToDisplayString()
        {
            return string.Join(", ", (DanteDeviceInformationValue ?? new List<DanteDeviceInformation>()).Select(device => device.ToString()));
        }
    }
}
