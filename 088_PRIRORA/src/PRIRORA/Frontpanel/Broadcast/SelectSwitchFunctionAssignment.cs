namespace PRIRORA.Frontpanel.Broadcast
{
    using PRIRORA.GraphicsAssignerLib.SelectSwitchManager;
    using PRIRORA.NetworkTypes;
    using FrontPanel.Shared.Functions;
    using PRIRORA.GraphicsAssignerLib.GroupAssigners;

    /// <summary>
    /// SelectSwitch Function Assignment.
    /// </summary>
    public class SelectSwitchFunctionAssignment
    {
        #region Private Fields

        /// <summary>
        /// The fader setup assigner function.
        /// </summary>
        private readonly FaderSetupAssignerFunction faderSetupAssigner;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectSwitchFunctionAssignment"/> class.
        /// </summary>
        /// <param name="name">The name of the function.</param>
        /// <param name="funcName">The name of the assignment.</param>
        public SelectSwitchFunctionAssignment(string name, string funcName)
        {
            // Create fader setup assigner functions
            this.faderSetupAssigner = new FaderSetupAssignerFunction(name, AssignerRegularity.Normal, 0, 0, funcName);

            // Add for select switch management when setup enabled/disabled
            this.faderSetupAssigner.FaderSetupModeChanged += this.FaderSetupAssignerStateChanged;
        }
        #endregion  // Constructors

        #region Private Methods

        /// <summary>
        /// Faders setup assigner function has changed its enable state.
        /// </summary>
        /// <param name="sender">Assigner function sending the event.</param>
        /// <param name="e">Event arguments.</param>
        private void FaderSetupAssignerStateChanged(object sender, FrontPanel.Shared.Functions.FaderSetupAssignerFunction.SetupModeEventArgs e)
        {
            // In setup the tile select switches are taken for the setup function, bank 0, in
            // immediate mode. The deassign callback lets the select switch manager end the fader
            // setup.
            if (e.SetupState)
            {
                TileSelectSwitchManager.Instance.Assign(
                    e.SetupFunctionName,
                    0,
                    true,
                    SelectSwitchManager.SelectSwitchMode.Immediate,
                    AssignerFunctionLocation.MiddleRow,
                    e.LedSelectOnArgs,
                    this.faderSetupAssigner.DeAssign,
                    null);
            }
            else
            {
                // Releases the select switches claimed when setup turned on, using the same
                // function name and bank 0.
                TileSelectSwitchManager.Instance.DeAssign(e.SetupFunctionName, 0);
            }
        }
        #endregion
    }
}
