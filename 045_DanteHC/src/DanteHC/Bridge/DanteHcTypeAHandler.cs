using System.ComponentModel.Composition;
using PRIRORA.Blacklight;
using PRIRORA.NetworkTypes.IODevice;

namespace DanteHC.Bridge
{
    /// <summary>
    /// Shared handler for DanteOnboard. All configuration behaviour comes from
    /// DanteHcDeviceTypeHandler.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IHandlesBlacklightDeviceType))]
    internal sealed class DanteHcTypeAHandler : DanteHcDeviceTypeHandler
    {
        private DanteHcTypeAHandler()
            : base(BlacklightDeviceType.DanteOnboard)
        {
        }
    }
}
