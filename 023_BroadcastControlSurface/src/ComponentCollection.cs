/*
 * Tracks the last reported PSU status for each power distribution card and PSU on the local tiles,
 * and separately for each remote tile, and reports changes. DeployAddin takes a tile power event
 * and picks the state group: a fixed card slot for local tiles, or a per-tile entry for remote
 * tiles. It then updates the PSU's stored status and, only on a change, traces and posts status
 * bar messages. For local tiles it also drives the per-PSU bad or good indicator, combining the
 * status of both cards at that PSU index.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Globalization;

using PRIRORA.FrontPanel.Shared;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.RalneRen.Platform.PowerStatus;
using PRIRORA.USBTiles.Broadcast;

using PRIRORA.AssignerLib.Adaptors;

using PRIRORA.StatusBarLib;

#endregion

namespace BroadcastControlSurface
{
    /// <summary>
    /// Tracks the PSU status reported by local and remote tiles.
    /// </summary>
    class ComponentCollection : PowerStatusManager
    {
        #region Private members

        /// <summary>
        /// Used both as the number of local distribution cards and as the number of PSUs per group,
        /// so each group holds two PSUs (index 0 is designated A and 1 is B).
        /// </summary>
        private const int IndexCount = 2;

        /// <summary>
        /// One group per local distribution card, indexed directly by the event's card index; it is
        /// filled in the constructor and never resized.
        /// </summary>
        private readonly List<PsuStateGroup> m_powerDistributionCards = new List<PsuStateGroup>(IndexCount);

        /// <summary>
        /// Keyed by tile id and filled lazily on the first event from each remote tile; entries are
        /// never removed here.
        /// </summary>
        private readonly Dictionary<int, PsuStateGroup> m_remoteTiles = new Dictionary<int, PsuStateGroup>();

        /// <summary>
        /// Guards only the lookup and insert on m_remoteTiles; it is not held while a group's PSU
        /// state is read or changed.
        /// </summary>
        private readonly object m_remoteTilesLock = new object();

        #endregion

        #region Constructors and destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentCollection"/> class.
        /// </summary>
        public ComponentCollection() : base(false, null)
        {
            // Pre-creating both card groups lets DeployAddin index m_powerDistributionCards
            // without any further existence checks.
            for (int index = 0; index < IndexCount; ++index)
            {
                m_powerDistributionCards.Add(new PsuStateGroup());
            }
        }

        #endregion

        /// <summary>
        /// Called when a tile service sends us a PSU power event.
        /// </summary>
        /// <remarks>
        /// Events with an unsupported distribution card or PSU index are ignored.
        /// If status is bad we indicate PSU bad for a local tile.
        /// If status is good we indicate PSU good for a local tile only when no distribution card reports a bad PSU at that index.
        /// </remarks>
        public void DeployAddin(object sender, EventArgs e)
        {
            TilePowerEventArgs args = e as TilePowerEventArgs;

            // Events of any other EventArgs type are silently dropped.
            if (args == null)
            {
                return;
            }

            int powerDistributionCardIndex = args.PowerDistributionCardIndex;
            int psuIndex                   = args.PsuIndex;
            PsuStatus psuStatus            = args.PsuStatus;
            int tileId                     = args.TileConfig.Id;

            bool local = ConsoleHardwareConfigStore.TileIdIsLocal(tileId);

            PsuStateGroup stateGroup;
            if (local)
            {
                // For a local tile, card index 0 or 1 selects a card slot and higher values are
                // traced and dropped; remote tiles use one group per tile regardless of card
                // index.
                if (powerDistributionCardIndex < IndexCount)
                {
                    stateGroup = m_powerDistributionCards[powerDistributionCardIndex];
                }
                else
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "HandleTilePowerEvent received unsupported distribution card index: {0}.", (object)powerDistributionCardIndex);
                    return;
                }
            }
            else
            {
                lock (m_remoteTilesLock)
                {
                    // The group is registered before the PSU index is checked, so a remote tile's
                    // entry is created even if this event is then rejected.
                    if (!m_remoteTiles.TryGetValue(tileId, out stateGroup))
                    {
                        // We haven't gotten a power event from this tile yet, so create a new group of queues to track its PSU states.
                        stateGroup = new PsuStateGroup();
                        m_remoteTiles[tileId] = stateGroup;
                    }
                }
            }

            if (psuIndex >= IndexCount)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "HandleTilePowerEvent received unsupported PSU index: {0}.", psuIndex);
                return;
            }

            PsuState psuState = stateGroup.Psus[psuIndex];

            // A repeated status is a no-op, so duplicate events produce no trace, message or
            // indicator change.
            if (psuState.Status != psuStatus)
            {
                PsuStatus oldPsuStatus = psuState.Status;

                // Update power status table...
                psuState.Status = psuStatus;

                string text = ConsoleHardwareConfigStore.GetTileNameFromTileId(tileId);
                // Falls back to the id in four-digit hex, e.g. tile id 26 becomes "0x001a".
                if (string.IsNullOrEmpty(text))
                {
                    text = $"0x{tileId:x4}";
                }

                string powerDistributionCard = powerDistributionCardIndex.ToString(CultureInfo.InvariantCulture);
                string psuDesignator         = psuIndex == 0 ? "A" : "B";

                switch (psuState.Status)
                {
                    case PsuStatus.Failure:
                        {
                            string traceString = string.Format("{0} (0x{1:x4}) reports PDC {2} PSU {3} Failure!", text, tileId, powerDistributionCard, psuDesignator);
                            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, traceString);
                            StatusBar.SendMessage(new ErrorMsgEventArgs(string.Format("{0} reports PDC {1} PSU {2} Failure!", text, powerDistributionCard, psuDesignator), MsgAssignerArgs.StatusMessageDuration.Long));
                        
                            if (local)
                            {
                                // The indicator is chosen by PSU index only, so a failure of PSU A
                                // on either card marks the shared PSU A indicator bad.
                                PsuStatusAssignerFunctions[psuIndex].IndicatePsuBad();
                            }                            

                            break;
                        }

                    case PsuStatus.Good:
                        {
                            string traceString = string.Format("{0} 0x{1:x4} reports PDC {2} PSU {3} Good.", text, tileId, powerDistributionCard, psuDesignator);
                            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, traceString);

                            // Moving from Unknown to Good, as on the first report after startup,
                            // is traced but not posted to the status bar.
                            if (oldPsuStatus != PsuStatus.Unknown)
                            {
                                StatusBar.SendMessage(new StatusMsgEventArgs(string.Format("{0} reports PDC {1} PSU {2} Good.", text, powerDistributionCard, psuDesignator), MsgAssignerArgs.StatusMessageDuration.Long));
                            }

                            if (local)
                            {
                                // Unknown counts as good here. For example, if card 0 PSU A is
                                // Failure and card 1 PSU A reports Good, allPsusGood ends false
                                // and the A indicator stays bad until card 0 PSU A also reports
                                // Good. Remote tiles never take part in this check.
                                bool allPsusGood = true;
                                foreach (PsuStateGroup check in m_powerDistributionCards)
                                {
                                    switch (check.Psus[psuIndex].Status)
                                    {
                                        case PsuStatus.Unknown:
                                        case PsuStatus.Good:
                                            break;

                                        default:
                                            allPsusGood = false;
                                            break;
                                    }
                                }

                                if (allPsusGood)
                                {
                                    PsuStatusAssignerFunctions[psuIndex].IndicatePsuGood();
                                }
                            }

                            break;
                        }
                }
            }
        }

        #region Nested classes

        /// <summary>
        /// Holds a single PSU's last reported status; it starts as Unknown.
        /// </summary>
        private class PsuState
        {
            private PsuStatus m_status;

            public PsuState()
            {
                Status = PsuStatus.Unknown;
            }

            public PsuStatus Status
            {
                get
                {
                    return m_status;
                }

                set
                {
                    m_status = value;
                }
            }
        }

        /// <summary>
        /// Holds IndexCount PsuState entries, one per PSU index, created up front so Psus[psuIndex]
        /// is valid for any index below IndexCount.
        /// </summary>
        private class PsuStateGroup
        {
            private readonly List<PsuState> m_psus = new List<PsuState>(ComponentCollection.IndexCount);

            public PsuStateGroup()
            {
                for (int index = 0; index < ComponentCollection.IndexCount; ++index)
                {
                    m_psus.Add(new PsuState());
                }
            }

            public List<PsuState> Psus
            {
                get
                {
                    return m_psus;
                }
            }
        }

        #endregion
    }
}
