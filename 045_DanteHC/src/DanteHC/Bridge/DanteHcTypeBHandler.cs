using System.ComponentModel.Composition;
using PRIRORA.Blacklight;
using PRIRORA.NetworkTypes.IODevice;

namespace DanteHC.Bridge
{
    /// <summary>
    /// Shared handler for DanteInternal. All configuration behaviour comes from
    /// DanteHcDeviceTypeHandler.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IHandlesBlacklightDeviceType))]
    internal sealed class DanteHcTypeBHandler : DanteHcDeviceTypeHandler
    {
        private DanteHcTypeBHandler()
            : base(BlacklightDeviceType.DanteInternal)
        {
        }
    }
}
