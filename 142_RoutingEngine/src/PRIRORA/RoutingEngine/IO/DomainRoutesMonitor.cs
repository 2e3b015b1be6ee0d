/*
 * Links one addressed routable to the routes in its address's domain. Each BroadcastRoutes call
 * reads those routes from the route database and raises RoutesChanged with the routable. It does
 * no change detection.
 */
using System;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.RoutingEngine.IO
{
    public sealed class DomainRoutesMonitor<TRoutable> where TRoutable : class, IRoutable
    {
        private readonly AddressedRoutable<TRoutable> addressedRoutable;

        public DomainRoutesMonitor(AddressedRoutable<TRoutable> addressedRoutable)
        {
            this.addressedRoutable = addressedRoutable;
        }

        public TRoutable Routable => addressedRoutable.Routable;

        public Address Address => addressedRoutable.Address;

        public void BroadcastRoutes()
        {
            OnRoutesChanged(
                new RoutesEventArgs<TRoutable>(Routable, RouteDatabase.Instance.GetRoutesWithinDomain(Address)));
        }

        public event EventHandler<RoutesEventArgs<TRoutable>> RoutesChanged;

        private void OnRoutesChanged(RoutesEventArgs<TRoutable> e)
        {
            // Copying the delegate to a local first means a handler removed after the null check
            // cannot cause a null invocation.
            EventHandler<RoutesEventArgs<TRoutable>> routesChanged = RoutesChanged;
            if (routesChanged != null)
            {
                routesChanged(this, e);
            }
        }
    }
}
