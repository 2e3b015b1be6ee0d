/*
 * Exported init component that hands the configured-device detector to the base auto-disconnector,
 * which supplies all of its behaviour.
 */
using System.ComponentModel.Composition;
using PRIRORA.DanteHC.Driver;
using PRIRORA.DualDomainRouting;

namespace DanteHC.Bridge
{
    /// <summary>
    /// Dante HC Software Device Bootstrap.
    /// </summary>
    [Export(typeof (IDanteHcInitComponent))]
    sealed class DanteHcBootstrap : DualDomainDeviceIoAutoDisconnector, IDanteHcInitComponent
    {
        /// <summary>
        /// MEF injects the detector.
        /// </summary>
        [ImportingConstructor]
        DanteHcBootstrap(DanteHcConfiguredDeviceDetector deviceDetector)
            : base(deviceDetector)
        {}

    }
}
