using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	/// <summary>
/// Some helper functions for dealing with various Assigner functions
/// </summary>
	public static class HelperFunctions
	{
		/// <summary>
		/// Much of the code we use is the same, so this is one place to share the same code for passing on most prepare data to the switch
		/// </summary>
		/// <param name="e">The data that was passed in</param>
		/// <param name="func">The AssignerFunction we need to pass it on to</param>
		/// <param name="passOnLegends">This passes on the legends to the function without prepending anything</param>
		/// <param name="passOnBaseColour">Determines if we should pass on BaseColour to the function we prepare</param>
		/// <param name="passOnOutputValidity">Determines if we should pass on OutputValidity to the function we prepare</param>
		/// <param name="passOnInputValidity">Determines if we should pass on InputValidity to the function we prepare</param>
		public static void PassOnPrepareData(PrepareEventArgs e, AssignerFunction func, bool passOnLegends = false, bool passOnBaseColour = true, bool passOnOutputValidity = true, bool passOnInputValidity = true)
		{
			// Some things always happen
			if (passOnInputValidity) func.SetInputValidity(e.InputValid, false);
			// Display units are always passed on; the other settings follow the flags.
			if (passOnOutputValidity) func.SetOutputValidity(e.OutputValid, false);
			func.SetDisplayUnits(e.DisplayUnits, false);

			if (passOnBaseColour) func.SetBaseColour(e.BaseColour, false);

			// The legends are copied into a new array, so later changes to the sender's array
			// don't reach the function.
			if (passOnLegends) func.ReplaceLegends(e.Legends != null ? e.Legends.ToArray() : null, false);

			// If the options be changed, prompt our control's function to update its Led (this is worth doing to make sure we display a Led on the key)
			func.PrepareAgainNoDisplay();
		}

		/// <summary>
		/// The form above under the names another version gives the same options: legends and base colour are passed
		/// through, bufferOutput passes on the output validity and disableDestruction the input validity (EnumToSwitch
		/// passes the same values in those places: true, and false for a display-only switch).
		/// </summary>
		public static void PassOnPrepareData<TFunction>(PrepareEventArgs e, TFunction func, bool passLegendsThrough, bool passBaseColoursThrough, bool bufferOutput, bool disableDestruction)
			where TFunction : AssignerFunction
		{
			PassOnPrepareData(e, (AssignerFunction)func, passLegendsThrough, passBaseColoursThrough, bufferOutput, disableDestruction);
		}

		/// <summary>
		/// Copies prepare data from one function's control to another function.
		/// </summary>
		/// <param name="to">The function to prepare (first, as its callers name both).</param>
		/// <param name="from">The data that was passed in</param>
		/// <param name="passOnLegends">Passes on the legends</param>
		/// <param name="passOnRegular">Passes on the regular settings: base colour and display units</param>
		/// <param name="setValidityToUndetermined">Sets the function's input validity to undetermined</param>
		/// <param name="setValidityToInvalid">Sets the function's input validity to invalid; with neither set, the
		/// input validity is passed on. The function's output validity stays its own.</param>
		public static void PassOnPrepareData(AssignerFunction to, PrepareEventArgs from, bool passOnLegends, bool passOnRegular, bool setValidityToUndetermined, bool setValidityToInvalid)
		{
			if (setValidityToInvalid) to.SetInputValidity(InputValidity.Invalid, false);
			else if (setValidityToUndetermined) to.SetInputValidity(InputValidity.Undetermined, false);
			else to.SetInputValidity(from.InputValid, false);

			if (passOnRegular)
			{
				to.SetBaseColour(from.BaseColour, false);
				to.SetDisplayUnits(from.DisplayUnits, false);
			}

			if (passOnLegends) to.ReplaceLegends(from.Legends != null ? from.Legends.ToArray() : null, false);

			to.PrepareAgainNoDisplay();
		}

		/// <summary>
		/// The first form with the display units passed on only when asked, and a legend colour: no prepare data here
		/// carries a legend colour apart from its base colour, so there is none to pass on.
		/// </summary>
		public static void PassOnPrepareData(PrepareEventArgs e, AssignerFunction func, bool passOnLegends, bool passOnBaseColour, bool passOnLegendColour, bool passOnDisplayUnits, bool passOnOutputValidity = true, bool passOnInputValidity = true)
		{
			if (passOnInputValidity) func.SetInputValidity(e.InputValid, false);
			if (passOnOutputValidity) func.SetOutputValidity(e.OutputValid, false);
			if (passOnDisplayUnits) func.SetDisplayUnits(e.DisplayUnits, false);
			if (passOnBaseColour) func.SetBaseColour(e.BaseColour, false);
			if (passOnLegends) func.ReplaceLegends(e.Legends != null ? e.Legends.ToArray() : null, false);
			func.PrepareAgainNoDisplay();
		}
	}
}
