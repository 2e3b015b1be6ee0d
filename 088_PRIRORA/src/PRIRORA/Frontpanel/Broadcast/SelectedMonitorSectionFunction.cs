namespace PRIRORA.Frontpanel.Broadcast
{

    using System;

    using NetworkTypes;
    using NetworkTypes.Enums;
    using AssignerLib;
    using AssignerGroups;
    using GenericFunctionLib;
    using BroadcastMainScreen.AssignerConfig.GroupBuilders;

    /// <summary>
    /// This function is the function for the Switching between A and B monitor sections in Dual monitor mode.
    /// It handles switching the monitor A and B monitor section tab labels between light and dark based on which monitor section is active.
    /// </summary>
    public class SelectedMonitorSectionFunction : EnumGenericFunction<MonitorSectionId>
    {
        /// <summary>
        /// FunctionID of the function that turns dual monitor mode on and off.
        /// Its LED state tells us whether we can switch between A and B monitor sections.
        /// </summary>
        static readonly FunctionId DualModeFunctionId = new FunctionId("MonitorSectionDualMode", AssignerRegularity.Master, 0, 0);

        /// <summary>
        /// Shown on the tab labels while dual mode is off, so the naming always reads as section A
        /// in single-monitor mode.
        /// </summary>
        private static readonly EnumValueEventArgs<MonitorSectionId> defaultEnumValueEventArgs = new EnumValueEventArgs<MonitorSectionId>(MonitorSectionId.MainSection);

        private static readonly string[] EnumNaming =
            {
                "AtvM",
                "Active Monitor Section"
            };

        private bool active;

        /// <summary>
        /// The constructor for the <see cref="SelectedMonitorSectionFunction"/>
        /// </summary>
        /// <param name="functionId">
        /// The function Id of the function that you use to switch between monitor sections
        /// </param>
        public SelectedMonitorSectionFunction(FunctionId functionId)
            : base(defaultEnumValueEventArgs)
        {
            // Standard function setup for hardware push button that switches between A and B monitor sections.
            this.SetFunctions(
                new EnumGenericAssignerFunction<MonitorSectionId>(functionId, EnumNaming, this, DisplayAs.LightYellow),
                new ShowfileStorageGenericStorage(this, GenericStorageProjectItemType.SelectedMonitorSection),
                new NoGenericGrouping(this));

            // For multi monitor mode we wont use the hardware push buttons.
            // The hardware push buttons wont be assigned to the function and we will use Assigner Controls
            // To simulate the hardware push button pressing.  We need to do it like this because we don't want the
            // Hardware push buttons on demand groups lit.
            this.GenericAssignerFunction.SetBaseColour(LedColourType.PureGreen);
            // The control reuses the name, regularity and indices of this function's own id with a
            // ".DualModeCtrl" suffix, so each instance gets its own listener on the dual-mode
            // function.
            var eventAssignerControl = new EventAssignerControl(functionId.Name + ".DualModeCtrl", functionId.Regularity, functionId.Regular, functionId.Index);
            eventAssignerControl.DisplayChanged += this.OnDisplayChanged;

            // Assigned to the master dual-mode function so that its LED changes reach
            // OnDisplayChanged.
            Assigner.TheAssigner.AssignById(eventAssignerControl, DualModeFunctionId, AssignerFunctionLocation.Next);

            // The active flag starts false, so this runs the inactive branch: input ignored, label
            // forced to A, section A loaded.
            this.UpdateVisuals();
        }

        /// <summary>
        /// Indication to whether we are in dual monitor mode or not
        /// </summary>
        private bool Active
        {
            get
            {
                //// all we are saying here is that we only switch between monitors A and B if we are in dual monitor mode
                return this.active;
            }

            set
            {
                // Only a real change triggers UpdateVisuals, so repeated LED reports of the same
                // state do not reload the monitor sections.
                if (this.active != value)
                {
                    this.active = value;
                    this.UpdateVisuals();
                }
            }
        }

        /// <summary>
        /// Handle the change of the Dual Monitor Mode state
        /// </summary>
        /// <param name="sender">
        /// Not Used
        /// </param>
        /// <param name="eventArgs">
        /// The LED state of the dual monitor mode function
        /// </param>
        private void OnDisplayChanged(object sender, ValueEventArgs eventArgs)
        {
            // Only LED events carry the dual-mode state; any other event type leaves the current
            // mode unchanged.
            if (!(eventArgs is LedValueEventArgs led))
            {
                return;
            }

            // if we are on, then we say true, so we can switch between monitor sections
            this.Active = led.LedStatus == LedStatus.On;
        }

        /// <summary>
        /// Update the Monitor Sections
        /// </summary>
        protected override void UpdateHardware() => this.UpdateVisuals();

        /// <summary>
        /// Method to update visuals
        /// </summary>
        private void UpdateVisuals()
        {
            if (this.Active)
            {
                // Passing null clears a forced display left over from the inactive state, so the
                // label follows the current value again.
                this.GenericAssignerFunction.ForceDisplay(null); // if we are active, then we enable the function
                this.GenericAssignerFunction.SetValidity(true);

                // The stored selection is reapplied, so returning to dual mode restores the
                // section chosen before it was switched off.
                this.LoadMonitorSection(this.CurrentEnumValue.EnumValue);
            }
            else
            {
                // Input is ignored before the label is forced, so a press cannot change the
                // selection while the display is being reset.
                this.GenericAssignerFunction.SetInputValidity(InputValidity.IgnoreUser); // disable the input
                this.GenericAssignerFunction.ForceDisplay(defaultEnumValueEventArgs); // set the naming to monitor section A by default
                this.GenericAssignerFunction.SetOutputValidity(OutputValidity.DisplayBaseColour); // set the lights off on the naming

                // The stored enum value is not changed here, only the loaded section, which is why
                // re-entering dual mode can restore a B selection.
                this.LoadMonitorSection(0); // go to monitor A by default i.e. numerical ID 0 which is the first tab
            }
        }

        /// <summary>
        /// Load the monitor sections
        /// </summary>
        /// <param name="monitorSectionId">
        /// The monitor section identifier.
        /// </param>
        private void LoadMonitorSection(MonitorSectionId monitorSectionId)
        {
            // All three group builders must swap together, otherwise setup, main monitor and tile
            // controls would point at different sections.
            PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders.MonitorSetupGroups.SwapInMonitorSection(monitorSectionId);
            MainMonitorGroups.SwapInMonitorSection(monitorSectionId);
            TileGroups.SwapInMonitorSection(monitorSectionId);
        }
    }
}
