namespace PRIRORA.NetworkTypes.IODevice.StageBox
{
    /// <summary>Settings that hold the settings of each analogue input of a device (196 AdcViewModel).</summary>
    public interface IHasAdcSettings
    {
        AdcSettings[] Adcs { get; }
    }

    /// <summary>Settings that hold the settings of each analogue output of a device (196 DacViewModel).</summary>
    public interface IHasDacSettings
    {
        DacSettings[] Dacs { get; }
    }
}
