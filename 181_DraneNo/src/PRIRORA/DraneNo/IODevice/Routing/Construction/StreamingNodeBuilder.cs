using System;
using System.ComponentModel.Composition;
using PRIRORA.UtilsLib;

using PRIRORA.IONet.Domains;

using PRIRORA.DraneNo.IODevice.Routing;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.DraneNo.IODevice;
using DraneNo.IODevice.Routing;

namespace PRIRORA.DraneNo.IODevice.Routing.Construction
{
	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public sealed class StreamingNodeBuilder
	{
		/// <summary>
		/// Source of the static streams copied onto each new node.
		/// </summary>
		private readonly StaticStreamProviders streamingHandlers;
		private readonly DynamicStreamingNode.Factory couplingQueueFactory;
		private static StreamingNodeBuilder instance;

		[ImportingConstructor]
		private StreamingNodeBuilder( DynamicStreamingNode.Factory couplingQueueFactory, StaticStreamProviders streamingHandlers )
		{
			this.couplingQueueFactory = couplingQueueFactory;
			this.streamingHandlers = streamingHandlers;
			// The static Instance points at whichever instance the container constructed last; it
			// stays null until composition creates one.
			Instance = this;
		}

		public static StreamingNodeBuilder Instance
		{
			get => instance;
			private set => instance = value;
		}

		/// <summary>Deregisters a streaming node that is associated with the given device, and then registers a streaming node 
		/// based on the audio routable instances suggested by the given device.</summary>
		/// <param name="danteDeviceDriver">Given device object.</param>
		/// <remarks>Returns false without registering if the existing streaming node could not be deregistered from the 
		/// routing streamer manager.  This method is typically deployed from within the given device's routable 
		/// server in response to receiving a server notification of a change in the inventory of audio source or destination 
		/// routable entities.  These routable inventory changes are initiated in the given device's routable client.</remarks>
		public bool RebuildStreamingNode( DanteDeviceDriver danteDeviceDriver )
		{
			// Throws ArgumentException when the device has no host, since the node is keyed by the
			// host's ID.
			PriroraAssert.Assert( danteDeviceDriver != null, "danteDeviceDriver is null" );
			Host deviceHost = danteDeviceDriver.NetHost;
			if ( deviceHost == null ) throw new ArgumentException( @"Device has no host domain", nameof( danteDeviceDriver ) );
			// Deregistration must succeed before re-registering; otherwise two nodes could claim
			// the same host ID, so this returns false and leaves the existing node in place.
			if ( !Router.Instance.RouteStreamer.DeregisterStreamingNode( deviceHost.Address.HostID ) )
			{
				return false;
			}

			// The rebuilt node takes a fresh snapshot of static streams, so source or destination
			// changes since the last build are picked up.
			return RegisterStreamingNodeAgainstDevice( danteDeviceDriver );
		}

		/// <summary>Uses the routing engine to place a streaming node into production that expresses 
		/// the given device's static streams.</summary>
		/// <param name="danteDeviceDriver">Device wanting to register its audio routable resources.</param>
		/// <returns>The result of registering the node with the routing streamer manager.</returns>
		public bool RegisterStreamingNodeAgainstDevice( DanteDeviceDriver danteDeviceDriver )
		{
			PriroraAssert.Assert( danteDeviceDriver != null, "danteDeviceDriver is null" );
			// A new node is built on every call; calling this twice without deregistering relies
			// on the router's own duplicate handling.
			return Router.Instance.RouteStreamer.RegisterStreamingNode( PublishQueue( danteDeviceDriver ) );
		}

		public DynamicStreamingNode CreateDynamicStreamingNode( Host host )
		{
			return couplingQueueFactory.BuildNode( host );
		}

		private StreamingNode PublishQueue( DanteDeviceDriver danteDeviceDriver )
		{
			DynamicStreamingNode dynamicStreamingNode = CreateDynamicStreamingNode( danteDeviceDriver.NetHost );
			Stream[] primedStreams = streamingHandlers.GetStaticAudioStreams( danteDeviceDriver );
			// Static streams are added only when the provider returns any; an empty array yields a
			// node with no static streams.
			if ( primedStreams.Length != 0 ) dynamicStreamingNode.AddStaticStreams( primedStreams );
			return dynamicStreamingNode;
		}
	}
}
