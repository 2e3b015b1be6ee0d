/*
 * Holds one track bus's select and route-in switches plus its name and path-number labels. All
 * four are bound by name in a "TrackBusDetails." extension of the caller's scope, indexed by
 * Number. ToggleRouteIn acts on the route-in switch by sending it a press.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Channel
{
    public class TrackBusDetailsViewModel :
        ContainerViewModel, ILoadsInAssignerScope
    {
        public TrackBusDetailsViewModel()
        {
            AddChildren(
                        Select = new LedSwitchAssignerControlViewModel(),
                        RouteIn = new LedSwitchAssignerControlViewModel(),

                        Name = new LabelDisplayViewModel(),
                        PathNumber = new LabelDisplayViewModel()
                        );
        }

        #region Controls
        public LedSwitchAssignerControlViewModel Select { get; private set; }

        public LedSwitchAssignerControlViewModel RouteIn { get; private set; }

        public LabelDisplayViewModel Name { get; private set; }
        public LabelDisplayViewModel PathNumber { get; private set; }
        #endregion

        public int Number { get; set; }

        #region ILoadInScope Implementation
        public void LoadInScope(
            AssignerScope assignerScope)
        {
            using (var scope = assignerScope.Extend("TrackBusDetails."))
            {
                // The index is set after extending and before building, so every control is bound
                // at this bus's Number. If Number is unset, that index is 0.
                scope.Index = Number;
                scope.BuildAssignerControls(
                    new Dictionary<IBuildsAssignerControl, string>
                        {
                            {Select, "Select"},
                            {RouteIn, "RouteIn"},
                            {Name, "Name"},
                            {PathNumber, "PathNumber"},
                        });
            }
        }
        #endregion

        public void ToggleRouteIn()
        {
            // Sends a press rather than setting an explicit on or off state.
            RouteIn.SendPress();
        }
    }
}
