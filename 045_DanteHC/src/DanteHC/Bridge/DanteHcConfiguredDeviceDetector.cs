using System.ComponentModel.Composition;
using PRIRORA.DanteHC.Bridge.Config;
using PRIRORA.DanteHC.Driver;
using PRIRORA.DualDomainRouting;
using PRIRORA.DualDomainRouting.Reporting;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.UtilsLib.Platform.Composition;

namespace DanteHC.Bridge
{
	/// <summary>
	/// Provides and populates configured device information to Dante routing.
	/// Is populated using the <see cref="GlobalConfiguration" />.
	/// </summary>
	[Export(typeof(IServerBootstrapComponent))]
	[Export]
    internal sealed class DanteHcConfiguredDeviceDetector : ConfiguredDeviceDetector, IServerBootstrapComponent
	{
		#region Constructors

		/// <summary>
		/// Handles digital configured devices only.
		/// </summary>
		private static readonly IChecksDetectedDevices[] DeviceCheckers = {DanteHcDeviceChecker.Instance, DanteHcSrcDeviceChecker.Instance};

        /// <summary>
		/// Default constructor.
		/// </summary>
        public DanteHcConfiguredDeviceDetector() : base(HcDevicesConfigurationProvider.GlobalConfiguration, DanteDevicesHost.Instance, DeviceCheckers)
		{
		    // Traces first, then registers with the reporter, so the instance is traced before the
		    // reporter can reach it.
		    TraceConstruction();

            // Register to device reporter
            ConfiguredDevicesReporter.RegisterConfiguredDeviceDetectors(this);
		}
        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }
		#endregion
	}
}
