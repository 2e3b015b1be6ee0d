using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// An Assigner Function that can be used as a built-in on/off switch in Boolean logic tables.
    /// With the Led displays, this makes the Table look very similar to the Event switches, except
    /// with the function name rather than the key codes.
    /// </summary>
    public class ToggleSwitchFunction : AssignerFunction
    {
        #region Construction

        public ToggleSwitchFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends = null, bool initialState = false)
            : base(name, regularity, regular, index, DisplayAs.ToggleSwitch, null, InputValidity.InstantsOnly, OutputValidity.Undefined, DisplayUnits.Words, LedColourType.Red, true)
        {
            // Process any legends that were given.
            if (legends != null)
                AddLegends(legends);
            // Set before UpdateDisplay so the displays first show the initial state.
            switchState = initialState;

            UpdateDisplay();
        }
        #endregion

        #region Logic
        // Format to display.
        private void UpdateDisplay()
        {
            SendToDisplays(switchState ? LedValueEventArgs.On : LedValueEventArgs.Off);
        }

        protected override void Input(ValueEventArgs e)
        {
            // Inputs other than switch events are ignored and leave the state unchanged.
            var switchInput = e as SwitchValueEventArgs;
            if (switchInput != null)
            {
                bool update = false;

                // Combine a Press and Release into a Toggle.
                if (switchInput.SwitchValue == SwitchEventType.Toggled || switchInput.SwitchValue == SwitchEventType.Pressed)
                {
                    // Toggled and Pressed flip the state, and the release after a press is ignored;
                    // SwitchedOn and SwitchedOff set it to on and off outright.
                    switchState = !switchState;
                    update = true;
                }
                else if (switchInput.SwitchValue == SwitchEventType.SwitchedOn)
                {
                    switchState = true;
                    update = true;
                }
                else if (switchInput.SwitchValue == SwitchEventType.SwitchedOff)
                {
                    switchState = false;
                    update = true;
                }
                // Other switch event types change nothing and send no display update.
                if (update)
                    UpdateDisplay();
            }
        }

        private bool switchState;
        #endregion
    }
}
