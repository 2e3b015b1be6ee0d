/*
 * Combines the system routing and broadcast patch routing panels with one enum control that holds
 * the selected setup-routing index. SelectedSetupRoutingIndex reads the control's current value
 * and sends writes through it. The control's change event is turned back into a property
 * notification.
 */
using System;
using PRIRORA.Routing.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Routing
{
    public class RoutingViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly EnumValueAssignerControlViewModel _routeApply;

        private readonly SystemRoutingViewModel _systemRouting;
        private readonly BroadcastPatchRoutingViewModel _patchRouting;

        public RoutingViewModel()
        {
            // Add in our extra View Models
            AddChildren
                (
                    _systemRouting = new SystemRoutingViewModel(),
                    _patchRouting = new BroadcastPatchRoutingViewModel(),
                    _routeApply = new EnumValueAssignerControlViewModel()
                );

            _routeApply.CurrentValueChanged += RouteApplyCurrentValueChanged;
        }

        public SystemRoutingViewModel SystemRouting
        {
            get { return _systemRouting; }
        }

        public BroadcastPatchRoutingViewModel PatchRouting
        {
            get { return _patchRouting; }
        }

        public int SelectedSetupRoutingIndex
        {
            get { return _routeApply.CurrentValue; }
            // The setter only requests a new value from the control. The getter reports whatever
            // the control's CurrentValue is, and bindings hear of a change only through
            // CurrentValueChanged.
            set { _routeApply.RequestSetValue(value); }
        }

        #region ILoadsInAssignerScope Members

        public void LoadInScope(AssignerScope assignerScope)
        {
            LoadAllScopedChildren(assignerScope);
            // The index control is bound by the single key "SelectedSetupRouting", after the child
            // panels have been loaded.
            assignerScope.BuildAssignerControl(_routeApply, "SelectedSetupRouting");
        }

        #endregion

        private void RouteApplyCurrentValueChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("SelectedSetupRoutingIndex");
        }
    }
}
