/*
 * Ties one or more mic gain parameters to pad and auto-pad switches and a
 * GainRangeShiftAccumulator. When the accumulated range shift or the managed muting switch
 * changes, the optional range adjustment action is called for each gain with its range, the muting
 * state and the total shift. When a pad change is previewed outside monitored threads, the handler
 * compensates each writable, value-managed gain by plus or minus the pad amount. It then sends the
 * pad and gain values to the host in one batch. Call ConfigureChannelGainRangeModifiers before
 * ConfigureDeviceGainRangeModifiers, because the latter writes the muting value into
 * autopadSwitch.
 */
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Scheduling;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.IONet.Parameters;

namespace PRIRORA.DraneNo.IODevice.Control
{
	public sealed class GainAdjustmentHandler : HardwareObject
	{

		#region Construction

		public GainAdjustmentHandler(
			DecibelValueDeviceParameter micGainDeviceParameter,
			Action<DecibelRange, bool, float> rangeAdjustmentAction = null)
			:this(new List<DecibelValueDeviceParameter>{micGainDeviceParameter}, rangeAdjustmentAction)
		{
		}

		public GainAdjustmentHandler(
			IEnumerable<DecibelValueDeviceParameter> micGainDeviceParameters,
			Action<DecibelRange, bool, float> rangeAdjustmentAction = null)
		{
			PriroraAssert.Assert(micGainDeviceParameters != null);
			this.rangeAdjustmentAction = rangeAdjustmentAction;
			lockableGainParameters = new List<DecibelValueDeviceParameter>();
			lockableGainParameters.AddRange(micGainDeviceParameters);
			// The accumulator's shift-changed event drives ModifyLockedRanges, so any pad or
			// operating-level shift it sums is passed on to the range adjustment action.
			rangeShiftAccumulator.AccumulatedRangeShiftChanged += RangeShiftAccumulatorByAccumulatedRangeShiftChanged;
		}

		#endregion

		#region Implementation

		/// <summary>
		/// True only when a muting switch is attached, its value can be read, and that value is
		/// true; failing any of these counts as not muted.
		/// </summary>
		private bool ManagedGainMuting
		{
			get
			{
				var boolParameter = managedMutingSwitch;
				return boolParameter != null && boolParameter.GetValue(out var enabled) && enabled;
			}
		}

		public void ConfigureChannelGainRangeModifiers(SwitchDeviceParameter padDeviceParameter, float padAmountInDecibels, BoolDeviceParameter autopadDeviceParameter)
		{
			autopadSwitch = autopadDeviceParameter;
			if (padDeviceParameter != null)
			{
				padDecibelMagnitude = padAmountInDecibels;
				padSwitch = padDeviceParameter;
				padSwitch.PreviewValueUpdated += PadSwitchByPreviewValueUpdated;
				// The pad switch's net parameter must be a BoolParameter, since the direct cast
				// throws otherwise; the accumulator then adds padAmountInDecibels while that
				// switch is on.
				rangeShiftAccumulator.AttachSwitchedRangeShifter((BoolParameter)padDeviceParameter.NetParameter, padDecibelMagnitude);
			}
		}

		public void ConfigureDeviceGainRangeModifiers(SwitchDeviceParameter autoPadEnable, IntDeviceParameter operatingLevel)
		{
			// Any earlier muting switch is unhooked first, so repeated configuration leaves a
			// single subscription.
			if (managedMutingSwitch != null)
			{
				managedMutingSwitch.ValueUpdated -= ManagedMutingSwitchByValueUpdated;
			}
			
			if (autoPadEnable != null)
			{
				managedMutingSwitch = autoPadEnable.NetParameter as BoolParameter;
				if (managedMutingSwitch != null)
				{
					autopadSwitch.RequestSetValue(managedMutingSwitch.ValueAsObject);
					managedMutingSwitch.ValueUpdated += ManagedMutingSwitchByValueUpdated;
				}
			}
			if (operatingLevel != null) 
				rangeShiftAccumulator.SetContinuousRangeOffsetter(operatingLevel.NetParameter as IntParameter);

			// Switched shifting is suspended while muting is on, and ranges are pushed out
			// straight away so the action sees the new state.
			rangeShiftAccumulator.SwitchedRangeShiftingIsSuspended = ManagedGainMuting;
			ModifyLockedRanges();
		}

		private void AutopadSlaveSwitchChanged()
		{
			// Only reached from the muting switch's ValueUpdated handler, so managedMutingSwitch
			// is set here.
			if (autopadSwitch != null)
				autopadSwitch.RequestSetValue(managedMutingSwitch.ValueAsObject);
			rangeShiftAccumulator.SwitchedRangeShiftingIsSuspended = ManagedGainMuting;
			ModifyLockedRanges();
		}

		private void ModifyLockedRanges()
		{
			if (rangeAdjustmentAction != null) {
				foreach (var micGain in lockableGainParameters) {
					// Every parameter gets the same muting flag and total shift; only its own
					// range differs.
					rangeAdjustmentAction(micGain.Range, ManagedGainMuting, rangeShiftAccumulator.AccumulatedRangeShift);
				}
			}
		}

		private void PadSwitchByPreviewValueUpdated(object sender, ParameterValueUpdatedPreviewEventArgs<bool> e)
		{
			bool requestUpdate;
			// The lock makes reading and replacing lastLv one step, so two concurrent previews of
			// the same value do not both count as a change.
			lock (settingLock)
			{
				var oldValue = lastLv;
				lastLv = e.Value;
				requestUpdate = (lastLv != oldValue);
			}
			// Compensation runs only for a user-side change that actually flips the pad while
			// muting is off and not on a monitored thread.
			if (!e.IsFromDevice &&
				// If not running under the control scheduler is on auto-pad thread from either auto-pad enable or music range gain change
				!ThreadContextProviderManager.Instance.ThreadContextProvider.IsOnAnyMonitoredThread() &&
				(!ManagedGainMuting) && requestUpdate )
			{
				var newVals = new List<ParameterValueForHost<object>>();

				// Add this to the set list in case we need to alter the device
				if (e.WillPushOutToDevice)
				{
					newVals.Add(
						new ParameterValueForHost<object>
						{
							Parameter = padSwitch,
							ValueManager = (padSwitch as ISupportsConMonValueManager)?.ConMonValueManager,
							FormattedValue = e.Value
						});
				}

				// Request any gain parameter changes as well
				foreach (var valueDeviceParameter in lockableGainParameters)
				{
					if (valueDeviceParameter.IsReadOnly) continue;

					var curValue = valueDeviceParameter.Value;
					if (!(curValue is float)) continue;

					var floatValue = (float)curValue;
					if (valueDeviceParameter is ISupportsConMonValueManager valueManagedParameter)
					{
						// Example: with a 20 dB pad and a gain of 30, engaging the pad requests
						// 50, and releasing it requests 10.
						var newValue = floatValue + (lastLv ? padDecibelMagnitude : -padDecibelMagnitude);
						newVals.Add(
							new ParameterValueForHost<object>
							{
								Parameter = valueDeviceParameter,
								ValueManager = valueManagedParameter.ConMonValueManager,
								FormattedValue = newValue
							});
						// Set requests stay blocked while the range moves; the block is lifted
						// just before this parameter's new value is requested below.
						valueDeviceParameter.BlockSetRequestsWhileRangeChanges(true);
					}
				}

				// The accumulator is forced to the new pad state before the compensated gains are
				// requested.
				rangeShiftAccumulator.ForceSwitchedRangeShiftParameterState((BoolParameter)padSwitch.NetParameter, lastLv);

				// Only decibel parameters with float values pass this filter, so the bool pad
				// entry is skipped here but still sent to the host.
				foreach (var keyValuePair in newVals
					.Where(captionSet => captionSet.Parameter is DecibelValueDeviceParameter && captionSet.FormattedValue is float)
					.Select(captionSet => new KeyValuePair<DecibelValueDeviceParameter, float>(
						captionSet.Parameter as DecibelValueDeviceParameter, (float)captionSet.FormattedValue)))
				{
					var localKey = keyValuePair.Key;
					localKey.BlockSetRequestsWhileRangeChanges(false);
					localKey.RequestSetValue(keyValuePair.Value, false);
				}

				// Stops the preview pushing the pad value on its own; if it was going out, it now
				// travels in the batch below.
				e.WillPushOutToDevice = false;

				// The pad and gain values go to the host together in one call.
				SlavedToPriroraConMonDeviceComponentExtensions.Instance.SetValuesInHost(newVals);
			}
		}

		private void ManagedMutingSwitchByValueUpdated(object sender, ParameterValueEventArgs<bool> e)
		{
			AutopadSlaveSwitchChanged();
		}

		private void RangeShiftAccumulatorByAccumulatedRangeShiftChanged(object sender, EventArgs e)
		{
			ModifyLockedRanges();
		}

		#endregion

		#region Overrides of HardwareObject

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// The accumulator is disposed rather than unsubscribed; setting it to null
					// prevents a second disposal.
					rangeShiftAccumulator?.Dispose();
					rangeShiftAccumulator = null;
					if (padSwitch != null)
						padSwitch.PreviewValueUpdated -= PadSwitchByPreviewValueUpdated;
					lockableGainParameters.Clear();
					if (managedMutingSwitch != null)
					{
						managedMutingSwitch.ValueUpdated -= ManagedMutingSwitchByValueUpdated;
						managedMutingSwitch = null;
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#endregion

		#region Fields

		private readonly List<DecibelValueDeviceParameter> lockableGainParameters;
		private readonly Action<DecibelRange, bool, float> rangeAdjustmentAction;
		private BoolParameter managedMutingSwitch;
		private GainRangeShiftAccumulator rangeShiftAccumulator = new GainRangeShiftAccumulator();
		private float padDecibelMagnitude;
		private BoolDeviceParameter autopadSwitch;
		private SwitchDeviceParameter padSwitch;
		private bool lastLv;
		private readonly object settingLock = new object();

		#endregion
	}
}
