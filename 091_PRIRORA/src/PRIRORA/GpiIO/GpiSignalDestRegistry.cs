/*
 * A lazily created singleton tracks GpiSignalDest instances by uid and caches each one's most
 * recent state change. A destination takes a uid from RequestNewUid, and Register then subscribes
 * CopyActivity to its StatesChanged event. Deregister undoes both steps and drops that
 * destination's cached states. Each reported change overwrites that uid's cache entry. The
 * registry then raises its own StatesChanged with the latest args of every registered destination
 * that has reported.
 */
namespace PRIRORA.GpiIO
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using PRIRORA.NetworkTypes;
    using PRIRORA.NetworkTypes.GpioLib;
    using PRIRORA.UtilsLib;

    public sealed class GpiSignalDestRegistry
    {
        private static int lastUid = 0;

        private readonly Dictionary<int, GpiSignalDest> dests = new Dictionary<int, GpiSignalDest>();

        private readonly Dictionary<int, GpoStatesEventArgs> statesArgs = new Dictionary<int, GpoStatesEventArgs>();

        private readonly static Lazy<GpiSignalDestRegistry> lazy =
            new Lazy<GpiSignalDestRegistry>();

        public static GpiSignalDestRegistry Instance { get { return lazy.Value; } }

        private EventHandler<GpoStatesListValueEventArgs> StatesChangedEventHandler;

        public event EventHandler<GpoStatesListValueEventArgs> StatesChanged
        {
            add { StatesChangedEventHandler += value; }
            remove { StatesChangedEventHandler -= value; }
        }

        public int RequestNewUid()
        {
            // Returns the counter and then increments it, so uids run 0, 1, 2 and are not handed
            // out again after Deregister.
            return lastUid++;
        }

        public void Register(GpiSignalDest dest)
        {
            PriroraAssert.Assert(dest != null);
            int uid = dest.Uid;

            lock (dests)
            {
                // A duplicate uid throws before anything is added or subscribed, leaving the first
                // registration intact.
                if (dests.ContainsKey(uid))
                    throw new ArgumentException("GPI dest UID already registered", "dest");

                dests.Add(uid, dest);
                dest.StatesChanged += CopyActivity;
            }
        }

        public bool Deregister(int uid)
        {
            lock (dests)
            {
                if (!dests.ContainsKey(uid))
                    return false;

                var value = dests[uid];
                dests.Remove(uid);
                // Unsubscribing stops the removed destination from writing back into the cache
                // once its entry is removed below.
                value.StatesChanged -= CopyActivity;

                lock (statesArgs)
                {
                    statesArgs.Remove(uid);
                }

                return true;

            }
        }

        public GpiSignalDest Lookup(int uid)
        {
            lock (dests)
            {
                // An unknown uid gives null rather than throwing.
                return dests.ContainsKey(uid) ? dests[uid] : null;
            }
        }

        private void CopyActivity(object sender, GpoStatesEventArgs e)
        {
            var dest = sender as GpiSignalDest;
            PriroraAssert.Assert(dest != null);

            List<GpoStatesEventArgs> snapshot;
            lock (statesArgs)
            {
                BuildStats(dest, e);
                // Copying the values under the lock gives handlers a list that later updates
                // cannot change.
                snapshot = statesArgs.Values.ToList();
            }

            // The event is raised after the lock is released, so handlers never run while
            // statesArgs is held.
            if (StatesChangedEventHandler != null)
                StatesChangedEventHandler(this, new GpoStatesListValueEventArgs(snapshot));
        }

        private void BuildStats(GpiSignalDest dest, GpoStatesEventArgs e)
        {
            PriroraAssert.Assert(dest != null, "dest != null");
            PriroraAssert.Assert(e != null, "statesEventArgs != null");

            int uid = dest.Uid;

            // Deregister removes the entry, so a deregistered destination's last states leave
            // later snapshots.
            if (statesArgs.ContainsKey(uid))
            {
                // Only the latest args per uid are kept; earlier ones are overwritten.
                statesArgs[uid] = e;
            }
            else
            {
                statesArgs.Add(uid, e);
            }
        }
    }
}
