// Written from its caller in 088 (SelectSwitchFunctionAssignment): the fader setup switch.
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Shared.Functions
{
    /// <summary>
    /// A fader setup switch: a press turns fader setup on or off; while on, the select switches
    /// are taken for the setup function named <c>funcName</c> (the listener of
    /// <see cref="FaderSetupModeChanged"/> does that). <see cref="DeAssign"/> ends setup when the
    /// select switches are taken for something else. The LED shows the setup state.
    /// </summary>
    public class FaderSetupAssignerFunction : AssignerFunction
    {
        private readonly string setupFunctionName;
        private bool setupState;

        public FaderSetupAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string funcName)
            : base(name, regularity, regular, index, DisplayAs.Switch, LedValueEventArgs.Off, InputValidity.Valid, OutputValidity.Valid)
        {
            setupFunctionName = funcName;
        }

        /// <summary>Raised each time setup is turned on or off.</summary>
        public event EventHandler<SetupModeEventArgs> FaderSetupModeChanged;

        public bool SetupState => setupState;

        protected override void Input(ValueEventArgs e)
        {
            if (e is SwitchValueEventArgs press && press.SwitchValue == SwitchEventType.Press)
            {
                SetSetupState(!setupState);
            }
        }

        /// <summary>Ends setup (the select switches were given another function).</summary>
        public void DeAssign()
        {
            SetSetupState(false);
        }

        private void SetSetupState(bool value)
        {
            if (setupState == value)
            {
                return;
            }

            setupState = value;
            SendToDisplays(value ? LedValueEventArgs.On : LedValueEventArgs.Off);
            FaderSetupModeChanged?.Invoke(this, new SetupModeEventArgs(value, setupFunctionName, LedValueEventArgs.On));
        }

        /// <summary>The setup state, the function the select switches take in setup, and their LED when on.</summary>
        public class SetupModeEventArgs : EventArgs
        {
            public SetupModeEventArgs(bool setupState, string setupFunctionName, ValueEventArgs ledSelectOnArgs)
            {
                SetupState = setupState;
                SetupFunctionName = setupFunctionName;
                LedSelectOnArgs = ledSelectOnArgs;
            }

            public bool SetupState { get; }

            public string SetupFunctionName { get; }

            public ValueEventArgs LedSelectOnArgs { get; }
        }
    }
}
