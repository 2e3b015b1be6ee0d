/*
 * Groups a strip's routing view. It has two LED controls for showing input/output and insert
 * routes, a scroll position for the route list, and two route-point selection view models. Loading
 * first passes the scope to the scoped children, then binds the three direct controls by name.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Channel
{
    public class StripRouting : ContainerViewModel, ILoadsInAssignerScope
    {
        public StripRouting()
        {
            AddChildren(
                ShowInputOutputRoutes = new LedAssignerControlViewModel(),
                ShowInsertRoutes = new LedAssignerControlViewModel(),
                ListScrollPosition = new RealAssignerControlViewModel(),
                InputOutputRoutePointSelection = new InputOutputRoutePointSelectionsViewModel(),
                InsertRoutePointSelectionsViewModel = new InsertRoutePointSelectionsViewModel());
        }

        public LedAssignerControlViewModel ShowInputOutputRoutes { get; private set; }

        public LedAssignerControlViewModel ShowInsertRoutes{ get; private set; }

        public RealAssignerControlViewModel ListScrollPosition { get; private set; }

        public InputOutputRoutePointSelectionsViewModel InputOutputRoutePointSelection { get; private set; }

        public InsertRoutePointSelectionsViewModel InsertRoutePointSelectionsViewModel { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Runs before the direct controls are built, so the child selection view models are
            // loaded into this scope first.
            LoadAllScopedChildren(assignerScope);

            // The scroll position is bound under "RoutesListScrollPosition" rather than its
            // property name.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                {ShowInputOutputRoutes, "ShowInputOutputRoutes"},
                {ShowInsertRoutes, "ShowInsertRoutes"},
                {ListScrollPosition, "RoutesListScrollPosition"},
            });
        }
    }
}
