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
	}
}
