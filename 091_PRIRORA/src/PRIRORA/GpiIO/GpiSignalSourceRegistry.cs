using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.GpiIO
{
    /// <summary>
    /// Registry class for GPI signal sources. Allows GPI sources to be registered/derigistered, and allows
    /// objects to browse the registry for sources.
    /// </summary>
    public sealed class GpiSignalSourceRegistry
    {
        /// <summary>
        /// Static and not thread-safe: concurrent calls to RequestNewUid can return the same value.
        /// </summary>
        private static int _nextUid;

        /// <summary>
        /// Event raised when the aggregate set of states changes within the registry.
        /// </summary>
        public event EventHandler<GpiStatesListValueEventArgs> StatesChanged;

        private readonly Dictionary<int, GpiSignalSource> _sources =
            new Dictionary<int, GpiSignalSource>();

        /// <summary>
        /// Keyed by source UID; holds the last states reported by each source, one entry per
        /// source.
        /// </summary>
        private readonly Dictionary<int, GpiStatesEventArgs> _latestStates =
            new Dictionary<int, GpiStatesEventArgs>();

        private static readonly Lazy<GpiSignalSourceRegistry> _instance = new Lazy<GpiSignalSourceRegistry>();
        /// <summary>
        /// Global singleton instance of the registry.
        /// </summary>
        public static GpiSignalSourceRegistry Instance
        {
            get { return _instance.Value; }
        }

        /// <summary>
        /// Creates a new UID.
        /// </summary>
        /// <returns></returns>
        public int RequestNewUid()
        {
            // Post-increment: the first UID handed out is 0, then 1, 2 and so on.
            return _nextUid++;
        }

        /// <summary>
        /// Registers a GPI source into the registry.
        /// </summary>
        /// <param name="source"></param>
        public void Register(GpiSignalSource source)
        {
            PriroraAssert.Assert(source != null);

            var uid = source.Uid;

            // The duplicate check and the add share one lock so two sources with the same UID
            // cannot both be registered.
            lock (this._sources)
            {
                if (this._sources.ContainsKey(uid))
                    throw new ArgumentException("GPI source UID already registered", "source");

                this._sources.Add(uid, source);

                // Subscribed only after the add succeeds, so a rejected duplicate is never
                // subscribed.
                source.StatesChanged += this.OnSourceStatesChanged;
            }
        }

        /// <summary>
        /// Unregisters a GPI source from the registry.
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public bool Deregister(int uid)
        {
            lock (this._sources)
            {
                // Returns false for an unknown UID rather than throwing.
                if (!this._sources.ContainsKey(uid))
                    return false;

                var source = this._sources[uid];

                this._sources.Remove(uid);

                source.StatesChanged -= this.OnSourceStatesChanged;

                // Stored states for this UID are dropped so they no longer appear in later
                // StatesChanged events.
                lock (this._latestStates)
                    this._latestStates.Remove(uid);

                return true;
            }
        }

        /// <summary>
        /// Looks up a GPI source with the UID.
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public GpiSignalSource Lookup(int uid)
        {
            lock (this._sources)
                return this._sources.ContainsKey(uid) ? this._sources[uid] : null;
        }

        /// <summary>
        /// Called when any GPI source changes state. Raises the StatesChanged event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnSourceStatesChanged(object sender, GpiStatesEventArgs args)
        {
            var source = sender as GpiSignalSource;
            PriroraAssert.Assert(source != null);

            // Stored before the snapshot is taken so the raised list already includes this change.
            this.StoreStates(source, args);

            var states = new List<GpiStatesEventArgs>();

            // A copy is taken under the lock so handlers can run without holding it and without
            // seeing later changes.
            lock (this._latestStates)
                states = this._latestStates.Values.ToList();

            // Copied to a local so a handler removed on another thread cannot leave a null
            // delegate between check and call.
            var statesChanged = this.StatesChanged;
            if (statesChanged != null)
                statesChanged(this, new GpiStatesListValueEventArgs(states));
        }

        /// <summary>
        /// Stores the latest states of a source.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="args"></param>
        private void StoreStates(GpiSignalSource source, GpiStatesEventArgs args)
        {
            PriroraAssert.Assert(source != null, "source != null");
            PriroraAssert.Assert(args != null, "statesEventArgs != null");
            
            var uid = source.Uid;

            lock (this._latestStates)
            {
                // Replaces the previous states for a known source; each source keeps only its
                // latest report.
                if (this._latestStates.ContainsKey(uid))
                {
                    this._latestStates[uid] = args;
                    return;
                }

                this._latestStates.Add(uid, args);
            }
        }
    }
}
