/*
 * Turns tile switch presses into calls to SwapManager.SwapFromTile, using the tile id carried by
 * the event rather than this function's own regular.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib.Swap
{
    /// <summary>
    /// Tile switch function that swaps graphics between tiles.
    /// </summary>
    public class SwapTileFunction : DisableableAssignerFunction
    {
        /// <summary>
        /// Starts with its LED off and accepts any switch input.
        /// </summary>
        public SwapTileFunction(string name, AssignerRegularity regularity, int regular, int index)
            : base(name, regularity, regular, index, DisplayAs.LEDControl, LedValueEventArgs.Off, InputValidity.AnySwitch, OutputValidity.LedSwitch, DisplayUnits.Any, LedColourType.FromLedStatus) { }
            
        /// <summary>
        /// Inputs other than TileSwitchValueEventArgs, and switch events other than Cancel,
        /// Activate and Deactivate, are dropped. Cancel reads the LED value last displayed, so a
        /// lit switch re-activates the swap and any other state deactivates it.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
            var switchValueEventArgs = e as TileSwitchValueEventArgs;
            if (switchValueEventArgs == null)
            {
                return;
            }

            bool swapActive;
            switch (switchValueEventArgs.SwitchValue)
            {
                case SwitchEventType.Cancel:
                    // Re-apply the current state.
                    swapActive = ((LedValueEventArgs)LastDisplayedValue).LedStatus == LedStatus.LedOn;
                    break;

                case SwitchEventType.Activate:
                    swapActive = true;
                    break;

                case SwitchEventType.Deactivate:
                    swapActive = false;
                    break;

                default:
                    // Ignore all other events.
                    return;
            }

            Singleton<SwapManager>.Instance.SwapFromTile(swapActive, switchValueEventArgs.TileId);
        }
    }
}
