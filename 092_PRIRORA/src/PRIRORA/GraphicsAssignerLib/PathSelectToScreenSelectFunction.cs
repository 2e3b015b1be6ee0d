/*
 * Forwards tile switch presses to the bay's tile-bank-to-screen function while the global screen
 * follow select mode is lit. The constructor binds one control to each function by id, and LED
 * changes on the mode control set _enabled. Input passes a tile switch event on only when it is
 * for the configured tile, the mode is enabled and the given selection function is not selected.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Ensures tile bank to the screen signal is routed too destination in screen select
    /// mode. Designed to go in parallel with a ScreenFollowSelectFunction which must be
    /// enabled in screen select mode.
    /// </summary>
    public class PathSelectToScreenSelectFunction : AssignerFunction
    {
        /// <summary>
        /// Outgoing control bound to the bay's ActualTileBankToScreen function; received events are
        /// sent through it unchanged.
        /// </summary>
        private readonly AutoEventAssignerControl _bankToScreenControl;
        private readonly int _destinationId;
        /// <summary>
        /// Stays false until the first LED event arrives from the mode control.
        /// </summary>
        private bool _enabled;
        private readonly SelectionFunction _screenSelectSelectButton;

        public PathSelectToScreenSelectFunction( int bayNumber, int tileId, SelectionFunction bankToScreenFunction)
            : base("PathSelectToScreenSelect", AssignerRegularity.AudioBlock, bayNumber, 0)
        {
            var bankToScreenRegularity = AssignerRegularity.AudioBlock;
            var tileBankToScreenFunction = new NetworkFunctionId("ActualTileBankToScreen", bankToScreenRegularity, bayNumber, 0, AssignerFunctionLocation.Bay);
            _bankToScreenControl = new AutoEventAssignerControl("ActualTileBankToScreenTileCtrl", AssignerRegularity.SubFunctionBlock, 0, 0);
            AssignerLib.Assigner.TheAssigner.AssignById(_bankToScreenControl, tileBankToScreenFunction, tileBankToScreenFunction.Location);

            var screenFollowSelectMode = new NetworkFunctionId("ScreenFollowSelectMode", AssignerRegularity.AudioFluxBlock, 0, 0, AssignerFunctionLocation.Global);
            var screenSelectSelect = new AutoEventAssignerControl("ScreenFollowSelectButtonCtrl", AssignerRegularity.SubFunctionBlock, 0, 0);
            // The handler is attached before assignment, so a display update raised during
            // AssignById is already seen.
            screenSelectSelect.DisplayChanged += AttachAddin;
            AssignerLib.Assigner.TheAssigner.AssignById(screenSelectSelect, screenFollowSelectMode, screenFollowSelectMode.Location);

            _destinationId= tileId;
            _screenSelectSelectButton = bankToScreenFunction;
        }

        //when the function enables the ledValueEventArgs is updated
        private void AttachAddin(object s, ValueEventArgs e)
        {
            // Display changes that are not LED events leave _enabled as it was.
            if (!(e is LedValueEventArgs eventArgs))
            {
                return;
            }
            // Any LED state other than Off counts as enabled.
            _enabled = eventArgs.LedStatus != LedStatus.Off;
        }

        protected override void Input(ValueEventArgs e)
        {
            if (!(e is TileSwitchValueEventArgs tileSwitchValueEventArgs))
            {
                return;
            }

            if (!_enabled || _screenSelectSelectButton.Selected)
            {
                return;
            }

            // Events for other tiles are dropped.
            if (tileSwitchValueEventArgs.TileId == _destinationId)
            {
                _bankToScreenControl.Send(e);
            }

        }
    }
}
