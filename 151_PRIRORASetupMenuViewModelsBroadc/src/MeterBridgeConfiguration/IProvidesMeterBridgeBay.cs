namespace PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration
{
    /// <summary>
    /// A meter bridge section that is one screen (bay) of the meter bridge (MeterBridgeConfigBayViewModel).
    /// </summary>
    public interface IProvidesMeterBridgeBay
    {
    }
}
