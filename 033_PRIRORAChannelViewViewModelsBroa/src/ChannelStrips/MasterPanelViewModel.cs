using System.Collections.Generic;
using System.Linq;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
    /// <summary>
    /// This class represents the MasterPanelVieweModel of a Hybrid Console and defines how the hierarchy of 
    /// viewmodels should be organized.
    /// </summary>
    public class MasterPanelViewModel : ContextAreaSelectableBusPanel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Builds the selectable view control and eight fixed buses.
        /// </summary>
        public MasterPanelViewModel()
        {
            // The key "MasterSelected" is the name under which the base class exposes Selected.
            // Selected is assigned inside the initializer, so it is set before the buses are
            // added.
            SelectableViewControls = new Dictionary<string, LedSwitchAssignerControlViewModel>
            {
                {"MasterSelected", Selected = new LedSwitchAssignerControlViewModel()}
            };

            // fixed buses
            AddChildren(Busses = new List<BusDisplayViewModel>
                (from index in Enumerable.Range(1, 8) select new BusDisplayViewModel(index)));
        }

        /// <summary>
        /// This method loads / builds muliple AssignerMaps, used by displays to determine the name of a control, 
        /// so they can connect this control to the correct wire broadcast via Network Shared Memory (NSM).
        /// </summary>
        /// <param name="assignerScope">This parameter specifies which ScreenArea(s) the strip appears on.</param>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // The extended scope is not disposed. PanelName is built before the children, and all
            // names share the "MasterPanel." prefix.
            var panelScope = assignerScope.Extend("MasterPanel.");
            panelScope.BuildAssignerControl(PanelName, "PanelName");
            // Each bus loads itself under this scope, so its names fall below "MasterPanel.".
            LoadAllScopedChildren(panelScope);
        }
    }
}
