using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// Settings of a generic MADI device (111 GenericMadiAudioDeviceDriver); it has no settings of
    /// its own beyond those of every device (196 GenericMadiDeviceViewModel).
    /// </summary>
    [DataContract]
    public class GenericMadiDeviceSettings : DeviceSettings
    {
    }
}
