using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DualDomainRouting.Reporting;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.GenericControl;
using PRIRORA.DraneNo.IODevice.Routing.Construction;
using PRIRORA.UtilsLib;

namespace PRIRORA.DualDomainRouting
{
	/// <summary>
	/// Abstract base class that represents a service which reapplies Dante <see cref="ISpecifiesDualDomainDevice"/> configurations
	/// to the Dante Device-Drivers of the same name.
	/// </summary>
	public abstract class DeviceConfigReapplier
	{
		private readonly StreamingNodeBuilder streamingNodeBuilder;
		private readonly DeviceDriverLookup deviceDriverLookup;

		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="streamingNodeBuilder">The object responsible for building Dante <see cref="StreamingNode"/>s.</param>
		/// <param name="deviceDriverLookup">Provides access to the managed Dante <see cref="DanteDeviceDriver"/>s.</param>
		protected DeviceConfigReapplier(StreamingNodeBuilder streamingNodeBuilder, DeviceDriverLookup deviceDriverLookup)
		{
			PriroraAssert.Assert(streamingNodeBuilder != null, "streamingNodeBuilder != null");
			PriroraAssert.Assert(deviceDriverLookup != null, "deviceDriverLookup != null");
			this.streamingNodeBuilder = streamingNodeBuilder;
			this.deviceDriverLookup = deviceDriverLookup;
		}

		/// <summary>
		/// Provides an instance for a <see cref="TraceSource"/> category that consists of the name of this class.
		/// </summary>
		private static readonly TraceSource traceSource = new SeverityTraceSource(
			"DualDomainRouting.DeviceConfigReapplier",
			SourceLevels.Information);

		/// <summary>
		/// Applies the specified <paramref name="configuration"/> to the Dante Device-Driver of the same name.
		/// </summary>
		/// <param name="configuration">The configuration to apply.</param>
		public void ApplyDualDomainConfigToDanteDriver(ISpecifiesDualDomainDevice configuration)
		{
			// Get hold of the device driver
			PriroraAssert.Assert(configuration != null, "configuration != null");
			var deviceName = configuration.DeviceName;
			// A configuration with no device name is ignored silently: nothing is applied and no
			// event is raised.
			if (deviceName == null)
				return;

			// There can be many with the same name
			var driver = deviceDriverLookup.GetDeviceDrivers(deviceName, false).FirstOrDefault();

			// If there aren't any then there's nothing to do
			if (driver == null)
				return;

			// Apply the configuration to its channels
			traceSource.TraceEvent(TraceEventType.Information, 0, "Applying VTL/DDR configuration {0}.", configuration);
			driver.ApplyDualDomainChannelsConfiguration(configuration);

			// Rebuild the streaming node so that routing is possible at the device
			if (streamingNodeBuilder.RebuildStreamingNode(driver) == false)
			{
				traceSource.TraceEvent(
					TraceEventType.Error,
					0,
					"ApplyLatestConfigurationToDevice({0}): failed to rebuild streaming node;" +
					" routing will not be possible at the target device.",
					configuration);
			}

			// Notify that the configuration changed
			OnAppliedConfiguration(new DualDomainRoutingConfigurationEventArgs(configuration));
		}

		/// <summary>
		/// Raised when a device configuration is applied.
		/// </summary>
		public event EventHandler<DualDomainRoutingConfigurationEventArgs> AppliedConfiguration;

		/// <summary>
		/// Invokes the AppliedConfiguration event handler.
		/// </summary>
		private void OnAppliedConfiguration(DualDomainRoutingConfigurationEventArgs app)
		{
			// The handler is copied to a local so that an unsubscribe on another thread between
			// the null check and the call cannot cause a NullReferenceException.
			var handler = AppliedConfiguration;
			handler?.Invoke(this, app);
		}
	}
}
