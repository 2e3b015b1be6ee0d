namespace PRIRORA.ViewModel.LayerManager
{
    using System.Collections.Generic;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UIFramework;
    using PRIRORA.UIFramework.Assigner;

    /// <summary>
    /// Holds the two remote sync switches, which bind under the names SyncToRemote1 and
    /// SyncToRemote2 in whatever scope the parent passes in.
    /// </summary>
    public class LayerDataSyncViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Fields
        /// <summary>
        /// Provides access to the first remote sync setting.
        /// </summary>
        private LedSwitchAssignerControlViewModel syncToRemote1;

        /// <summary>
        /// Provides access to the second remote sync setting.
        /// </summary>
        private LedSwitchAssignerControlViewModel syncToRemote2;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="LayerDataSyncViewModel" /> class.
        /// </summary>
        public LayerDataSyncViewModel()
        {
            // The properties are assigned inside the array initialiser, so both switches are set
            // before AddChildren registers them.
            AddChildren(
                new ViewModel[]
                    {
                        SyncToRemote1 = new LedSwitchAssignerControlViewModel(),
                        SyncToRemote2 = new LedSwitchAssignerControlViewModel()
                    });
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the first remote data synchronisation setting.
        /// </summary>
        public LedSwitchAssignerControlViewModel SyncToRemote1
        {
            get { return syncToRemote1; }
            private set { syncToRemote1 = value; }
        }

        /// <summary>
        /// Gets the second remote data synchronisation setting.
        /// </summary>
        public LedSwitchAssignerControlViewModel SyncToRemote2
        {
            get { return syncToRemote2; }
            private set { syncToRemote2 = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Requests that all child instances load within the scope of the parent data model.
        /// </summary>
        /// <param name="assignerScope">Provides the relative position of the assigner points of this instance.</param>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // These keys must match the assigner names expected for the scope, and renaming either
            // one breaks the binding.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { SyncToRemote1, "SyncToRemote1" },
                { SyncToRemote2, "SyncToRemote2" }
            });
        }
        #endregion
    }
}
