using System.ComponentModel.Composition;
using PRIRORA.Blacklight;
using PRIRORA.NetworkTypes.IODevice;

namespace DanteHC.Bridge
{
    /// <summary>
    /// Shared handler for DanteSrcOnboard. All configuration behaviour comes from
    /// DanteHcDeviceTypeHandler.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IHandlesBlacklightDeviceType))]
    internal sealed class DanteHcTypeCHandler : DanteHcDeviceTypeHandler
    {
        private DanteHcTypeCHandler()
            : base(BlacklightDeviceType.DanteSrcOnboard)
        {
        }
    }
}
