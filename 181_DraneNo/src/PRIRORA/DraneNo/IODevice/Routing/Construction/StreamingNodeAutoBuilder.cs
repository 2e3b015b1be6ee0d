using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;

using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.DraneNo.IODevice.Construction;

using Map = System.Collections.Concurrent.ConcurrentDictionary<System.String, System.Int32>;

namespace PRIRORA.DraneNo.IODevice.Routing.Construction
{
	/// <summary>
	/// Exported as a shared DeviceComponentBuilder, so one instance reacts to device integration
	/// for every device the container composes it with.
	/// </summary>
	[Export(typeof(DeviceComponentBuilder))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public sealed class StreamingNodeAutoBuilder : DeviceComponentBuilder
	{
		private readonly StreamingNodeBuilder streamingNodeBuilder;

		[ImportingConstructor]
		StreamingNodeAutoBuilder( StreamingNodeBuilder streamingNodeBuilder )
		{
			this.streamingNodeBuilder = streamingNodeBuilder;
		}

		/// <summary>Completes the resource build process by registering a streaming node for the device 
		/// with the router once the device has been integrated.</summary>
		/// <param name="deviceDriver">Device client representing the physical console system.</param>
		protected override void HandleDeviceIntegrated(DanteDeviceDriver deviceDriver)
		{
			// Base handling runs first so the device is fully integrated before its host and
			// streams are read to build the node.
			base.HandleDeviceIntegrated(deviceDriver);
			// The registration result is not checked here; a failed registration leaves the device
			// without a streaming node.
			streamingNodeBuilder.RegisterStreamingNodeAgainstDevice(deviceDriver);
		}
	}
}
