/*
 * Models one audio destination (receive) channel of a generic Dante device as a single device I/O,
 * the counterpart of the input channel. Ranges are built either by plain numbering or from the
 * device's Rx routing channels. When an RxChannel is attached, the label follows the channel's
 * name and is refreshed on its NameChanged event. The name itself is left to the base class.
 */
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;
using System;
using System.Diagnostics;
using System.Linq;


using PRIRORA.DanteDotNet.Routing;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.DraneNo.IODevice
{
	public sealed class GenericDanteDeviceAudioOutputChannel : GenericDanteDeviceAudioChannel
	{
		#region Construction

		/// <summary>
		/// Each instance is one audio destination I/O of width 1 at the given number in the slot;
		/// the routing channel is optional.
		/// </summary>
		private GenericDanteDeviceAudioOutputChannel(Slot slot, int number, RxChannel routingChannel = null)
			:
			base(new DeviceIODomainsBuilder(slot, number, 1, IoStyle.Destination, Signals.Audio, 1), routingChannel)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Numbers run from firstIoNumber upward, for example 1 and 4 give 1 through 4, none with a
		/// routing channel.
		/// </summary>
		public static GenericDanteDeviceAudioOutputChannel[] BuildRange(Slot slot, ushort firstIoNumber, int count)
		{
			return Enumerable.Range(firstIoNumber, count).Select(n => new GenericDanteDeviceAudioOutputChannel(slot, n)).ToArray();
		}

		public static GenericDanteDeviceAudioOutputChannel[] BuildRange(Slot slot, DeviceRxChannels routingChannels)
		{
			PriroraAssert.Assert(slot != null, "slot != null");
			PriroraAssert.Assert(routingChannels != null, "routingChannels != null");

			// Numbers are 1-based positions in AllChannels order, not identifiers taken from the
			// channels.
			var result = routingChannels.AllChannels.Select((c, number) => new GenericDanteDeviceAudioOutputChannel(slot, number + 1, c)).ToArray();
			PriroraAssert.Assert(result != null, "result != null");

			return result;
		}

		protected override string ParameterNamePrefix
		{
			get { return "Tempest.AudioOutput."; }
		}

		#endregion Properties

		#region Tracing

		static readonly SeverityTraceSource trace = new SeverityTraceSource("DraneNo.IODevice.GenericDanteDeviceAudioOutputChannel");

		/// <summary>
		/// The tracing object to which this object writes diagnostics messages.
		/// </summary>
		public override SeverityTraceSource Trace
		{
			get { return trace; }
		}

		#endregion Tracing

		private void HandleChannelNameChanged(object sender, EventArgs e)
		{
			((INamed)this).RefreshLabel();
		}

		/// <summary>
		/// Unlike the input side, the label is the channel name itself, so a renamed Rx channel
		/// shows its new name once RefreshLabel runs.
		/// </summary>
		protected override string GenerateLabel()
		{
			var channel = RoutingChannel as RxChannel;
			if (null != channel)
				return channel.Name;

			return base.GenerateLabel();
		}

		/// <summary>
		/// Register and unregister must be paired so the handler is detached with the same method
		/// it was attached with.
		/// </summary>
		protected override void RegisterForLabelChanges()
		{
			var channel = RoutingChannel as RxChannel;
			if (null != channel)
				channel.NameChanged += this.HandleChannelNameChanged;
		}

		protected override void UnregisterForLabelChanges()
		{
			var channel = RoutingChannel as RxChannel;
			if (null != channel)
				channel.NameChanged -= this.HandleChannelNameChanged;
		}
	}
}
