/*
 * Models one audio source (transmit) channel of a generic Dante device as a single device I/O.
 * Channels are built in ranges, either by plain numbering or from the device's Tx routing
 * channels. When a TxChannel is attached, the name comes from that channel and the label from its
 * first label value, and the label is refreshed whenever the channel's labels change. Without a
 * routing channel, the base naming applies.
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
	public sealed class GenericDanteDeviceAudioInputChannel : GenericDanteDeviceAudioChannel, ITransmittedChannel
	{
		#region Construction

		/// <summary>
		/// Each instance is one audio source I/O of width 1 at the given number in the slot; the
		/// routing channel is optional.
		/// </summary>
		private GenericDanteDeviceAudioInputChannel(Slot slot, int number, TxChannel routingChannel = null)
			:
			base(new DeviceIODomainsBuilder(slot, number, 1, IoStyle.Source, Signals.Audio, 1), routingChannel)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Numbers run from firstIoNumber upward, for example 5 and 3 give 5, 6 and 7, and no
		/// routing channel is attached.
		/// </summary>
		public static GenericDanteDeviceAudioInputChannel[] BuildRange(Slot slot, ushort firstIoNumber, int count)
		{
			return Enumerable.Range(firstIoNumber, count).Select(n => new GenericDanteDeviceAudioInputChannel(slot, n)).ToArray();
		}

		public static GenericDanteDeviceAudioInputChannel[] BuildRange(Slot slot, DeviceTxChannels routingChannels)
		{
			PriroraAssert.Assert(slot != null, "slot != null");
			PriroraAssert.Assert(routingChannels != null, "routingChannels != null");

			// Numbers are 1-based positions in the order of AllChannels, so the third channel
			// listed becomes number 3 whatever its own identity.
			var result = routingChannels.AllChannels.Select((c, number) => new GenericDanteDeviceAudioInputChannel(slot, number + 1, c)).ToArray();
			PriroraAssert.Assert(result != null, "result != null");

			return result;
		}

		protected override string ParameterNamePrefix
		{
			get { return "Tempest.AudioInput."; }
		}

		#endregion Properties

		#region Tracing

		static readonly SeverityTraceSource trace = new SeverityTraceSource("DraneNo.IODevice.GenericDanteDeviceAudioInputChannel");

		public override SeverityTraceSource Trace
		{
			get { return trace; }
		}

		#endregion Tracing

		void ITransmittedChannel.RefreshName()
		{
		}

		private void HandleChannelLabelsChanged(object sender, EventArgs e)
		{
			((INamed)this).RefreshLabel();
		}

		protected override string GenerateName()
		{
			var channel = RoutingChannel as TxChannel;
			if (null != channel)
				return channel.Name;

			return base.GenerateName();
		}

		/// <summary>
		/// Returns the first label value, or null if the channel has none; with no channel it falls
		/// back to GenerateName, which then uses the base name.
		/// </summary>
		protected override string GenerateLabel()
		{
			var channel = RoutingChannel as TxChannel;
			if (null != channel)
				return channel.Labels.Values.FirstOrDefault();

			return GenerateName();
		}

		/// <summary>
		/// Register and unregister subscribe the same method, so the -= in
		/// UnregisterForLabelChanges removes exactly what this added.
		/// </summary>
		protected override void RegisterForLabelChanges()
		{
			var channel = RoutingChannel as TxChannel;
			if (null != channel)
				channel.LabelsChanged += this.HandleChannelLabelsChanged;
		}

		protected override void UnregisterForLabelChanges()
		{
			var channel = RoutingChannel as TxChannel;
			if (null != channel)
				channel.LabelsChanged -= this.HandleChannelLabelsChanged;
		}
	}
}
