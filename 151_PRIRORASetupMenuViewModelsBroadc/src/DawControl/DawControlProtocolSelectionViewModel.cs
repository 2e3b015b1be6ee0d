/*
 * Holds the per-DAW protocol switch. Only the Hui LED switch is created, added as a child and
 * bound under the name "Hui" in the given scope.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.DawControl
{

    public class DawControlProtocolSelectionViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private LedSwitchAssignerControlViewModel dawControlHui;
        private LedSwitchAssignerControlViewModel dawControlMcu;

        public DawControlProtocolSelectionViewModel()
        {
            AddChildren(DawControlHui = new LedSwitchAssignerControlViewModel());
        }

        public LedSwitchAssignerControlViewModel DawControlHui
        {
            get { return dawControlHui; }
            set
            {
                dawControlHui = value;
            }
        }

        public LedSwitchAssignerControlViewModel DawControlMcu
        {
            get { return dawControlMcu; }
            set
            {
                dawControlMcu = value;
            }
        }

        /// <summary>
        /// BuildAssignerControls takes a map from each control to the name it is built under in the
        /// scope.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            var model = new Dictionary<IBuildsAssignerControl, string>
            {
                {DawControlHui, "Hui" }
            };

            Extensions.BuildAssignerControls(assignerScope, model);
        }
    }
}
