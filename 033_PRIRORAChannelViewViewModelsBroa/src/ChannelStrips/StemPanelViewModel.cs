/*
 * Builds a stem panel with one selection switch, kept as Selected and keyed "StemSelected", and
 * eight stem bus displays; loading extends the given scope with "StemPanel." and builds the panel
 * name control and the children against that extended scope.
 */
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UIFramework;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
    public class StemPanelViewModel : ContextAreaSelectableBusPanel, ILoadsInAssignerScope
    {
        #region Construction

        public StemPanelViewModel()
        {
            SelectableViewControls = new Dictionary<string, LedSwitchAssignerControlViewModel> { { "StemSelected", Selected = new LedSwitchAssignerControlViewModel() } };
            // Range(1, 8) yields bus numbers 1 through 8, so each bus number is its list index
            // plus one.
            AddChildren(Busses = new List<BusDisplayViewModel>(Enumerable.Range(1, 8).Select(busNumber => new StemBusDisplayViewModel(busNumber))));
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            var scopeWithPanelNames = assignerScope.Extend("StemPanel.");
            scopeWithPanelNames.BuildAssignerControl(PanelName, "PanelName");
            LoadAllScopedChildren(scopeWithPanelNames);
        }

        #endregion
    }
}
