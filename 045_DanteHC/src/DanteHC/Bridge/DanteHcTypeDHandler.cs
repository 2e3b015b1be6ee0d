using System.ComponentModel.Composition;
using PRIRORA.Blacklight;
using PRIRORA.NetworkTypes.IODevice;

namespace DanteHC.Bridge
{
    /// <summary>
    /// Shared handler for DanteSrcInternal. All configuration behaviour comes from
    /// DanteHcDeviceTypeHandler.
    /// </summary>
    [Export(typeof(IHandlesBlacklightDeviceType))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class DanteHcTypeDHandler : DanteHcDeviceTypeHandler
    {
        private DanteHcTypeDHandler()
            : base(BlacklightDeviceType.DanteSrcInternal)
        {
        }
    }
}
