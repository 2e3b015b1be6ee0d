namespace PRIRORA.Frontpanel.Broadcast
{
    using System.Diagnostics;
    using PRIRORA.GraphicsAssignerLib.GroupAssigners;
    using PRIRORA.AssignerGroups;
    using PRIRORA.AssignerLib;
    using PRIRORA.GraphicsAssignerLib.SelectSwitchManager;
    using PRIRORA.NetworkTypes;
    using FrontPanel.Shared.Functions;

    /// <summary>
    /// Mute Grouping Assigner Function.
    /// This assigner function is used to toggle the setup mode of a mute group master.
    /// </summary>
    public class MuteGroupingMasterSetupAssignerFunction : AssignerFunction
    {
        #region Private Constants

        /// <summary>
        /// Function name for tile mute grouping select.
        /// </summary>
        private const string muteGroupingFunctionName = "MuteGrouping";

        /// <summary>
        /// LED position for tile mute grouping setup switch.
        /// </summary>
        private const AssignerFunctionLocation ledLocation = AssignerFunctionLocation.TopRow;

        #endregion  // Private Constants

        #region Private Properties

        /// <summary>
        /// when switched on, the setup mode is activated.
        /// </summary>
        private static readonly LedValueEventArgs setupLedOn = LedValueEventArgs.Create(
            LedStatus.On,
            LedColourType.DarkOrange,
            LedColourType.Off);

        /// <summary>
        /// Mute grouping master's select's function group.
        /// </summary>
        private static readonly string functionGroupName = "MuteGroupMasterFunctionGroup";

        /// <summary>
        /// Mute grouping master's select's function name.
        /// </summary>
        private static readonly string switchFunctionName = "MuteSwitch";

        /// <summary>
        /// Mute grouping master's select's function name for switching to the normal key.
        /// </summary>
        private static string normalFunctionGroupName = "MuteGroupMasterFunctionGroup.Normal";

        /// <summary>
        /// Mute grouping master's select's function name for switching to setup function switch.
        /// </summary>
        private static readonly string setupFunctionGroupName = "MuteGroupMasterFunctionGroup.Setup";

        #endregion  // Private Properties

        #region Private Fields

        /// <summary>
        /// The owning manager.
        /// </summary>
        private readonly MuteGroupingMasterSetupManager owner;

        /// <summary>
        /// The key index on the tile.
        /// </summary>
        private readonly int keyIndex;

        /// <summary>
        /// True if the setup mode is active.
        /// </summary>
        private bool isSetupMode;

        #endregion    // Private Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MuteGroupingMasterSetupAssignerFunction"/> class.
        /// </summary>
        /// <param name="owner"> The Mute Grouping assigner.</param>
        /// <param name="name">The assigner function name.</param>
        /// <param name="regular">The bank number of the key.</param>
        /// <param name="regularity"> specifies the class of each bank or index.</param>
        /// <param name="index">The key index on the tile.</param>
        public MuteGroupingMasterSetupAssignerFunction(MuteGroupingMasterSetupManager owner, string name, int regular, AssignerRegularity regularity, int index)
            : base(name, regularity, regular, index, DisplayAs.AsFloat, null, InputValidity.Relative, OutputValidity.Relative, DisplayUnits.None, LedColourType.Off, true)
        {
            // Save reference to the owning manager
            this.owner = owner;
            // Kept for building FunctionGroupId lookups in IsSetupMode; the manager matches
            // against the base Index instead.
            this.keyIndex = index;

            // Start with setup mode off
            this.IsSetupMode = false;
        }
        #endregion  // Constructors

        #region AssignerFunction Implementation

        /// <summary>
        /// For switch input, trigger the mode to setup.
        /// </summary>
        /// <param name="e">An instance of the <see cref="ValueEventArgs"/> class.</param>
        protected override void Input(ValueEventArgs e)
        {
            SwitchValueEventArgs switchValue = e as SwitchValueEventArgs;
            if (switchValue == null)
            {
                return;
            }

            // Push toggles, Press and Release give momentary setup while the key is held, and
            // Toggle is ignored.
            switch (switchValue.SwitchValue)
            {
                case SwitchEventType.PressAndRelease:
                    this.IsSetupMode = !this.IsSetupMode;
                    break;

                case SwitchEventType.Press:
                    this.IsSetupMode = true;
                    break;

                case SwitchEventType.Release:
                    this.IsSetupMode = false;
                    break;
                case SwitchEventType.Toggle:
                    break;
            }
        }
        #endregion  //// AssignerFunction Implementation

        #region Private Properties

        /// <summary>
        /// True if the mode is setup.
        /// </summary>
        internal bool IsSetupMode
        {
            get
            {
                return isSetupMode;
            }

            set
            {
                // Setting the same value again returns early, so the select-switch assignment and
                // group swap run only on a real change. This also stops ClearSetupModes from
                // recursing into masters that are already off.
                if (isSetupMode == value)
                {
                    return;
                }

                // The field is updated before the side effects. Re-entrant calls from
                // ClearSetupModesExcept or the deassign callback therefore see the new state and
                // stop at the early return.
                isSetupMode = value;

                // Obtain function group
                var realIndex = new FunctionGroupId(functionGroupName, AssignerRegularity.MuteGroup, keyIndex, 0);
                FunctionGroup functionGroup = GroupManager.Instance.FindFunctionGroup(realIndex);
                // If the group cannot be found, the flag has already changed but the LED and
                // functions are left as they were.
                if (functionGroup == null)
                {
                    this.owner.traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find FunctionGroup " + realIndex);
                    return;
                }

                FunctionGroupId nameComparer;
                if (value)
                {
                    //// disable deffered assignment.
                    TileSelectSwitchManager.Instance.Assign(
                       muteGroupingFunctionName,
                       this.keyIndex,
                       false,
                       SelectSwitchManager.SelectSwitchMode.Toggle_Mode,
                       AssignerFunctionLocation.TopRow,
                       setupLedOn,
                       this.owner.ClearSetupModes,
                       null);

                    // Turn off setup mode on all other mute group masters.
                    this.owner.ClearSetupModesExcept(this.keyIndex);

                    // Entering setup swaps the master's MuteSwitch slot to the Setup function
                    // group, after the select switches are taken and the other masters are
                    // cleared. Only one master is in setup at a time.
                    nameComparer = new FunctionGroupId(
                        setupFunctionGroupName,
                        AssignerRegularity.MuteGroup,
                        keyIndex,
                        0);
                    functionGroup.Swap(switchFunctionName, nameComparer);
                    this.SendToDisplays(setupLedOn);
                }
                else
                {
                    // Leaving setup releases the select switches and restores the Normal function
                    // group in the same MuteSwitch slot.
                    TileSelectSwitchManager.Instance.DeAssign(muteGroupingFunctionName, this.keyIndex);
                    nameComparer = new FunctionGroupId(
                        normalFunctionGroupName,
                        AssignerRegularity.MuteGroup,
                        this.keyIndex,
                        0);
                    functionGroup.Swap(switchFunctionName, nameComparer);
                    this.SendToDisplays(LedValueEventArgs.Off);
                }
            }
        }
        #endregion  // Private Properties
    }
}
