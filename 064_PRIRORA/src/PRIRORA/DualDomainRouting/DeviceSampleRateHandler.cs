using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.ConsoleIO;
using PRIRORA.DualDomainRouting.Reporting;
using PRIRORA.IODevice;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.GenericControl;
using PRIRORA.DraneNo.IODevice.Routing.Construction;
using PRIRORA.UtilsLib;

namespace PRIRORA.DualDomainRouting
{
	/// <summary>
	/// Handles audio sample rate changes on Dante <see cref="ISpecifiesDualDomainDevice"/> authoring devices.
	/// </summary>
	/// <remarks>Forces a rebuild of their <see cref="StreamingNode"/>.</remarks>
	public abstract class DeviceSampleRateHandler
	{
		private readonly StreamingNodeBuilder streamingNodeBuilder;
		private readonly IProvidesResourcesUsageReportersForAggregation usageReporter;
		private readonly ConfiguredDeviceDetector configuredDeviceDetector;

		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="streamingNodeBuilder">The object responsible for building Dante <see cref="StreamingNode"/>s.</param>
		/// <param name="configuredDeviceDetector">The object responsible for detecting the presence of <see cref="ISpecifiesDualDomainDevice"/> authoring devices.</param>
		/// <param name="usageReporter">Provides <see cref="DeviceResourcesUsageReporter"/> access.</param>
		protected DeviceSampleRateHandler(
			StreamingNodeBuilder streamingNodeBuilder, 
			ConfiguredDeviceDetector configuredDeviceDetector,
			IProvidesResourcesUsageReportersForAggregation usageReporter)
		{
			PriroraAssert.Assert(streamingNodeBuilder != null);
			PriroraAssert.Assert(configuredDeviceDetector != null);
			PriroraAssert.Assert(usageReporter != null);

			this.streamingNodeBuilder = streamingNodeBuilder;
			this.configuredDeviceDetector = configuredDeviceDetector;
			// Detector events are wired before the existing devices are subscribed, so a device
			// detected meanwhile is still covered; one seen by both paths would be subscribed
			// twice.
			configuredDeviceDetector.DetectedConfiguredDevice += OnDetectedConfiguredDevice;
			configuredDeviceDetector.DeviceConfigurationChanged += OnDeviceConfigurationChanged;
			configuredDeviceDetector.PreConfiguredDeviceRemoved += OnPreConfiguredDeviceRemoved;
			configuredDeviceDetector.ConfiguredDevices.ForEach(SubscribeToSampleRateChanges);
			this.usageReporter = usageReporter;
			// The console-wide rate subscription is never removed, so this handler stays reachable
			// for as long as the console status singleton lives.
			ConsoleSampleRateStatus.Instance.SampleRateChanged += OnConsoleSampleRateChanged;
		}

		/// <summary> 'DualDomainRouting.DeviceSampleRateHandler' source. </summary>
		private static readonly TraceSource traceSource = new SeverityTraceSource(
			"DualDomainRouting.DeviceSampleRateHandler",
			SourceLevels.Information);

		/// <summary> Renews the sample rate subscription of <see cref="ISpecifiesDualDomainDevice"/> devices after configuration changes. </summary>
		private void OnDeviceConfigurationChanged(object sender, ConfiguredDualDomainDeviceEventArgs e)
		{
			var danteDevice = e.DanteDevice;
			if (danteDevice != null)
			{
				// Removing before adding keeps at most one subscription from this path, so
				// repeated configuration changes do not rebuild the node several times per rate
				// change.
				danteDevice.AudioSampleRateChanged -= OnAudioSampleRateChanged;
				danteDevice.AudioSampleRateChanged += OnAudioSampleRateChanged;
			}
		}

		/// <summary> Removes the sample rate subscription of <see cref="ISpecifiesDualDomainDevice"/> devices 
		/// that are about to be removed. </summary>
		private void OnPreConfiguredDeviceRemoved(object sender, DanteDeviceEventArgs e)
		{
			var danteDevice = e.DanteDevice;
			if (danteDevice != null)
			{
				danteDevice.AudioSampleRateChanged -= OnAudioSampleRateChanged;
			}
		}

		/// <summary> Subscribes detected <see cref="ISpecifiesDualDomainDevice"/> devices so their <c>StreamingNode</c> is rebuilt for new sample rates. </summary>
		private void OnDetectedConfiguredDevice(object sender, ConfiguredDualDomainDeviceEventArgs e)
		{
			var danteDevice = e.DanteDevice;
			if (danteDevice != null)
			{
				// Unlike the configuration-change handler this adds without removing first, so a
				// device detected twice gets two rebuilds per rate change.
				danteDevice.AudioSampleRateChanged += OnAudioSampleRateChanged;
			}
		}

		/// <summary> Rebuilds the <c>StreamingNode</c> of the <see cref="DanteDeviceDriver"/> whose sample rate changed. </summary>
		private void OnAudioSampleRateChanged(object sender, EventArgs e)
		{
			// Only DanteDeviceDriver senders are handled; a rate change raised by any other sender
			// is ignored.
			var danteDevice = sender as DanteDeviceDriver;
			if (danteDevice == null)
			{
				return;
			}

			RebuildStreamingNode(danteDevice);

			// Usage is refreshed after the rebuild so that reporters read the new streams.
			UpdateResourcesUsage();
		}

		/// <summary> Rebuilds the <c>StreamingNode</c>s of all configured <see cref="DanteDeviceDriver"/> instances. </summary>
		private void OnConsoleSampleRateChanged(object sender, SampleRateEventArgs e)
		{
			// A console rate change rebuilds every configured device, because each streaming node
			// depends on the console rate as well as the device rate.
			configuredDeviceDetector.ConfiguredDevices.ForEach(RebuildStreamingNode);

			UpdateResourcesUsage();
		}

		/// <summary> Rebuilds <c>StreamingNode</c> of given <paramref name="driver"/> <c>DanteDeviceDriver</c>. </summary>
		private void RebuildStreamingNode(DanteDeviceDriver driver)
		{
			if (!streamingNodeBuilder.RebuildStreamingNode(driver))
			{
				traceSource.TraceEvent(
					TraceEventType.Error,
					0,
					"RebuildStreamingNode({0}): failed to rebuild streaming node;" +

					" routing will not be possible at the target device.", driver.Name);
			}
		}

		/// <summary> Updates reported resource usage values based on the new <see cref="SampleRate"/>. </summary>
		private void UpdateResourcesUsage()
		{
			// Cast throws if any reporter is not a DeviceResourcesUsageReporter; WhereNotNull only
			// skips null entries.
			usageReporter.Reporters.Cast<DeviceResourcesUsageReporter>()
				.WhereNotNull()
				.ForEach(reporter => reporter.HandleSampleRateChanged());
		}

		/// <summary> Subscribes to sample rate changes of the given <see cref="DanteDeviceDriver"/> instance. </summary>
		private void SubscribeToSampleRateChanges(DanteDeviceDriver driver)
		{
			driver.AudioSampleRateChanged += OnAudioSampleRateChanged;
		}
	}
}
