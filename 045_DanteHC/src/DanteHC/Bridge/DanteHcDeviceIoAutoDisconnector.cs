/*
 * Registers the dual-domain device IO auto-disconnector as a Dante HC init component; composition
 * supplies the imported PaneStackPluginEventArgs, and all behaviour comes from the base class.
 */
using System.ComponentModel.Composition;
using PRIRORA.DanteHC.Driver;
using PRIRORA.DualDomainRouting;

namespace DanteHC.Bridge
{
    [Export(typeof (IDanteHcInitComponent))]
    internal sealed class DanteHcDeviceIoAutoDisconnector : DualDomainDeviceIoAutoDisconnector, IDanteHcInitComponent
    {
        [ImportingConstructor]
        private DanteHcDeviceIoAutoDisconnector(PaneStackPluginEventArgs deviceDetector)
            : base(deviceDetector)
        {
        }
    }
}
