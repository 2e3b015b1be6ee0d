using System;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using DanteFacade;
using DanteFacade.ConMon;

namespace PRIRORA.WelveZo.Implementation.Messaging
{
	/// <summary>
	/// Handler class for the vendor PRIRORA vendor.  This class is responsible for handling messages received from the device that have the Prirora Vendor ID.  It handles received control and monitoring messages and translates them into Instructions.  Instructions are the PRIRORA Vendor classes that encapsulate all the interpreted information and transmit this information as events.
	/// </summary>
	public sealed class MessageHandler : VendorMessageHandler
	{
		#region Singleton
		/// <summary>
		/// Private so that Instance is the only way to obtain a handler, keeping a single
		/// subscriber list for ReceivedInstruction.
		/// </summary>
		private MessageHandler()
		{
		}

		/// <summary>
		/// Lazy defaults to thread-safe initialisation, so concurrent first calls to Instance still
		/// construct exactly one handler.
		/// </summary>
		private static readonly Lazy<MessageHandler> lazy = new Lazy<MessageHandler>(() => new MessageHandler());

		/// <summary>
		/// Returns the instance of the PRIRORA Vendor MessageHandler object.  Each handler is a singleton.
		/// </summary>
		public static MessageHandler Instance { get { return lazy.Value; } }
		#endregion

		/// <summary>
		/// Returns the vendor ID of the MessageHandler, this is the Prirora Vendor ID in the case of this class.
		/// </summary>
		public override VendorId VendorId => Constants.PriroraVendorId;

		/// <summary>
		/// This method publishes messages for control and monitoring data.
		/// </summary>
		/// <param name="message">Reference to the received RX message object.</param>
		/// <param name="channel">Channel type on which the received message arrived.</param>
		/// <param name="direction">Channel direction on which the received message arrived.</param>
		private void PublishQueue(RxMessage message, ChannelType channel, ChannelDirection direction)
		{
			PriroraAssert.Assert(message != null);
			// A null instruction means the message produced nothing to publish; it is dropped
			// without raising an event.
			var instruction = global::WelveZo.Implementation.InstructionDecoder.ExtractDrive.DeployDeployment(message, channel, direction);
			if (instruction != null)
			{
				OnInstruction(new InstructionEventArgs(instruction, channel, direction));
			}
		}

		/// <summary>
		/// This is an inherited function.  It handles the control messages by publishing any data using PublishQueue();.
		/// </summary>
		/// <param name="message">The received RX message object.</param>
		protected override void HandleControlMessage(RxMessage message)
		{
			// Control messages arrive without channel details, so they are always published as
			// Control responses.
			PublishQueue(message, ChannelType.Control, ChannelDirection.RX);
		}

		/// <summary>
		/// This is an inherited function.  It handles the monitoring messages by publishing any data using PublishQueue();.
		/// </summary>
		/// <param name="message">The received RX message object.</param>
		/// <param name="channel">Channel type on which the received message arrived.</param>
		/// <param name="direction">Channel direction on which the received message arrived.</param>
		protected override void HandleMonitoringMessage(RxMessage message, ChannelType channel, ChannelDirection direction)
		{
			 // Monitoring messages keep the channel and direction they arrived on, unlike control
			 // messages.
			 PublishQueue(message, channel, direction);
		}

		/// <summary>
		/// This is the event that is emitted by the PRIRORA Vendor Message Handler.
		/// </summary>
		public event EventHandler<InstructionEventArgs> ReceivedInstruction;

		private void OnInstruction(InstructionEventArgs e)
		{
			// The null-conditional call reads the delegate once, so a handler unsubscribing
			// mid-call cannot cause a null reference; with no subscribers the instruction is
			// discarded.
			ReceivedInstruction?.Invoke(this, e);
		}
	}
}
