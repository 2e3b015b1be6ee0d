/*
 * Two kinds of meter slot: a path or an Fx.
 */
namespace PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration
{
    public enum MeterSlotType
    {
        Path,
        Fx
    }
}
