using PRIRORA.DualDomainRouting;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.UtilsLib;
using System;
using System.Linq;

namespace DualDomainRouting
{
	/// <summary>Encapsulates the Dante "Audio Routing" Sub-Host and its Slots/Sub-Domains.</summary>
	internal sealed class DanteRoutingSubHost : DisposableObject
	{
		private readonly SubHost routingSubHost;
		private readonly Slot[] slots;

		/// <summary>Constructs an instance given a Host that contains the Device-Driver's Dante Slots.</summary>
		/// <exception cref="ArgumentException">The provided Host has no Sub-Host matching the Dante audio routing Sub-Host.</exception>
		/// <exception cref="NullReferenceException"><c>danteDeviceHostDomain</c> is <c>null</c>.</exception>
		public DanteRoutingSubHost(Host danteDeviceHostDomain)
		{
			PriroraAssert.Assert(danteDeviceHostDomain != null);
			routingSubHost = FindRoutingSubHost(danteDeviceHostDomain);
			if (routingSubHost == null)
			{
				throw new ArgumentException("Provided host has no Dante audio sub-host", nameof(danteDeviceHostDomain));
			}

			// The cast assumes every sub-domain of the routing sub-host is a Slot; any other kind
			// throws InvalidCastException here rather than being skipped.
			slots = routingSubHost.SubDomains.Cast<Slot>().ToArray();
		}

		/// <summary>Provides the name of the Dante Sub-Host containing routable Dante flows.</summary>
		private static readonly string routingSubHostName = SubHostId.Routing.ToString();

		/// <summary>Obtains the expected Sub-Host from the provided <paramref name="host"/> (DDM) host domain.</summary>
		private static SubHost FindRoutingSubHost(Host host)
		{
			PriroraAssert.Assert(host != null);
			// Matching is by exact, case-sensitive name against the Routing sub-host id, and the
			// first match wins if several share the name.
			return host.SubDomains.FirstOrDefault(domain => string.Equals(domain.Name, routingSubHostName)) as SubHost;
		}

		/// <summary>
		/// Sets the VTL/DDR configuration on the Device Driver's Dante Slots.
		/// </summary>
		/// <param name="configuration">The configuration to introduce.</param>
		public void ApplyConfiguration(ISpecifiesDualDomainDevice configuration)
		{
			PriroraAssert.Assert(configuration != null);
			// Order matters: channels are set first, foreign ones are then removed, and connection
			// states are computed last so they reflect the final set.
			SetConfigurationOn(configuration);
			UnsetConfigurationFrom(configuration);		//drop any foreign virtual tie line/dual domain routing configuration
			UpdateConnectionStates();		//set monitoring states of any foreign Sub-Domains (channels) and their Slots
		}

		public void ApplyDefaultConfiguration()
		{				//apply the default configuration to the transmitters and receivers
			// Transmitters and receivers both get the same default configuration, whose count and
			// offset are both zero.
			SetConfigurationOn(DefaultChannelsConfiguration.Instance, RoutingAssignerArgs.IoStyle.Transmitter);	
			SetConfigurationOn(DefaultChannelsConfiguration.Instance, RoutingAssignerArgs.IoStyle.Receiver);	
		}

		/// <summary>Sets the [R]/VLT transmitter/receivers on the Slots of a matching Dante audio Device Driver.</summary>
		private void SetConfigurationOn(ISpecifiesDualDomainDevice configuration)
		{
			PriroraAssert.Assert(configuration != null);
			SetConfigurationOn(configuration.DualDomainChannelsInputConfiguration, RoutingAssignerArgs.IoStyle.Receiver);
			SetConfigurationOn(configuration.DualDomainChannelsOutputConfiguration, RoutingAssignerArgs.IoStyle.Transmitter);
		}

		/// <summary>Unsets the [R]/VLT transmitter/receivers on the Slots of a matching Dante audio Device Driver (tidying-up from previous stints in DDRR).</summary>
		private void UnsetConfigurationFrom(ISpecifiesDualDomainDevice configuration)
		{
			PriroraAssert.Assert(configuration != null);
			UnsetConfigurationFrom(configuration.DualDomainChannelsInputConfiguration, RoutingAssignerArgs.IoStyle.Receiver);
			UnsetConfigurationFrom(configuration.DualDomainChannelsOutputConfiguration, RoutingAssignerArgs.IoStyle.Transmitter);
		}

		/// <summary><see cref="SetConfigurationOn(ISpecifiesDualDomainDevice)">Sets</see> the [R]/VLT transmitter/receivers on the Slots of a matching Dante audio Device Driver.</summary>
		/// <param name="configuration">The VTL/DDR configuration.</param>
		/// <param name="ioStyle">The I/O Style of the Slot.</param>
		private void SetConfigurationOn(ISpecifiesDualDomainChannelsConfiguration configuration, RoutingAssignerArgs.IoStyle ioStyle)
		{
			// Ios are ordered by Index within each slot before the configuration picks its
			// channels, so channel selection depends on that ordering rather than on enumeration
			// order.
			foreach (var io in slots.SelectMany(slot => slot.SubDomains.Cast<Io>().Where(candidate => candidate.IOStyle == ioStyle).OrderBy(candidate => candidate.Index).SelectVirtualTieLinesChannels(configuration)))
			{
				// Both the Io and each of its channels are updated, so an Io is never left in a
				// different state from its own channels.
				SolutionTokenPluginEventArgs.UncheckDockingPane(io);
				foreach (var channel in io.SubDomains)
				{
					SolutionTokenPluginEventArgs.UncheckDockingPane(channel);
				} 
			}
		}

		/// <summary><see cref="UnsetConfigurationFrom(ISpecifiesDualDomainDevice)">Unsets</see> the [R]/VLT transmitter/receivers on the Slots of a matching Dante audio Device Driver.</summary>
		/// <param name="configuration">The VTL/DDR configuration.</param>
		/// <param name="ioStyle">The I/O Style of the Slot.</param>
		private void UnsetConfigurationFrom(ISpecifiesDualDomainChannelsConfiguration configuration, RoutingAssignerArgs.IoStyle ioStyle)
		{
			PriroraAssert.Assert(configuration != null);
			foreach (var io in slots.SelectMany(slot => slot.SubDomains.Cast<Io>().Where(candidate => candidate.IOStyle == ioStyle).OrderBy(candidate => candidate.Index).SelectDualDomainRoutingChannels(configuration)))
			{
				SolutionTokenPluginEventArgs.DeleteImage(io);
				foreach (var domain in io.SubDomains)
				{
					SolutionTokenPluginEventArgs.DeleteImage(domain);
				} 
			}
		}

		/// <summary>Sets the transmitter/receiver IsConnected states of the Dante Slots and Device Driver's Dante Sub-Host.</summary>
		private void UpdateConnectionStates()
		{
			foreach (var slot in slots)
			{	//set the 'monitored'/connection state for all VTL/DDR channels
				// A slot counts as connected if any of its sub-domains resolves; a slot with no
				// sub-domains is never connected.
				slot.IsConnected = slot.SubDomains.Any(domain => SolutionTokenPluginEventArgs.ResolveTreeNode(domain));
			}

			// The sub-host is connected only while at least one slot is; with no slots it is
			// always disconnected.
			routingSubHost.IsConnected = slots.Any(candidate => candidate.IsConnected);
		}
	}
}
