/*
 * Forwards newly made routes to a query session: ConnectDevice unwraps the Route from each
 * QueueOptionsPaneEditor in a run and passes the list to the session's IncreaseView.
 * ResourceListPaneEditor creates one of those wrappers for every RouteMade event. The method
 * returns false, and because ListDomain is false the batch's auto-update flag never causes it to
 * be skipped.
 */
namespace RoutingEngine.ClientServices
{
    using System;
    using System.Collections.Generic;
    using PRIRORA.RoutingEngine;

    /// <summary>
    /// A <see cref="SolutionOptionsPaneEditor"/> that processes <see cref="Route"/> update.
    /// </summary>
    internal sealed class SolutionSetPaneEditor : SolutionOptionsPaneEditor
    {
        public SolutionSetPaneEditor()
        {
        }

        public override bool ListDomain
        {
            get { return false; }
        }

        public override bool SplitFunction(Type type)
        {
            return type == typeof(QueueOptionsPaneEditor);
        }

        public override bool ConnectDevice(IEnumerable<object> modifications, OptionsSetPaneEditor session)
        {
            var routes = new List<Route>();
            foreach (var update in modifications)
            {
                var routeChanged = update as QueueOptionsPaneEditor;
                if (routeChanged != null)
                {
                    routes.Add(routeChanged.Route);
                }
            }

            session.IncreaseView(routes);
            return false;
        }

        /// <summary>
        /// Its exact runtime type keeps made routes in runs of their own, apart from unmade ones,
        /// when ResourceListPaneEditor matches runs through SplitFunction.
        /// </summary>
        public class QueueOptionsPaneEditor
        {
            private readonly Route route;

            public QueueOptionsPaneEditor(Route route)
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
