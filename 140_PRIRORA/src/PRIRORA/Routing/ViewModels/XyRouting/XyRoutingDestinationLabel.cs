/*
 * A header label for a group of grid cells that reports whether any of them has a route made or
 * pending. It subscribes to each destination's ToggleRequested event. RouteMadeOrPending is
 * recomputed only at construction and when that event fires, and ToString returns the label text.
 */
using System;
using System.Linq;

namespace PRIRORA.Routing.ViewModels.XyRouting
{
    public class XyRoutingDestinationLabel
    {
        /// <summary>
        /// The caller's array is kept as is, not copied.
        /// </summary>
        private readonly XyRoutingDestination[] routingDestinations;
        public XyRoutingDestinationLabel(string label, XyRoutingDestination[] routingDestinations)
        {
            Label = label;
            this.routingDestinations = routingDestinations;
            SubscribeToDestinations();
            UpdateRouteMadeOrPending();
        }

        string label;
        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
            }
        }

        bool routeMadeOrPending;
        public bool RouteMadeOrPending
        {
            get
            {
                return routeMadeOrPending;
            }
            private set
            {
                routeMadeOrPending = value;
            }
        }

        private void SubscribeToDestinations()
        {
            foreach (var routingDestination in routingDestinations)
                routingDestination.ToggleRequested += OnToggleRequested;
        }

        void OnToggleRequested(object sender, EventArgs e)
        {
            UpdateRouteMadeOrPending();
        }

        void UpdateRouteMadeOrPending()
        {
            // The condition reduces to routed or requested. One unrouted cell with a pending
            // request makes it true, while no routed and no requested cells make it false.
            if (routingDestinations.Any(x => x.RoutingQueryResult.SubjectIsRouted || (x.IsChangeRequested && !x.RoutingQueryResult.SubjectIsRouted)))
                RouteMadeOrPending = true;
            else
                RouteMadeOrPending = false;
        }

        public override string ToString()
        {
            return Label;
        }
    }
}
