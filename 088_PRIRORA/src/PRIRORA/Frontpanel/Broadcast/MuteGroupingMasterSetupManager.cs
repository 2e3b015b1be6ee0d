namespace PRIRORA.Frontpanel.Broadcast
{
    using System.Collections.Generic;
    using AssignerLib;
    using NetworkTypes;
    using Severity;
    using PRIRORA.ProjectLib;
    using UtilsLib;
    using FrontPanel.Shared.Query;
    using System.Diagnostics;
    using Frontpanel.Broadcast;

    /// <summary>
    /// It provides the manager to create and control mute grouping master functions.
    /// </summary>
    public class MuteGroupingMasterSetupManager : Singleton<MuteGroupingMasterSetupManager>
    {
        #region Private Fields

        /// <summary>
        /// Trace source for the mute grouping master setup.
        /// </summary>
        internal readonly SeverityTraceSource traceSource = new SeverityTraceSource("MuteGroupingMasterSetup");

        /// <summary>
        /// Flag to set once the initialisation has been performed.
        /// </summary>
        private bool initialised;

        /// <summary>
        /// The list of all setup switch functions.
        /// </summary>
        private readonly List<MuteGroupingMasterSetupAssignerFunction> setupFunctions = new List<MuteGroupingMasterSetupAssignerFunction>();

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MuteGroupingMasterSetupManager"/> class.
        /// </summary>
        public MuteGroupingMasterSetupManager()
        {
        }
        #endregion

        #region Initialize

        /// <summary>
        /// Creates the mute grouping master setup assigner functions.
        /// </summary>
        public void Init()
        {
            // Init is idempotent; a second call would otherwise create a duplicate set of setup
            // functions.
            if (this.initialised)
            {
                return;
            }

            this.initialised = true;

            // One setup function is created per mute group index, from Min to Max inclusive, so a
            // range of 1..4 gives four functions.
            int indexMinValue = AssignerRegularityHelper.Min(AssignerRegularity.MuteGroup);
            int indexMaxValue = AssignerRegularityHelper.Max(AssignerRegularity.MuteGroup);

            for (int i = indexMinValue; i <= indexMaxValue; ++i)
            {
                // The key index is passed as the function's index, which ClearSetupModesExcept
                // compares against.
                this.setupFunctions.Add(new MuteGroupingMasterSetupAssignerFunction(this, "MuteGroupingMasterSetupSwitch", 0, AssignerRegularity.Normal, i));
            }
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Turns the setup mode off for all functions.
        /// </summary>
        internal void ClearSetupModes()
        {
            // -1 is used so that no function is kept, on the assumption that no mute group index
            // equals -1.
            this.ClearSetupModesExcept(-1);
        }

        /// <summary>
        /// Turns the setup mode off for all functions, except the one at the given index.
        /// </summary>
        /// <param name="index"> The index whose setup mode is kept. </param>
        internal void ClearSetupModesExcept(int index)
        {
            // Setting IsSetupMode to false on one master can deassign its select switch. The list
            // is not changed while it is iterated, because functions are only added in Init.
            foreach (MuteGroupingMasterSetupAssignerFunction gui in this.setupFunctions)
            {
                if (gui.Index != index)
                {
                    gui.IsSetupMode = false;
                }
            }
        }
        #endregion  // Internal Methods
    }
}
