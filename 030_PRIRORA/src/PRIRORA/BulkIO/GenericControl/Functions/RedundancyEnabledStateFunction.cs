/*
 * Keeps a boolean control in step with a component's configurable hardware redundancy. The
 * constructor wires a switch-type assigner function, showfile storage by panel and no grouping,
 * then listens for RedundancyChanged. On writable hardware, UpdateHardware pushes the control's
 * value to the component, and each change notification re-checks the hardware and requests a
 * correction on a mismatch. On read-only hardware, nothing is requested, and an enabled report
 * only turns the control on. ForcingRedundancyOn locks the control to true.
 */
using System.Diagnostics;
using PRIRORA.GenericFunctionLib;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;

namespace PRIRORA.BulkIO.GenericControl.Functions
{
	public abstract class RedundancyEnabledStateFunction : BoolGenericFunction
	{
		private readonly IHasConfigurableHardwareRedundancy _redundantComponent;

		/// <summary>
		/// Set only through ForcingRedundancyOn, which also drives input validity and the value.
		/// </summary>
		private bool _forcingRedundancyOn;

		protected RedundancyEnabledStateFunction(FunctionId functionId, IHasConfigurableHardwareRedundancy redundantComponent)
			: base(BoolValueEventArgs.False, false)
		{
			_redundantComponent = redundantComponent;
			SetFunctions(
				new RedundancyAssignerFunction(functionId, this), 
				new ShowfileStorageGenericStorage(this, GenericStorageProjectItemType.ByPanelID),
				new NoGenericGrouping(this));

			RedundantComponent.RedundancyChanged += OnRedundancyChanged;
		}

		private static readonly SeverityTraceSource Trace = new SeverityTraceSource(
			"BulkIO.GenericControl.Functions.RedundancyEnabledStateFunction", SourceLevels.Information);

		private IHasConfigurableHardwareRedundancy RedundantComponent
		{
			get
			{
				return _redundantComponent;
			}
		}

		/// <summary>
		/// Setting true makes the assigner input invalid and sets the value true. Setting false
		/// makes input valid again and sets the value false. Repeating the current value does
		/// nothing.
		/// </summary>
		public bool ForcingRedundancyOn
		{
			get
			{
				return _forcingRedundancyOn;
			}

			set
			{
				if (_forcingRedundancyOn == value)
				{
					return;
				}

				_forcingRedundancyOn = value;
				GenericAssignerFunction.SetInputValidity(_forcingRedundancyOn ? InputValidity.Invalid : InputValidity.Valid, true);
				SetValue(_forcingRedundancyOn ? BoolValueEventArgs.True : BoolValueEventArgs.False);
			}
		}

		private void OnRedundancyChanged(object sender, RedundancyEventArgs e)
		{
			UpdateRedundancyState();
		}

		/// <summary>
		/// Read-only redundancy returns at once. If forcing is on but the value is false, the value
		/// is first raised to true. Otherwise the hardware is asked to match the current value.
		/// </summary>
		protected override void UpdateHardware()
		{
			if (RedundantComponent.Redundancy.IsReadOnly)
			{
				return;
			}

			if (ForcingRedundancyOn && !CurrentBoolValue.BoolValue)
			{
				Trace.TraceEvent(TraceEventType.Verbose, (int)TraceEvent.General, "UpdateHardware forcing {0} to true", RedundantComponent.SystemName);
				SetValue(BoolValueEventArgs.True, true);
			}
			else
			{
				Trace.TraceEvent(TraceEventType.Verbose, (int)TraceEvent.General, "UpdateHardware setting {0} to {1}", RedundantComponent.SystemName, CurrentBoolValue.BoolValue);
				RequestRedundancyEnabled();
			}
		}

		private void UpdateRedundancyState()
		{
			if(RedundantComponent.Redundancy.IsReadOnly)
			{
				// On read-only hardware the control cannot drive the state; when hardware reports
				// enabled and nothing is forcing, the shown value is set to true.
				if (RedundantComponent.Redundancy.IsEnabled && !ForcingRedundancyOn)
				{
					SetValue(BoolValueEventArgs.True);
				}
			}
			else
			CheckRedundancyEnabled();
		}

		/// <summary>
		/// For example, with the control true and the hardware reporting disabled, the values
		/// differ, so enabling is requested. Matching values return without a request.
		/// </summary>
		private void CheckRedundancyEnabled()
		{
			var expectedEnabled = CurrentBoolValue.BoolValue;
			Trace.TraceEvent(TraceEventType.Verbose, (int)TraceEvent.General, "Processing {0} redundancy, expecting status={1}", RedundantComponent, expectedEnabled);

			if (RedundantComponent.Redundancy.IsEnabled == expectedEnabled)
			{
				return;
			}

			Trace.TraceEvent(TraceEventType.Verbose, (int)TraceEvent.General, "{0} redundancy status not as expected; correcting to {1}", RedundantComponent, expectedEnabled);
			RequestRedundancyEnabled();
		}

		/// <summary>
		/// Always sends the control's current value, never the hardware's own state.
		/// </summary>
		private void RequestRedundancyEnabled()
		{
			RedundantComponent.RequestSetRedundancyEnabled(CurrentBoolValue.BoolValue);
		}

		private sealed class RedundancyAssignerFunction : SwitchGenericAssignerFunction
		{
			/// <summary>
			/// Declared with new, so this array hides the base class's ButtonDisplayValues and is
			/// what gets passed to the base constructor.
			/// </summary>
			private new static readonly string[] ButtonDisplayValues =
				{
					"Rdnd",
					"Redundancy Status"
				};

			public RedundancyAssignerFunction(FunctionId functionId, PRIRORA.GenericFunctionLib.GenericFunction toggleFunction)
				: base(functionId, ButtonDisplayValues, toggleFunction)
			{
			}

			/// <summary>
			/// The base computes the result. This override only adds a trace line when the action
			/// was not ignored, and returns the value unchanged.
			/// </summary>
			public override ValueEventArgs AssignerAction(
				ValueEventArgs currentDisplayValue,
				ValueEventArgs currentUngroupedValue,
				ValueEventArgs linkedRawInputVal,
				out bool ignoreAction)
			{
				ValueEventArgs result =
					base.AssignerAction(
						currentDisplayValue,
						currentUngroupedValue,
						linkedRawInputVal,
						out ignoreAction);
				if (ignoreAction == false)
				{
					Trace.TraceEvent(TraceEventType.Information, (int)TraceEvent.General,
						"Processed Assigner action from {0}; value was {1}, now {2}.",
						Id, currentUngroupedValue, result);
				}

				return result;
			}
		}
	}
}
