/*
 * Turns a switch into a tempo tap for another assigner function. A helper control is assigned by
 * name to the original function. Its prepare events copy colour and validity onto this function
 * and pass real-valued data to a TempoTapTimer. Switch input then sends the timer's result back
 * through the helper while driving the LED.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.RalneRen.Platform.TempoTapTimer
{
	public class TempoTapFunction : AssignerFunction
	{
		public TempoTapFunction(
			string name,
			AssignerRegularity regularity,
			int regular,
			int index,
			string[] legends,
			string originalFunctionName,
			AssignerFunctionLocation originalFunctionLocation)
			: base(name, regularity, regular, index, DisplayAs.LedHalfBrightness, LedValueEventArgs.Off, InputValidity.Simple, OutputValidity.Simple, DisplayUnits.LedBrightness)
		{
			AddLegends(legends);

			tapTempoTimer = new TempoTapTimer();

			// The helper is named after this function plus "_HelperCtrl", and its prepare updates
			// reach GenerateQueue.
			helperCtrl = new AutoEventAssignerControl(name + "_HelperCtrl", AssignerRegularity.UnregularCalculated);
			helperCtrl.PrepareChanged += GenerateQueue;
			AssignerLib.Assigner.TheAssigner.AssignByName(helperCtrl, originalFunctionName, regularity, regular, index, originalFunctionLocation);
		}

        private readonly AutoEventAssignerControl helperCtrl;
        private readonly TempoTapTimer tapTempoTimer;
        private RealValueEventArgs currentVEA;

		private void GenerateQueue(object sender, PrepareEventArgs prepareEventArgs)
		{
			base.SetBaseColour(prepareEventArgs.BaseColour, true);

			if (prepareEventArgs.InputValid == InputValidity.TwoPress)
			{
				SetInputValidity(InputValidity.TwoPress, true);
				SetOutputValidity(OutputValidity.TwoPress, true);
			}
			else
			{
				SetInputValidity(InputValidity.Simple, true);
				SetOutputValidity(OutputValidity.Simple, true);
			}

			if (prepareEventArgs is RealPrepareEventArgs rpea)
			{
				tapTempoTimer.HandlePrepareData(rpea);
			}
		}

		/// <summary>
		/// A plain press taps and sends in the same call. A two-press splits the work, tapping at
		/// TwoPressStart and sending at TwoPressComplete, with the tapped value held in currentVEA
		/// in between. A release or a cancel turns the LED off and clears that value.
		/// </summary>
		protected override void Input(ValueEventArgs valueEventArgs)
		{
			if (valueEventArgs is SwitchValueEventArgs sea)
			{
				if (sea.SwitchValue == SwitchEventType.Pressed ||
					sea.SwitchValue == SwitchEventType.TwoPressStart)
				{
					currentVEA = tapTempoTimer.TapInput();
				}

				if (sea.SwitchValue == SwitchEventType.Pressed ||
					sea.SwitchValue == SwitchEventType.TwoPressComplete)
				{
					SendToDisplays(LedValueEventArgs.On);
					RealValueEventArgs veaToSend = currentVEA;
					// The type pattern also skips the send when TapInput returned null or a cancel
					// has cleared the stored value.
					if (veaToSend is RealValueEventArgs rvea)
					{
						helperCtrl.Send(rvea);
					}
				}

				if (sea.SwitchValue == SwitchEventType.Released ||
					sea.SwitchValue == SwitchEventType.TwoPressCancelled)
				{
					SendToDisplays(LedValueEventArgs.Off);
					currentVEA = null;
				}
			}
		}
	}
}
