/*
 * Shared MEF-exported handler that gives Funnel devices the base Blacklight port configuration and
 * supplies only the device type.
 */
namespace DanteHC.Bridge
{
    using PRIRORA.Blacklight;
    using PRIRORA.NetworkTypes.IODevice;
    using System.ComponentModel.Composition;

    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IHandlesBlacklightDeviceType))]
    internal sealed class FunnelDeviceTypeHandler : BlacklightDeviceTypeHandler
    {
        private FunnelDeviceTypeHandler()
            : base(BlacklightDeviceType.Funnel)
        {
        }
    }
}
