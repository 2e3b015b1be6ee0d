using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform;
using NetworkFunctionId = PRIRORA.NetworkTypes.NetworkFunctionId;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Class to implement the overview Layer Follow mode.
    /// </summary>
    public class FocusPathDisplayedAssignerFunction : AssignerFunction
    {
        #region Member variables
        /// <summary>
        /// The <see cref="AssignerControl"/> used for monitoring the Following state.
        /// </summary>
        private readonly AutoEventAssignerControl mIsFollowingSwitch;

        /// <summary>
        /// The <see cref="AssignerControl"/> used for monitoring the Focus Fader lock state.
        /// </summary>
        private readonly AutoEventAssignerControl mIsFocusFaderLockedSwitch;

        /// <summary>
        /// The <see cref="AssignerControl"/> used for monitoring the GUI assign mode state.
        /// </summary>
        private readonly AutoEventAssignerControl mIsOverviewAssignModeSwitch;

        /// <summary>
        /// Private variable to hold the overview Following state.
        /// </summary>
        private bool mIsFollowing;

        /// <summary>
        /// Private variable to hold the Focus Fader lock state.
        /// </summary>
        private bool mIsFocusFaderLocked;

        /// <summary>
        /// Private variable to indicate whether the GUI is in assign mode.
        /// </summary>
        private bool mIsInGuiAssignMode;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="FocusPathDisplayedAssignerFunction"/>class.
        /// Constructs a <see cref="AssignerFunction"/> which emits the value on/off when the fader path in Focus is the
        /// same as the one in the overview.
        /// </summary>
        public FocusPathDisplayedAssignerFunction(string name, NetworkFunctionId optionLinkFunctionId, NetworkFunctionId focusFaderLockedFunctionId, NetworkFunctionId focusAssignModeFunctionId)
            : base(
                name,
                AssignerRegularity.Config,
                0,
                0,
                DisplayAs.DisplayRegularityRegularValue,
                LedValueEventArgs.Off,
                InputValidity.AlwaysValid,
                OutputValidity.DeepReadOnly,
                DisplayUnits.Numbers,
                LedColourType.Unused,
                true)
        {
            // Monitor the overview following state
            this.mIsFollowingSwitch = new AutoEventAssignerControl(
                "Automatic",
                AssignerRegularity.Automatic,
                0,
                0);

            // Subscribing before the assignment means a value published as part of the assignment
            // is not missed.
            this.mIsFollowingSwitch.DisplayChanged += this.IsFollowingSwitchChanged;

            // Each switch is bound to the function that publishes the state it monitors, at the
            // location carried in that id.
            AssignerLib.Assigner.TheAssigner.AssignById(
                this.mIsFollowingSwitch,
                optionLinkFunctionId,
                optionLinkFunctionId.Location);

            // Monitor the focus fader lock state
            this.mIsFocusFaderLockedSwitch = new AutoEventAssignerControl(
                "Automatic",
                AssignerRegularity.Automatic,
                0,
                0);

            // Subscribed before assignment for the same reason as the following switch.
            this.mIsFocusFaderLockedSwitch.DisplayChanged += this.IsFocusFaderLockedChanged;

            // Binds the lock monitor to the focus fader lock function at its own location.
            AssignerLib.Assigner.TheAssigner.AssignById(
                this.mIsFocusFaderLockedSwitch,
                focusFaderLockedFunctionId,
                focusFaderLockedFunctionId.Location);
            
            // Monitor the GUI assign mode state
            this.mIsOverviewAssignModeSwitch = new AutoEventAssignerControl(
                "Automatic",
                AssignerRegularity.Automatic,
                0,
                0);

            // Subscribed before assignment for the same reason as the other two switches.
            this.mIsOverviewAssignModeSwitch.DisplayChanged += this.OnOverviewAssignModeSwitchChanged;

            // Binds the assign-mode monitor to the function whose id is passed as the third
            // argument.
            AssignerLib.Assigner.TheAssigner.AssignById(
                this.mIsOverviewAssignModeSwitch,
                focusAssignModeFunctionId,
                focusAssignModeFunctionId.Location);
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Handler for changes in the following state.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Contains value.</param>
        private void IsFollowingSwitchChanged(object sender, ValueEventArgs e)
        {
            // Any value that is not a light value counts as off, so an unexpected value clears the
            // state instead of leaving it stale.
            this.mIsFollowing = e is LedValueEventArgs && ((LedValueEventArgs)e).LedStatus != LedStatus.Off;
            // Every change to one state recomputes the light from all three states.
            this.ReevaluateOutput();
        }

        /// <summary>
        /// Handler for changes in the focus fader lock state.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Contains value.</param>
        private void IsFocusFaderLockedChanged(object sender, ValueEventArgs e)
        {
            // A non-light value clears the lock state in the same way as the following state.
            this.mIsFocusFaderLocked = e is LedValueEventArgs && ((LedValueEventArgs)e).LedStatus != LedStatus.Off;
            // The light is recomputed from all three states, not just the one that changed.
            this.ReevaluateOutput();
        }

        /// <summary>
        /// Handler for changes in the GUI assign mode state.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Contains value.</param>
        private void OnOverviewAssignModeSwitchChanged(object sender, ValueEventArgs e)
        {
            // A non-light value is treated as assign mode off.
            this.mIsInGuiAssignMode = e is LedValueEventArgs && ((LedValueEventArgs)e).LedStatus != LedStatus.Off;
            // The light is recomputed even when the state is unchanged.
            this.ReevaluateOutput();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Ignores input values.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
            // No need to do anything when display value alters.
        }

        /// <summary>
        /// Re-evaluates the output state.
        /// </summary>
        private void ReevaluateOutput()
        {
            // The light is on only while the focus fader is locked and either following or assign
            // mode is on; with the fader unlocked it is always off, whatever the other two states
            // are.
            this.SendToDisplays((this.mIsFocusFaderLocked && (this.mIsFollowing || this.mIsInGuiAssignMode)) ? LedValueEventArgs.On : LedValueEventArgs.Off);
        }
        #endregion
    }
}
