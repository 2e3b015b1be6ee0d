/*
 * Holds the Ember+ enable switch and port-number field as children and binds them to the
 * "EmberPlus.Enabled" and "EmberPlus.PortNumber" settings when loaded into an assigner scope.
 * Disposal drops both references before the base container is disposed.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class EmberPlusNetworkOptionsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private LedSwitchAssignerControlViewModel _emberPlusEnabled;
        private ValueDisplayStringViewModel _emberPlusPort;

        public EmberPlusNetworkOptionsViewModel()
        {
            AddChildren
                (
                EmberPlusEnabled = new LedSwitchAssignerControlViewModel(),
                EmberPlusPort = new ValueDisplayStringViewModel()
                );
        }

        public LedSwitchAssignerControlViewModel EmberPlusEnabled
        {
            get { return _emberPlusEnabled; }
            private set { _emberPlusEnabled = value; }
        }

        public ValueDisplayStringViewModel EmberPlusPort
        {
            get { return _emberPlusPort; }
            private set { _emberPlusPort = value; }
        }

        #region ILoadsInAssignerScope Members

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Scoped children are loaded first. Then this container's own two controls are bound
            // by key in the same scope.
            LoadAllScopedChildren(assignerScope);
            assignerScope.BuildAssignerControls(
                new System.Collections.Generic.Dictionary<IBuildsAssignerControl, string>
                    {
                        {EmberPlusEnabled, "EmberPlus.Enabled"},
                        {EmberPlusPort, "EmberPlus.PortNumber"},
                    }
                );
        }

        #endregion

        /// <summary>
        /// The references are cleared only on explicit disposal. The finally block makes sure
        /// base.Dispose still runs if clearing them fails.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    EmberPlusEnabled = null;
                    EmberPlusPort = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
