using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.IODevice.StageBox
{
    /// <summary>An ML-I32 stage box: 32 analogue inputs (196 MlI32ViewModel).</summary>
    [DataContract]
    public class MlI32Settings : StageBoxSettingsBase, IHasAdcSettings
    {
        [DataMember] public AdcSettings[] Adcs { get; set; }
    }

    /// <summary>An ML-O32 stage box: 32 analogue outputs (196 MlO32ViewModel).</summary>
    [DataContract]
    public class MlO32Settings : StageBoxSettingsBase, IHasDacSettings
    {
        [DataMember] public DacSettings[] Dacs { get; set; }
    }

    /// <summary>An ML-3232 stage box: 32 analogue inputs and 32 analogue outputs (196 Ml3232ViewModel).</summary>
    [DataContract]
    public class Ml3232Settings : StageBoxSettingsBase, IHasAdcSettings, IHasDacSettings
    {
        [DataMember] public AdcSettings[] Adcs { get; set; }
        [DataMember] public DacSettings[] Dacs { get; set; }
    }

    /// <summary>A D-3232 stage box: 16 AES input pairs and 16 AES output pairs (196 D3232ViewModel).</summary>
    [DataContract]
    public class D3232Settings : StageBoxSettingsBase, IHasAesInputPairSettings, IHasAesOutputPairSettings
    {
        [DataMember] public AesInputPairSettings[] AesInputs { get; set; }
        [DataMember] public AesOutputPairSettings[] AesOutputs { get; set; }
    }

    /// <summary>
    /// The console's internal I/O: its analogue inputs and outputs and its AES input and output pairs
    /// (196 InternalIOViewModel).
    /// </summary>
    [DataContract]
    public class InternalIOSettings : DeviceSettings, IHasAdcSettings, IHasDacSettings, IHasAesInputPairSettings, IHasAesOutputPairSettings
    {
        [DataMember] public AdcSettings[] Adcs { get; set; }
        [DataMember] public DacSettings[] Dacs { get; set; }
        [DataMember] public AesInputPairSettings[] AesInputs { get; set; }
        [DataMember] public AesOutputPairSettings[] AesOutputs { get; set; }
    }
}
