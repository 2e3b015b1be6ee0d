namespace PRIRORA.ViewModel.IO
{
    using PRIRORA.NetworkTypes;
    using PRIRORA.UIFramework.Assigner;
    using System.Collections.Generic;

    /// <summary>
    /// Rehearse details
    /// </summary>
    public class RehearseModeViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// True once we've assigned
        /// </summary>
        private static bool s_isLoaded;
        /// <summary>
        /// Static constructor.
        /// </summary>
        static RehearseModeViewModel()
        {
            // Both lists are static, so every rehearse view shares the same pair of controls.
            ValidRecorderNumbers = new IntListViewModel();
            AvailableRecorderNumbers = new IntListViewModel();
        }

        /// <summary>
        /// Gets or sets the valid recorder numbers.
        /// </summary>
        /// <value>
        /// The valid recorder numbers.
        /// </value>
        public static IntListViewModel ValidRecorderNumbers { get; private set; }

        /// <summary>
        /// Gets or sets the available recorder numbers.
        /// </summary>
        /// <value>The available recorder numbers.</value>
        public static IntListViewModel AvailableRecorderNumbers { get; private set; }

        /// <summary>
        /// Builds the controls and assigns them to their functions on the first call; later calls
        /// do nothing.
        /// </summary>
        /// <param name="scope">The scope.</param>
        public void LoadInScope(AssignerScope scope)
        {
            if (s_isLoaded)
            {
                return;
            }

            Extensions.BuildAssignerControls(scope, new Dictionary<IBuildsAssignerControl, string>
            {
                { ValidRecorderNumbers, "ValidRecorderNumbers" },
                { AvailableRecorderNumbers, "AvailableRecorderNumbers" }
            });
            // The functions are global server functions with index zero, so the assignment does
            // not depend on the scope passed in.
            Extensions.AssignControlToFunction(ValidRecorderNumbers, new NetworkFunctionId("ValidRecorderNumbers", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.Server));
            Extensions.AssignControlToFunction(AvailableRecorderNumbers, new NetworkFunctionId("AvailableRecorderNumbers", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.Server));
            // The flag is static and set after both assignments, so it reflects whether any
            // instance has loaded.
            s_isLoaded = true;
        }
    }
}
