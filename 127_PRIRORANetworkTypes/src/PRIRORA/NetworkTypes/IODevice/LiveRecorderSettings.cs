using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// Settings of a live recorder device (196 LiveRecorderViewModel); a field left null was not sent.
    /// </summary>
    [DataContract]
    public class LiveRecorderSettings : DeviceSettings
    {
        [DataMember] public int? RecorderNumber { get; set; }
        [DataMember] public bool? RehearseModeEngaged { get; set; }
    }
}
