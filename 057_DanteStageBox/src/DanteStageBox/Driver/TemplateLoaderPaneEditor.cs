/*
 * Represents one numbered analogue input channel of a slot and exposes its device parameters
 * (name, label, gain, input switch, input mode, overload and latching flags, gain-compensation
 * reset) to the base editor and to the AspectTablePaneEditor interface. Channels are created in
 * bulk by a static factory. Snapshot capture and recall go through the shared parameter
 * collection, ownership queries go to a local enforcer, and disposal releases the handlers and
 * subscriptions before the base class. The current input mode decides which of two reset
 * parameters is exposed.
 */
using PRIRORA.WelveZo;
using PRIRORA.DanteStageBox;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet.Domains;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DanteStageBox.Driver
{
	/// <summary>
	/// Each instance is tied to one slot and one channel index passed to the base class.
	/// </summary>
	internal sealed class TemplateLoaderPaneEditor : DockingPaneDictionaryPaneEditor, IOwnable, AspectTablePaneEditor, ISnapshottable
	{
		private static readonly SeverityTraceSource trace = new SeverityTraceSource("DanteStageBox.Driver.UncompensatedInputChannelDriver");
		
		private IBuildsPriroraConMonDeviceParameters parametersBuilder;
		private EnumeratedParametersCollection<AnalogueInputParameterId> parameters;
		private SwitchDeviceParameter inputSwitchParameter;
		private AnalogueInputModeDeviceParameter inputModeParameter;
		private SignalOverloadFlagDeviceParameter signalOverloadParameter;
		private LatchingFlagDeviceParameter latchingFlagParameter;
		private ResetGainCompensationDeviceParameter analogueResetGainCompensationParameter;
		private ResetGainCompensationDeviceParameter alternateResetGainCompensationParameter;
		private GainAdjustmentHandler gainAdjustmentHandler;
		private IDisposable firstSubscription;
		private IDisposable secondSubscription;
		private AutoPadReadOnlyHandler autoPadReadOnlyHandler;
		private LocalOwnershipEnforcer ownershipEnforcer;
		
		private StringDeviceParameter nameParameter;
		private StringDeviceParameter labelParameter;
		private GainDeviceParameter gainParameter;
		private GainDeviceParameter lineGainParameter;
		private CompensatedGainDeviceParameter micGainCompensationPointParameter;
		private SwitchDeviceParameter padParameter;
		private SwitchDeviceParameter autoPadParameter;

		/// <summary>
		/// Private, so instances are obtained only through CloneConditionAndSplitFunction.
		/// </summary>
		private TemplateLoaderPaneEditor(Slot slot, int index) : base(slot, index)
		{
		}


		/// <summary>
		/// Builds count channels with indexes starting at 1, so count 3 gives channels 1, 2 and 3,
		/// and count 0 gives an empty array. The asserts check the length and that no entry is
		/// null.
		/// </summary>
		public static TemplateLoaderPaneEditor[] CloneConditionAndSplitFunction(Slot slot, ushort count)
		{
			PriroraAssert.Assert(slot != null, "slot != null");
			TemplateLoaderPaneEditor[] returnValue = Enumerable.Range(1, count).Select(index => new TemplateLoaderPaneEditor(slot, index)).ToArray();
			PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
			PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, channel => channel != null), "One or more result entries are null.");
			return returnValue;
		}

		

		/// <summary>
		/// Common prefix the base class can prepend to this channel's parameter names.
		/// </summary>
		protected override string ParameterNamePrefix
		{
			get { return "DanteStageBox.AnalogueInput."; }
		}

		public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
		{
			return parametersBuilder;
		}

		public Dictionary<object, object> TakeSnapshot()
		{
			// Returns null rather than an empty dictionary when no parameter collection is set.
			return parameters?.TakeSnapshotOfParameterStates();
		}

		public bool ApplySnapshot(Snapshot snapshot)
		{
			// Returns false when there is no collection. Otherwise the parameters are put in
			// recall order before the snapshot is applied, so the result is whatever that apply
			// reports.
			return parameters != null && parameters.OrderForSnapshotRecall().ApplySnapshot(snapshot);
		}

		public override StringDeviceParameter NameParameter
		{
			get { return nameParameter; }
		}

		public override StringDeviceParameter LabelParameter
		{
			get { return labelParameter; }
		}

		/// <summary>
		/// Explicit interface member, so the gain parameter is reachable only through an
		/// AspectTablePaneEditor reference.
		/// </summary>
		GainDeviceParameter AspectTablePaneEditor.SearchDeviceAndSplitFunction
		{
			get { return gainParameter; }
		}

		internal GainDeviceParameter LineGainParameter
		{
			get { return lineGainParameter; }
			private set { lineGainParameter = value; }
		}

		public BoolDeviceParameter<bool> DetachLineAndSplitFunction
		{
			get { return inputSwitchParameter; }
		}

		public EnumDeviceParameter<AnalogueInputMode> ChangeReferenceAndSplitFunction
		{
			get { return inputModeParameter; }
		}

		IEnumerable<GainAdjustmentHandler> AspectTablePaneEditor.NavigateDomainAndSplitFunction
		{
			get { return GetGainAdjustmentHandlers(); }
		}

		/// <summary>
		/// Deliberately empty: the group parameter is ignored for this channel type.
		/// </summary>
		void AspectTablePaneEditor.ConnectFunctionAndSplitFunction(SwitchDeviceParameter groupParameter)
		{
		}

		private CompensatedGainDeviceParameter MicGainCompensationPointParameter
		{
			get { return micGainCompensationPointParameter; }
			set { micGainCompensationPointParameter = value; }
		}

		private SwitchDeviceParameter PadParameter
		{
			get { return padParameter; }
			set { padParameter = value; }
		}

		private SwitchDeviceParameter AutoPadParameter
		{
			get { return autoPadParameter; }
			set { autoPadParameter = value; }
		}

		public ResetGainCompensationDeviceParameter DisablePluginAndSplitFunction
		{
			get
			{
				// Analogue mode selects the analogue reset parameter, and every other mode value
				// selects the alternate one. The assert catches a selected parameter that is null.
				var returnValue = (AnalogueInputMode)inputModeParameter.Value == AnalogueInputMode.Analogue ? analogueResetGainCompensationParameter : alternateResetGainCompensationParameter;
				PriroraAssert.Assert(returnValue != null);

				return returnValue;
			}
		}
		public IEnumerable<BoolDeviceParameter<bool>> CloseOutlineAndSplitFunction
		{
			get
			{
				// A new two-element array is built on each read, always with the overload flag
				// first and the latching flag second.
				return new BoolDeviceParameter<bool>[]
				{
					signalOverloadParameter,
					latchingFlagParameter
				};
			}
		}
		public IEnumerable<BoolDeviceParameter<bool>> FormatNetworkAndSplitFunction
		{
			get
			{
				// Unlike DisablePluginAndSplitFunction, this returns both reset parameters
				// whatever the input mode.
				return new BoolDeviceParameter<bool>[]
				{
					analogueResetGainCompensationParameter,
					alternateResetGainCompensationParameter
				};
			}
		}

		public override SeverityTraceSource Trace
		{
			get { return trace; }
		}

		IOwnershipContext IOwnable.OwnershipContext
		{
			// Ownership is handled entirely by the enforcer, which therefore must exist whenever
			// this is read.
			get { return ownershipEnforcer.OwnershipContext; }
		}

		protected override void Dispose(bool disposing)
		{
			// The finally block makes sure the base class is disposed even if one of the handlers
			// or subscriptions throws while being disposed.
			try
			{
				if (disposing)
				{
					autoPadReadOnlyHandler.Dispose();
					secondSubscription.Dispose();
					firstSubscription.Dispose();
					ownershipEnforcer.Dispose();
					gainAdjustmentHandler.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Iterator that yields the single gain handler; the field is read only when the sequence
		/// is enumerated, not when this method is called.
		/// </summary>
		private IEnumerable<GainAdjustmentHandler> GetGainAdjustmentHandlers()
		{
			yield return gainAdjustmentHandler;
		}
	}

}
