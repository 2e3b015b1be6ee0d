using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// A device's settings as sent between processes. Each field is optional: a field left null was
    /// not sent, so a partial settings object changes only what it carries.
    /// </summary>
    [DataContract, ProtoContract]
    [KnownType(nameof(GetKnownTypes))]
    public class DeviceSettings
    {
        private static readonly System.Collections.Generic.HashSet<System.Type> knownTypes = new System.Collections.Generic.HashSet<System.Type>();

        /// <summary>
        /// Registers settings types derived in other assemblies (e.g. 178's DanteDeviceSettings), so
        /// the DataContract serializer accepts them where a DeviceSettings is expected.
        /// </summary>
        public static void AddKnownTypes(params System.Type[] types)
        {
            lock (knownTypes)
            {
                foreach (var type in types)
                    knownTypes.Add(type);
            }
        }

        /// <summary>The types registered through <see cref="AddKnownTypes"/>.</summary>
        public static System.Collections.Generic.IEnumerable<System.Type> GetKnownTypes()
        {
            lock (knownTypes) { return new System.Collections.Generic.List<System.Type>(knownTypes); }
        }

        /// <summary>
        /// Sent as a name, asks for the device's default name.
        /// </summary>
        public const string DefaultNameToken = "<default>";

        [DataMember, ProtoMember(1)] public string Id { get; set; }
        [DataMember, ProtoMember(2)] public Classification Classification { get; set; }
        [DataMember, ProtoMember(3)] public string Name { get; set; }
        [DataMember, ProtoMember(4)] public bool? WasAutodetected { get; set; }
        [DataMember, ProtoMember(5)] public ushort? Index { get; set; }
        [DataMember, ProtoMember(6)] public bool? IsOnline { get; set; }
        [DataMember, ProtoMember(7)] public bool? HostHasRx { get; set; }
        [DataMember, ProtoMember(8)] public bool? HostHasTx { get; set; }
    }
}
