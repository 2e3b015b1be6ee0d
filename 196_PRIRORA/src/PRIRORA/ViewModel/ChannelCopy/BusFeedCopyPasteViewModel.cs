/*
 * Remembers a copied bus source and works out which candidate destination regularities can
 * bus-route to it, then sends copy commands when the user pastes. Setting Source rebuilds a map
 * from regularity to routability under a lock, raises BusFeedCopySourceRegularitiesChanged and
 * updates BusFeedCopyIsAvailable. PasteBusFeeds checks the target bus and the stored source, then
 * sends one BusFeedCopyCmdValueEventArgs for each distinct destination regularity that routes to
 * the target's regularity. The candidate destinations are fixed once, when the type is
 * initialized, from the options flags for dry, track and mix-minus paths.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;
using PRIRORA.UIFramework.Assigner;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.ViewModel.ChannelCopy
{
    public class BusFeedCopyPasteViewModel : AssignerControlViewModel
    {
        // List of Destinations that can contain Channel Routes
        private static readonly AssignerRegularity[] CHANNEL_ROUTING_PASTE_DESTINATIONS =
            new AssignerRegularity[]
        {
            (AssignerRegularity.ProcOutput),
            (AssignerRegularity.ProcInsert),
            (AssignerRegularity.DirectOutOut),
            (AssignerRegularity.DirectOutIns),
            (AssignerRegularity.WordClockOut),
            (AssignerRegularity.FeedFront),
            (AssignerRegularity.DelayDest),
            (AssignerRegularity.ChannelOut)
        }.
        Where(regularity => Options.Options.HasDryPaths || !AssignerRegularityHelper.IsDry(regularity)).
        Concat(Options.Options.HasTrackBusPaths ? new AssignerRegularity[] { AssignerRegularity.Track } : new AssignerRegularity[]{}).
        Concat(Options.Options.HasMixMinusPaths ? new AssignerRegularity[] { AssignerRegularity.MixMinus } : new AssignerRegularity[]{}).
        ToArray();

        /// <summary>
        /// At this point Source is null, so the map is cleared, the event fires and availability
        /// stays false.
        /// </summary>
        public BusFeedCopyPasteViewModel()
        {
            UpdateBusRouteSources();
        }

        #region BusFeedCopyIsAvailable

        /// <summary>
        /// Defaults to false until a valid source has been processed.
        /// </summary>
        private bool busFeedCopyIsAvailable;

        public bool BusFeedCopyIsAvailable
        {
            get
            {
                return busFeedCopyIsAvailable;
            }
            private set
            {
                // The guard means bindings are notified only on a real change.
                if (busFeedCopyIsAvailable == value)
                    return;

                busFeedCopyIsAvailable = value;

                OnPropertyChanged("BusFeedCopyIsAvailable");
            }
        }

        #endregion

        #region Source

        private RegularityRegularValueEventArgs source;

        public RegularityRegularValueEventArgs Source
        {
            get
            {
                return source;
            }
            internal set
            {
                // This uses the args type's Equals, which is reference identity unless the type
                // overrides it. An equal value skips both the notification and the recompute.
                if (object.Equals(source, value))
                    return;

                source = value;

                OnPropertyChanged("Source");

                // Routability is recomputed only after the Source change has been announced.
                UpdateBusRouteSources();
            }
        }

        #endregion

        /// <summary>
        /// Null means there is no usable source, whether none was set or its regularity is not a
        /// bus routing destination.
        /// </summary>
        private Dictionary<AssignerRegularity, bool> busRouteSources;
        private readonly object syncLock = new object();

        /// <summary>
        /// Does a bus route from this regularity to the copy source?
        /// </summary>
        public bool RegularityCanBusRouteToCopySource(AssignerRegularity busRouteSourceRegularity)
        {
            // This uses the same lock as UpdateBusRouteSources, so a query waits while a recompute
            // is running.
            lock (syncLock)
            {
                // A regularity missing from the candidate list gives false, the same as a
                // candidate that cannot route.
                return busRouteSources != null &&
                       busRouteSources.ContainsKey(busRouteSourceRegularity) &&
                       busRouteSources[busRouteSourceRegularity];
            }
        }

        private void UpdateBusRouteSources()
        {
            lock (syncLock)
            {
                RegularityRegularValueEventArgs copySource = Source;

                if (copySource == null)
                {
                    busRouteSources = null;
                    // The event is raised while the lock is held. C# locks are re-entrant, so a
                    // handler on the same thread can still call RegularityCanBusRouteToCopySource.
                    OnBusFeedCopySourceRegularitiesChanged();
                    BusFeedCopyIsAvailable = false;
                    return;
                }

                AssignerRegularity sourceRegularity = copySource.Regularity;

                // A source whose regularity is not a bus routing destination is treated the same
                // as having no source.
                if (!PathRegularityConfig.IsBusRoutingDest(sourceRegularity))
                {
                    busRouteSources = null;
                    OnBusFeedCopySourceRegularitiesChanged();
                    BusFeedCopyIsAvailable = false;
                    return;
                }

                // The map has one entry per candidate, true or false, depending on whether that
                // regularity routes to the source's regularity.
                busRouteSources = CHANNEL_ROUTING_PASTE_DESTINATIONS.ToDictionary(
                                                       regularity => regularity,
                                                       regularity => PathRegularityConfig.RoutesToBusRegularity(regularity, sourceRegularity));

                OnBusFeedCopySourceRegularitiesChanged();

                // Count includes every entry, whatever its value, so this is true whenever the
                // candidate list is non-empty.
                BusFeedCopyIsAvailable = busRouteSources.Values.Count > 0;
            }
        }

        /// <summary>
        /// Returns false as soon as any check fails. Returns true once the commands have been sent,
        /// even if no destination matched.
        /// </summary>
        internal bool PasteBusFeeds(IEnumerable<AssignerRegularity> destinationRegularities, RegularityRegularValueEventArgs targetBus)
        {
            if(!PathCopyPasteUtils.DescribesValidPathForCopyPaste(targetBus))
                return false;

            AssignerRegularity sourceReq = targetBus.Regularity;
            // The target bus's regularity and index become the bus end of each command.
            int sourceIndex = targetBus.Regular;

            if (!PathRegularityConfig.IsBusRoutingDest(sourceReq))
                return false;

            // Duplicates are removed, so each regularity sends at most once. For example,
            // ProcOutput, ProcOutput, FeedFront gives two entries.
            var destinationReqs = destinationRegularities.Distinct().ToArray();

            if (destinationReqs.Length == 0)
                return false;

            // This reads the flag set during the last recompute, without taking the lock.
            if(!BusFeedCopyIsAvailable)
                return false;

            RegularityRegularValueEventArgs copySource = Source;

            if(copySource == null || !PathCopyPasteUtils.DescribesValidPathForCopyPaste(copySource))
                return false;

            // Destinations are filtered against the target's regularity here, not against the
            // stored map, which was built from Source's regularity. The query is lazy and is only
            // evaluated by the foreach below.
            var cmds = destinationReqs.
                Where(regularity => PathRegularityConfig.RoutesToBusRegularity(regularity, sourceReq)).
                Select(regularity => new BusFeedCopyCmdValueEventArgs(regularity, copySource.Regularity, copySource.Regular, sourceReq, sourceIndex));

            foreach (BusFeedCopyCmdValueEventArgs valueEvent in cmds)
            {
                EventAssignerControl.Send(valueEvent);
            }

            // Also reached when the filter matched nothing and no command was sent.
            return true;
        }

        public event EventHandler BusFeedCopySourceRegularitiesChanged;
        private void OnBusFeedCopySourceRegularitiesChanged()
        {
            // The handler is copied to a local before the null check, so the call uses the
            // delegate that was checked.
            EventHandler handler = BusFeedCopySourceRegularitiesChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
