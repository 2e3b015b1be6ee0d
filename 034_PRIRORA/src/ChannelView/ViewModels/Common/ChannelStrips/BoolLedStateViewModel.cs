/*
 * Mirrors an LED into BoolValue from two inputs that arrive independently: the latest prepare
 * event and the latest LED value. Each is cached when it arrives, then BoolValue is recomputed.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes;

namespace ChannelView.ViewModels.Common.ChannelStrips
{
	public class BoolLedStateViewModel : BoolAssignerControlViewModel
	{
		private LedValueEventArgs _ledValue;
		private PrepareEventArgs _prepareEventArgs;

		public BoolLedStateViewModel() : base()
		{
		}

		protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
		{
			_prepareEventArgs = prepareEventArgs;
			UpdateBoolValue();

		}

		private void UpdateBoolValue()
		{
			// The null-conditional reads keep this false until both inputs have arrived.
			BoolValue = _prepareEventArgs?.OutputValid == OutputValidity.ValueValid && _ledValue?.LedStatus == LedStatus.On;
		}

		protected override void SetBoolValueFromLedValueEventArgs(LedValueEventArgs ledValue)
		{
			_ledValue = ledValue;
			UpdateBoolValue();

		}
	}
}
