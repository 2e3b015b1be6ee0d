/*
 * Event data for received ConMon messages: a base class holding an RxMessage, a subclass adding
 * the channel type and direction of a monitoring message, and a metering class that holds a
 * MeteringRxMessage and does not derive from the base.
 */
using System;

using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.ConMon
{
	public class MessageEventArgs : EventArgs
	{
		private readonly RxMessage message;

		public MessageEventArgs(RxMessage message)
		{
			this.message = message;
		}

		public RxMessage Message
		{
			get { return message; }
		}
	}

	public class MonitoringMessageEventArgs : MessageEventArgs
	{
		private readonly ChannelType channelType;

		private readonly ChannelDirection channelDirection;

		public MonitoringMessageEventArgs(RxMessage message, ChannelType channelType, ChannelDirection channelDirection)
			: base(message)
		{
			this.channelType = channelType;
			this.channelDirection = channelDirection;
		}

		public ChannelType ChannelType
		{
			get { return channelType; }
		}

		public ChannelDirection ChannelDirection
		{
			get { return channelDirection; }
		}

		public override string ToString()
		{
			// Puts the channel type and direction on the header line, then the message on the next
			// line.
			return string.Format("{0} {1} monitoring message:\n{2}", this.ChannelType, this.ChannelDirection, this.Message);
		}
	}

	/// <summary>
	/// Derives from EventArgs directly, so handlers expecting MessageEventArgs cannot receive it.
	/// </summary>
	public class MeteringMessageEventArgs : EventArgs
	{
		private readonly MeteringRxMessage meteringMessage;

		public MeteringMessageEventArgs(MeteringRxMessage message)
		{
			meteringMessage = message;
		}

		public MeteringRxMessage MeteringMessage
		{
			get { return meteringMessage; }
		}
	}
}
