/*
 * Forwards removed routes to a query session: ConnectDevice unwraps the Route from each
 * ToolbarLayoutPaneEditor in a run and passes the list to the session's DetachBookmark.
 * ResourceListPaneEditor creates one of those wrappers for every RouteUnmade event. The method
 * returns false, and because ListDomain is false the batch's auto-update flag never causes it to
 * be skipped.
 */
namespace RoutingEngine.ClientServices
{
    using System;
    using System.Collections.Generic;
    using PRIRORA.RoutingEngine;

    /// <summary>
    /// A <see cref="SolutionOptionsPaneEditor"/> that processes <see cref="Route"/> removal.
    /// </summary>
    internal sealed class ImageDesignerPaneEditor : SolutionOptionsPaneEditor
    {
        public ImageDesignerPaneEditor()
        {
        }

        public override bool ListDomain
        {
            get { return false; }
        }

        public override bool SplitFunction(Type type)
        {
            return type == typeof(ToolbarLayoutPaneEditor);
        }

        public override bool ConnectDevice(IEnumerable<object> modifications, OptionsSetPaneEditor session)
        {
            var routes = new List<Route>();
            foreach (var update in modifications)
            {
                var routeChanged = update as ToolbarLayoutPaneEditor;
                if (routeChanged != null)
                {
                    routes.Add(routeChanged.Route);
                }
            }

            session.DetachBookmark(routes);
            return false;
        }

        /// <summary>
        /// Its exact runtime type lets ResourceListPaneEditor group unmade routes into their own
        /// runs and match them through SplitFunction.
        /// </summary>
        public class ToolbarLayoutPaneEditor
        {
            private readonly Route route;

            public ToolbarLayoutPaneEditor(Route route)
            {
                this.route = route;
            }

            public Route Route
            {
                get { return this.route; }
            }
        }
    }
}
