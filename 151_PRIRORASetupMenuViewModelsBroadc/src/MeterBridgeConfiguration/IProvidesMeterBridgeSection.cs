/*
 * Exposes a read-only Title for a meter bridge section.
 */
namespace PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration
{
    public interface IProvidesMeterBridgeSection
    {
        string Title { get; }
    }
}
