namespace PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration
{
    /// <summary>
    /// A meter bridge section that holds the settings of the whole meter bridge (MeterBridgeGlobalSettingsViewModel).
    /// </summary>
    public interface IProvidesMeterBridgeSettings
    {
    }
}
