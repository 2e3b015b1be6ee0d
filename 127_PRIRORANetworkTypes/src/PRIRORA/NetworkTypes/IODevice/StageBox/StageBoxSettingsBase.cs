using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.IODevice.StageBox
{
    /// <summary>The settings every stage box has (196 StageBoxViewModel); each model adds its inputs and outputs.</summary>
    [DataContract]
    public abstract class StageBoxSettingsBase : DeviceSettings
    {
    }
}
