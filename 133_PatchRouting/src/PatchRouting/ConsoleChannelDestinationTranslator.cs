namespace PatchRouting
{
	#region Using

	using System;
	using System.Diagnostics;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;

	using PRIRORA.ConsoleIO;
	using PRIRORA.IODevice;
	using PRIRORA.IONet;
	using PRIRORA.IONet.Domains;
	using PRIRORA.NetworkTypes;
	using PRIRORA.PatchRouting;
	using PRIRORA.Severity;
	using PRIRORA.RalneRen.Platform;
	using PRIRORA.RalneRen.Platform.PathNumberMapViewer;

	#endregion Using

	/// <summary>
	/// Sixteen Channel translator for console devices
	/// </summary>
	internal class ConsoleChannelDestinationTranslator : IPatchDestinationTranslator
	{
		/// <summary>
		/// Group 1 captures an optional leading "*" that marks an output and group 2 the digits:
		/// "*4" is output 4 and "1" is input 1. The match is not anchored, so the first run of
		/// digits anywhere in the ID is taken.
		/// </summary>
		private const string ChannelIdPattern = "(\\*?)(\\d+)"; // Match *4 or 1
		private const string OutputMarker = "*";

		public ConsoleChannelDestinationTranslator()
		{
		}

		private static readonly SeverityTraceSource trace =
			new SeverityTraceSource("ConsoleChannelDestinationTranslator");

		private static DomainsManager Domains => NetManager.Instance.Domains;

		/// <summary>
		/// Compile ChannelID string for channel 
		/// </summary>
		/// <param name="number">Index within Direction</param>
		/// <param name="isOutput">Is within first SubHost - not contagious to downstream</param>
		/// <returns>Lyve Console format ChannelID string</returns>
		private string BuildChannelId(int? number, bool isOutput)
		{
			StringBuilder sb = new StringBuilder();
			if (number != null)
			{
				sb.Append(number);

				if (isOutput)
				{
					// The marker goes in front of the number, matching the optional first group of
					// ChannelIdPattern.
					sb = sb.Insert(0, OutputMarker);
				}
			}

			return sb.ToString();
		}


		/// <summary>
		/// Parse Channel from ChannelId Name
		/// </summary>
		/// <param name="id">Channel ID to parse</param>
		/// <param name="number">ChannelGroup number</param>
		/// <param name="isOutput">is within first SubHost - not contiguous to downstream channel</param>
		/// <returns>Parse success</returns>
		private bool TryParseChannelId(string id, out int number, out bool isOutput)
		{
			number = 0;
			isOutput = false;

			Match match = Regex.Match(id, ChannelIdPattern);

			if (!match.Success || match.Groups.Count != 3)
			{
				trace.TraceEvent(TraceEventType.Error, 0, "Channel Number invalid length.");
				return false;
			}

			// Group 1 always succeeds, matching an empty string when there is no star, so the
			// value test is what separates inputs from outputs.
			isOutput = match.Groups[1].Success && match.Groups[1].Value.Equals(OutputMarker);

			if (!int.TryParse(match.Groups[2].Value, out number))
			{
				trace.TraceEvent(TraceEventType.Error, 0, "Cannot parse channel number from \"{0}\" (ID: \"{1}\")", match.Groups[2].Value, id);
				return false;
			}

			return true;
		}


		/// <summary>
		/// Generate PatchRouting Channel properties replicating Dante Patch Matrix Names
		/// </summary>
		/// <param name="io">Channel slot</param>
		/// <param name="component">Device</param>
		/// <param name="number">Channel number at Slot</param>
		/// <param name="regularity">Input or Output</param>
		/// <returns>Channel user-friendly name</returns>
		private string BuildChannelName(Io io, Component component, int number, AssignerRegularity regularity)
		{
			string caption = PatchChannelNameRegistry.Instance.GetDisplayNameForChannel(number, regularity);

			StringBuilder sb = new StringBuilder();
			if (caption != null)
			{
				sb.Append(caption);

				// The component name is appended only when several legs exist, so single-leg
				// channels keep the plain caption.
				if (io?.SubDomains?.Count() > 1 && component != null)
				{
					sb.Append(" ");
					sb.Append(component.Name);
				}
			}

			return sb.ToString();
		}


		/// <summary>
		/// Generate Channel properties from hardware address
		/// </summary>
		/// <param name="address">Address of node to query</param>
		/// <param name="errorMessage">Error message</param>
		/// <returns>Properties of channel at Address</returns>
		public PatchDestination GetDestination(Address address, out string errorMessage)
		{
			errorMessage = null;
			var component = Domains.GetDomain(address) as Component;
			var io = Domains.GetDomain(address.CreateNester()) as Io;

			var subHost = (SubHostID)address.SubHost;

			if (!RoutingDomains.IsRoutingSubHost(subHost))
			{
				trace.TraceEvent(TraceEventType.Error, 0, "SubHost {0} is not compatible with channel path (Address: {1})", subHost, address);
				return null;
			}

			// A channel counts as an output only when the Output regularity maps to a subhost and
			// that subhost is the one addressed; everything else is treated as input.
			var isOutput = AssignerRegularity.Output.ToSubHostId(out var outputSubHost) && (outputSubHost == subHost);

			int number = PathNumMapViewer.TheViewer.GetDisplayNumber(isOutput ? AssignerRegularity.Output : AssignerRegularity.Input, address.Slot);

			string channelId = BuildChannelId(number, isOutput);

			string componentName;

			bool hasMultipleLegs = io?.SubDomains?.Count() > 1;
			// The leg index is stored only when the IO has more than one subdomain; GetDestinationAddress
			// treats an empty index as leg 1.
			componentName = hasMultipleLegs ? address.Component.ToString() : string.Empty;

			string channelName = BuildChannelName(io, component, number, isOutput ? AssignerRegularity.Output : AssignerRegularity.Input);

			return new PatchDestination(channelId, componentName, channelName);
		}


		/// <summary>
		/// Generate hardware address from Channel properties
		/// </summary>
		/// <param name="channel">Channel ID to query</param>
		/// <param name="errorMessage">Error message</param>
		/// <returns>Channel address</returns>
		public Address? GetDestinationAddress(PatchDestination channel, out string errorMessage)
		{
			errorMessage = null;
			if (!TryParseChannelId(channel.Id, out int number, out bool isOutput))
			{
				trace.TraceEvent(TraceEventType.Error, 0, "Failed to parse ChannelID \"{0}\"", channel.Id);
				return null;
			}

			SubHost subHost = Domains.GetDomain(isOutput ? RoutingDomains.SecondSlotAddress : RoutingDomains.FirstSlotAddress) as SubHost;
			if (subHost == null)
			{
				trace.TraceEvent(TraceEventType.Error, 0, "Failed to retrieve Channels SubHost");
				return null;
			}

			// Displayed channel numbers are mapped back to slots through the same viewer that
			// GetDestination used to produce them.
			var regular = PathNumMapViewer.TheViewer.GetRegular(isOutput ? AssignerRegularity.Output : AssignerRegularity.Input, number);

			if (!(subHost.SubDomains.FirstOrDefault(domain => domain.Address.Slot == regular) is Slot slot))
			{
				trace.TraceEvent(TraceEventType.Error, 0, "Failed to retrieve Channel {0} Slot", regular);
				errorMessage = $"channel not configured";
				return null;
			}

			// Resolution always goes through IO 1 in the Input style of the slot, whatever the
			// channel's direction.
			Address ioAddress = slot.Address.CreateNested((ushort)1, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Input);
			if (!(slot.SubDomains.FirstOrDefault(domain => domain.Address.Equals(ioAddress)) is Io io))
			{
				trace.TraceEvent(TraceEventType.Error, 0, "Failed to retrieve Channel {0} IO Input A", regular);
				return null;
			}

			int leg;
			// A missing or non-numeric index falls back to leg 1, matching the empty component
			// name written for single-leg channels.
			if (string.IsNullOrEmpty(channel.Index) || !int.TryParse(channel.Index, out leg))
			{
				leg = 1;
			}

			Domain legDomain = io.SubDomains.FirstOrDefault(domain => domain.Index == leg);
			if (legDomain == null)
			{
				trace.TraceEvent(TraceEventType.Error, 0, "Failed to retrieve Channel {0} Leg {1}", regular, leg);
				errorMessage = $"channel format mismatch";
				return null;
			}

			return legDomain.Address;
		}
	}
}
