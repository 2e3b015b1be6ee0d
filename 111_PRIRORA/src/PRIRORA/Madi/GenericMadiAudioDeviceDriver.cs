using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.BulkIO;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.Madi
{
	/// <summary>Driver for generic MADI device</summary>
	[DeviceClassification("Generic MADI", false)]
	public sealed class GenericMadiAudioDeviceDriver : BulkIODeviceDriver
	{
		#region Fields and Constructor

		private DeviceIOCollection bulkDeviceIO;

		/// <summary>
		/// Initializes a new instance of the <see cref="GenericMadiAudioDeviceDriver"/> class.
		/// </summary>
		/// <param name="host">Device host.</param>
		private GenericMadiAudioDeviceDriver(IHostsDevices host)
			: base(host)
		{
			// This must be done by devices which derive from this class, after they are constructed
			FinishInit();
		}

		#endregion

		#region Device logging
		private static readonly SeverityTraceSource trace = new SeverityTraceSource("Madi.GenericMadiAudioDeviceDriver");
		private static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("Madi.GenericMadiAudioDeviceDriver(info)", SourceLevels.Information);

        /// <summary>
        /// Gets the diagnostic Trace object for the device, to be overridden by derived classes.
        /// </summary>
        public override SeverityTraceSource Trace
        {
			get { return trace; }
		}

		/// <summary>
		/// Gets the information severity Trace object for the device, to be overridden by derived classes.
		/// </summary>
		public override SeverityTraceSource InfoTrace
		{
			get { return infoTrace; }
		}

        #endregion

        /// <summary>
        /// Gets the device settings, including name, keywords and operational mode.
        /// </summary>
        public override DeviceSettings Settings
		{
			// A new settings object is filled on every read, so callers never share one instance.
			get { return FillDeviceSettings(new GenericMadiDeviceSettings()); }
		}

		public override CommunicationsProtocol CommunicationsProtocol
		{
			get { return MadiCommunicationsProtocol.Instance; }
		}

		/// <summary>
        /// Gets the bulk io device name "Audio"
        /// </summary>
        protected override string BulkIOName { get { return "Audio"; } }

        /// <summary>
        /// Gets the device IO collection.
        /// </summary>
        protected override DeviceIOCollection BulkDeviceIO { get { return bulkDeviceIO; } }

        /// <summary>
        /// Build and Register device IO.
        /// </summary>
        /// <param name="netHost">The net host.</param>
        protected override void BuildAndRegisterIO(Host netHost)
        {
            // The base registration runs first so the net host is set up before the audio sub-host
            // is attached to it.
            base.BuildAndRegisterIO(netHost);
            BulkIOSubHost = new SubHost( netHost, 1, BulkIOName );
            // One IO entry is created per connected MADI connector, used for both inputs and
            // outputs.
            var numIO = Host.Services.Get<MadiConnector>().ConnectedIOCount;

            // The same count is passed for inputs and outputs, so the audio collection is
            // symmetric.
            bulkDeviceIO = new DeviceIOCollection( BulkIOSubHost, numIO, numIO, Signals.Audio, 1, null, null );
            AttachIO( bulkDeviceIO, true );
        }

		/// <summary>
		/// Creates the generic MADI device driver.
		/// </summary>
		internal class DriverFactory : ICreatesDeviceDrivers
		{
			public Dictionary<Classification, Type> SupportedClassifications
			{
				get
				{
					var driverType = typeof(GenericMadiAudioDeviceDriver);
					// The map has a single entry, keyed by the classification read from the
					// attribute on the driver type.
					return new Dictionary<Classification, Type>
					{
						{ AttributeHelpers.GetAttribute<DeviceClassificationAttribute>(driverType, false).Classification, driverType }
					};
				}
			}

			public DeviceDriverBase CreateDeviceDriver(Type deviceType, IHostsDevices host, int indexOnHost)
			{
				// A null device type is accepted and treated as a request for this driver; any
				// other type throws.
				if (deviceType != null && deviceType != typeof(GenericMadiAudioDeviceDriver))
				{
					throw new NotSupportedException(string.Format("GenericMadiAudioDeviceDriver factory does not support {0}", deviceType));
				}

				return new GenericMadiAudioDeviceDriver(host);
			}
		}
	}
}
