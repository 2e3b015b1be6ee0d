/*
 * Implements the compensated analogue input channel, which callers obtain through createArray.
 * That method numbers channels from 1 and gives each one the transmit-channel starting offset of
 * the given ranges. Through IMicGainOwner the channel exposes one gain adjustment handler and its
 * gain parameter. FlagParameters exposes its overload and latching flags, which the audio input
 * driver gathers into its lock-out parameter.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.Domains;
using PRIRORA.Severity;
using PRIRORA.DraneNo;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.UtilsLib;
using DanteStageBox.Driver;

namespace PRIRORA.DanteStageBox.Driver
{
	internal sealed partial class CompensatedInputChannelDriver : InputChannelDriverBase, IMicGainOwner
	{
		private IBuildsPriroraConMonDeviceParameters m_conMonParametersBuilder;
		private SwitchDeviceParameter m_switchParameter;
		private SignalOverloadFlagDeviceParameter m_signalOverloadParameter;
		private LatchingFlagDeviceParameter m_latchingFlagParameter;
		private GainAdjustmentHandler m_gainAdjustmentHandler;
		private GainAdjustmentHandler m_secondaryGainAdjustmentHandler;
		private GainDeviceParameter m_gainParameter;
		private StringDeviceParameter m_nameParameter;
		private StringDeviceParameter m_labelParameter;

		#region Constructors

		private CompensatedInputChannelDriver(Slot slot, int lastDomain)
			: base(slot, lastDomain, true)
		{
		}

		#endregion

		#region Static Methods

		/// <summary>
		/// Example: count 3 gives channels with indices 1, 2 and 3, all with the same offset. Count
		/// 0 gives an empty array, which still passes the length and non-null assertions.
		/// </summary>
		public static CompensatedInputChannelDriver[] createArray(Slot slot, ushort count, DanteChannelRanges actionRange)
		{
			PriroraAssert.Assert(slot != null, "slot != null");
			PriroraAssert.Assert(actionRange != null, "danteChannelRange != null");
			var txChannelStartingIndex = actionRange.TxChannels.StartingOffset;
			var returnValue = Enumerable.Range(1, count).Select(currentIndex => new CompensatedInputChannelDriver(slot, currentIndex) { CompensatedChannelsOffset = txChannelStartingIndex }).ToArray();
			PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
			PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, c => c != null), "One or more result entries are null.");
			return returnValue;
		}

		#endregion

		#region Properties

		protected override string ParameterNamePrefix => "DanteStageBox.CompensatedAnalogueInput.";
		/// <summary>
		/// Set by createArray from TxChannels.StartingOffset, so every channel in one array holds
		/// the same value.
		/// </summary>
		public uint CompensatedChannelsOffset { get; set; }
		public override StringDeviceParameter NameParameter => m_nameParameter;
		public override StringDeviceParameter LabelParameter => m_labelParameter;

		public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
		{
			return m_conMonParametersBuilder;
		}

		/// <summary>
		/// Yields only the primary handler, so a caller walking these handlers configures exactly
		/// one per channel.
		/// </summary>
		IEnumerable<GainAdjustmentHandler> IMicGainOwner.ReduceDockingPaneAndDeleteImage
		{
			get { yield return m_gainAdjustmentHandler; }
		}

		void IMicGainOwner.ChangeTreeNodeAndDeleteImage(SwitchDeviceParameter autoPadEnable)
		{
		}

		GainDeviceParameter IMicGainOwner.NavigateAssistantAndDeleteImage => m_gainParameter;

		/// <summary>
		/// A new two-element array is built on each read, holding whatever the two fields contain
		/// at that moment.
		/// </summary>
		public IEnumerable<BoolDeviceParameter<bool>> FlagParameters => new BoolDeviceParameter<bool>[]
		{
			m_signalOverloadParameter,
			m_latchingFlagParameter
		};

		#endregion

		#region Trace

		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DanteStageBox.Driver.CompensatedInputChannelDriver");

		public override SeverityTraceSource Trace => s_trace;

		#endregion
	}
}
