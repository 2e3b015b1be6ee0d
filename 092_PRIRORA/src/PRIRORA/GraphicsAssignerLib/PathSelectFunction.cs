/*
 * Path select button that keeps a selected flag and shows it on its LED, while the owning
 * MasterSelectedPathBlock can refuse each change. Input maps switch events to InputSelect, which
 * asks the block's function_OnSelect before changing Selected. Tile switch events are also passed
 * to the block.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib
{
    public class PathSelectFunction : AssignerFunction
    {
        private readonly MasterSelectedPathBlock _masterSelectedPathBlock;
        private bool _selected;

        /// <summary>
        /// The index argument is ignored and 0 is passed to the base. The initial LED follows the
        /// selected argument, and _selected starts with the same value.
        /// </summary>
        public PathSelectFunction(string name, AssignerRegularity regularity, int regular, int index, MasterSelectedPathBlock masterPathBlock, bool selected=false, LedColourType baseColour=LedColourType.Red)
            : base(name, regularity, regular, 0, DisplayAs.Normal, selected ? LedValueEventArgs.On : LedValueEventArgs.Off, InputValidity.Valid, OutputValidity.Valid,DisplayUnits.Led,baseColour)
        {
            _masterSelectedPathBlock = masterPathBlock;
            _selected = selected;
            AddLegends(Legend);
        }

        /// <summary>
        /// A momentary press toggles, ActiveHigh selects and ActiveLow deselects; other switch
        /// events change nothing. A tile switch event is passed to the block even when selection
        /// did not change.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
            if (e is SwitchValueEventArgs switchAssignerValue)
            {
                switch (switchAssignerValue.SwitchValue)
                {
                    case SwitchEventType.MomentarySwitchMakeDown:
                        InputSelect(!Selected);
                        break;
                    case SwitchEventType.ActiveHigh:
                        InputSelect(true);
                        break;
                    case SwitchEventType.ActiveLow:
                        InputSelect(false);
                        break;
                }

                if (e is TileSwitchValueEventArgs tileSwitchValue)
                {
                    _masterSelectedPathBlock.PathSelectedTileId(tileSwitchValue);
                }
            }
        }

        /// <summary>
        /// Returns true only when the state changes. Example: with Selected false,
        /// InputSelect(true) returns false and leaves Selected false if the block refuses.
        /// </summary>
        public bool InputSelect(bool selected)
        {
            if (Selected == selected) return false;

            if (_masterSelectedPathBlock.function_OnSelect(this, selected))
            {
                // If function_OnSelect has already set Selected, this assignment does nothing,
                // because the setter returns early when the value is unchanged.
                Selected = selected;
                return true;
            }

            return false;
        }

        public bool Selected //this should NEVER be set directly unless you are the _masterSelectedPathBlock.function_onSelect
        {
            get => _selected;
            // Sends the LED update only when the value actually changes.
            set
            {
                if (value == _selected) return;
                _selected = value;
                SendToDisplays(value ? LedValueEventArgs.On : LedValueEventArgs.Off);
            }
        }

        private static readonly string[] Legend = {"Sel", "Select"};
    }
}
