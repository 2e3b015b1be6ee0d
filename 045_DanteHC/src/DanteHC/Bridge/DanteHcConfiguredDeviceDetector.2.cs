/*
 * Detects the devices listed in the global Dante HC configuration on the Dante devices host,
 * checking each one with two device checkers. It is exported as a server bootstrap component and
 * also under its own type, so other parts such as DanteHcBootstrap can import it. On construction
 * it registers itself with ConfiguredDevicesReporter.
 */
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using PRIRORA.DanteHC.Driver;
using PRIRORA.DualDomainRouting;
using PRIRORA.DualDomainRouting.Reporting;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.UtilsLib.Platform.Composition;

namespace DanteHC.Bridge
{
    /// <summary>
    /// Detects the devices listed in the Dante HC configuration.
    /// </summary>
    [Export(typeof(IServerBootstrapComponent))]
    [Export]
    sealed class DanteHcConfiguredDeviceDetector : ConfiguredDeviceDetector, IServerBootstrapComponent
    {
        /// <summary>
        /// Static, so every instance passes the same two checkers to the base: one for plain HC
        /// devices and one for SRC devices.
        /// </summary>
        static readonly IChecksDetectedDevices[] deviceCheckers =
        {
            DanteHcDeviceChecker.Instance,
            DanteHcSrcDeviceChecker.Instance
        };

        /// <summary>
        /// Initialize a new instance.
        /// </summary>
        public DanteHcConfiguredDeviceDetector() // for use by MEF.
            : base(PRIRORA.DanteHC.Bridge.Config.HcDevicesConfigurationProvider.GlobalConfiguration, DanteDevicesHost.Instance, deviceCheckers)
        {
            TraceConstruction();
            // Registering in the constructor makes the reporter aware of the detector as soon as
            // MEF creates it.
            ConfiguredDevicesReporter.RegisterConfiguredDeviceDetectors(this);
        }

        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }
    }
}
