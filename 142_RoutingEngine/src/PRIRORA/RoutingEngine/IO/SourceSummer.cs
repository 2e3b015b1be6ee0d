using System;
using System.Collections.Generic;

namespace PRIRORA.RoutingEngine.IO
{
    /// <summary>
    /// Collects the source legs routed to the legs of one destination: each activity a routed
    /// source generates is raised as <see cref="DetectedActivity"/> once per route it feeds, with
    /// that route's source and destination legs.
    /// </summary>
    public class SourceSummer<TSource, TArgs> : IDisposable
        where TSource : class, ITriggerSignalSource<TArgs>
        where TArgs : EventArgs
    {
        private readonly object routesLock = new object();

        // Each route is a (source leg, destination leg) pair.
        private readonly List<KeyValuePair<RoutableLeg<TSource>, int>> routes =
            new List<KeyValuePair<RoutableLeg<TSource>, int>>();

        public event EventHandler<LegActivityEventArgs<TArgs>> DetectedActivity;

        /// <summary>Routes a source leg to a destination leg; false if that route is already made.</summary>
        public bool AddSource(RoutableLeg<TSource> sourceLeg, int destLeg)
        {
            var route = new KeyValuePair<RoutableLeg<TSource>, int>(sourceLeg, destLeg);
            lock (routesLock)
            {
                if (routes.Contains(route))
                {
                    return false;
                }

                // One subscription per source, however many of its legs are routed here.
                if (!routes.Exists(r => r.Key.Routable == sourceLeg.Routable))
                {
                    sourceLeg.Routable.GeneratedActivity += OnGeneratedActivity;
                }

                routes.Add(route);
                return true;
            }
        }

        /// <summary>Unroutes a source leg from a destination leg; false if that route is not made.</summary>
        public bool RemoveSource(RoutableLeg<TSource> sourceLeg, int destLeg)
        {
            lock (routesLock)
            {
                if (!routes.Remove(new KeyValuePair<RoutableLeg<TSource>, int>(sourceLeg, destLeg)))
                {
                    return false;
                }

                if (!routes.Exists(r => r.Key.Routable == sourceLeg.Routable))
                {
                    sourceLeg.Routable.GeneratedActivity -= OnGeneratedActivity;
                }

                return true;
            }
        }

        private void OnGeneratedActivity(object sender, TArgs activity)
        {
            KeyValuePair<RoutableLeg<TSource>, int>[] fed;
            lock (routesLock)
            {
                fed = routes.FindAll(r => ReferenceEquals(r.Key.Routable, sender)).ToArray();
            }

            // Raised outside the lock, so a handler may add or remove routes.
            foreach (var route in fed)
            {
                DetectedActivity?.Invoke(this, new LegActivityEventArgs<TArgs>(route.Key.Leg, route.Value, activity));
            }
        }

        /// <summary>Unroutes every source, so none of them reaches this summer any more.</summary>
        public void Dispose()
        {
            lock (routesLock)
            {
                foreach (var route in routes)
                {
                    route.Key.Routable.GeneratedActivity -= OnGeneratedActivity;
                }

                routes.Clear();
            }
        }
    }
}
