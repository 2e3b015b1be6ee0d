/*
 * Represents an analogue output channel, created in numbered batches by createArray and
 * snapshottable through its enumerated output parameters. Snapshot calls return null or false when
 * the collection is absent. The mute switch is exposed as a plain boolean parameter.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet.Domains;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteStageBox.Driver
{
	internal sealed class OutputChannelDriver : AudioOutputChannel, ISnapshottable
	{
		private IBuildsPriroraConMonDeviceParameters m_conMonParametersBuilder;
		private EnumeratedParametersCollection<AnalogueOutputParameterId> m_analogueOutputParameterCollection;
		private SwitchDeviceParameter m_muteInParameter;
		private StringDeviceParameter m_nameParameter;
		private StringDeviceParameter m_labelParameter;

		#region Constructors

		/// <summary>
		/// Every output channel is built for its slot and index with the output IO style.
		/// </summary>
		private OutputChannelDriver(Slot slot, int channelIndex)
			: base(new AudioChannelDomainsBuilder(slot, channelIndex, 1, NetworkTypes.RoutingAssignerArgs.IoStyle.OUTPUT))
		{
		}

		#endregion

		#region Static Methods

		/// <summary>
		/// Example: count 2 gives channels with indices 1 and 2, and count 0 gives an empty array.
		/// Unlike the compensated inputs, no channel-range offset is set here.
		/// </summary>
		public static OutputChannelDriver[] createArray(Slot slot, ushort count)
		{
			PriroraAssert.Assert(slot != null, "slot != null");
			var returnValue = Enumerable.Range(1, count).Select(channelIndex => new OutputChannelDriver(slot, channelIndex)).ToArray();
			PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
			PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, c => c != null), "PriroraAssert.ForAll(returnValue, c => c != null)");
			return returnValue;
		}

		#endregion

		#region Properties

		protected override string ParameterNamePrefix => "DanteStageBox.AnalogueOutput.";

		public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
		{
			return m_conMonParametersBuilder;
		}

		#endregion

		/// <summary>
		/// Returns null when no parameter collection is held.
		/// </summary>
		public Dictionary<object, object> TakeSnapshot()
		{
			return m_analogueOutputParameterCollection?.TakeSnapshotOfParameterStates();
		}

		public bool ApplySnapshot(Snapshot snapshot)
		{
			// Parameters are put in recall order before the snapshot is applied; returns false
			// when the collection is absent.
			return m_analogueOutputParameterCollection?.OrderForSnapshotRecall().ApplySnapshot(snapshot) ?? false;
		}

		#region Parameters
		public override StringDeviceParameter NameParameter => m_nameParameter;
		public override StringDeviceParameter LabelParameter => m_labelParameter;
		/// <summary>
		/// Exposes the mute switch under the BoolDeviceParameter&lt;bool&gt; type.
		/// </summary>
		public BoolDeviceParameter<bool> MuteInControl => m_muteInParameter;

		#endregion

		#region Trace

		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DanteStageBox.Driver.OutputChannelDriver");

		public override SeverityTraceSource Trace => s_trace;

		#endregion
	}
}
