/*
 * Keeps the last reported status of every power supply on the tiles' power distribution cards and
 * reports each change to the trace log and the status bar. Each tile power event first picks a
 * card record: local tiles share a fixed list of two cards chosen by card index, while each remote
 * tile gets one record keyed by its tile id, created the first time it reports. The event's PSU
 * index then picks a supply on that card, and only a status that differs from the stored one
 * produces any output. For local tiles, changes also drive the PSU indicator for that position in
 * PsuStatusAssignerFunctions: Bad sets it straight away, and Good clears it only when every local
 * card agrees.
 */
using System.Collections.Generic;
using PRIRORA.RalneRen.Platform.PowerStatus;
using PRIRORA.NetworkTypes;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.USBTiles.Broadcast;
using PRIRORA.StatusBarLib;
using System.Globalization;

namespace BroadcastControlSurface
{
    class BroadcastPowerStatusManager : PowerStatusManager
    {
        /// <summary>
        /// Sets the number of cards in the local list and the number of supplies on every card, so
        /// valid card and PSU indexes are 0 and 1.
        /// </summary>
        private const int PsusPerTile = 2;

        /// <summary>
        /// Filled with exactly PsusPerTile cards by the constructor and never resized, so the
        /// bounds check on the card index is the only guard needed before indexing.
        /// </summary>
        private readonly List<PowerDistributionCardStatus> localCards = new List<PowerDistributionCardStatus>(PsusPerTile);

        /// <summary>
        /// One record per distinct remote tile id, whatever card index the event carries. Entries
        /// are added and never removed.
        /// </summary>
        private readonly Dictionary<int, PowerDistributionCardStatus> remoteCards = new Dictionary<int, PowerDistributionCardStatus>();

        /// <summary>
        /// Held only around the lookup-or-create step on remoteCards.
        /// </summary>
        private readonly object remoteCardsLock = new object();

        /// <summary>
        /// Every local card starts with all its supplies Unknown. As a result, the first real
        /// report for a supply always counts as a change.
        /// </summary>
        public BroadcastPowerStatusManager()
            : base(false, null)
        {
            for (var i = 0; i < PsusPerTile; i++)
            {
                localCards.Add(new PowerDistributionCardStatus());
            }
        }

        public void HandleTilePowerEvent(object sender, System.EventArgs e)
        {
            // Events of any other argument type are ignored without a trace.
            var eventArgs = e as TilePowerEventArgs;
            if (eventArgs == null)
            {
                return;
            }
            var cardIndex = eventArgs.PowerDistributionCardIndex;
            var psuIndex = eventArgs.PsuIndex;
            var newStatus = eventArgs.PsuStatus;
            var tileId = eventArgs.TileConfig.Id;

            var isLocal = ConsoleHardwareConfigStore.TileIdIsLocal(tileId);

            PowerDistributionCardStatus psuStatuses;
            if (isLocal)
            {
                // Local card indexes must be below localCards.Count (2). Anything larger is traced
                // as an error and dropped.
                if (cardIndex < localCards.Count)
                {
                    psuStatuses = localCards[cardIndex];
                }
                else
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "HandleTilePowerEvent received unsupported distribution card index: {0}.", cardIndex);
                    return;
                }
            }
            else
            {
                // Get the correct psuStatuses for this tile
                lock (remoteCardsLock)
                {
                    // The first event from a remote tile creates its record with both supplies
                    // Unknown. This happens before the PSU index is checked, so even an event that
                    // is then rejected leaves a record behind.
                    if (!remoteCards.TryGetValue(tileId, out psuStatuses))
                    {
                        psuStatuses = new PowerDistributionCardStatus();
                        remoteCards[tileId] = psuStatuses;
                    }
                }
            }

            // Checked for both local and remote tiles, because every card holds exactly
            // PsusPerTile supplies.
            if (psuIndex >= PsusPerTile)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "HandleTilePowerEvent received unsupported PSU index: {0}.", psuIndex);
                return;
            }

            var psuStatus = psuStatuses.PowerSupplies[psuIndex];

            // A repeat of the stored status does nothing. Statuses other than Bad and Good are
            // stored but produce no message.
            if (psuStatus.Status != newStatus)
            {
                var previousStatus = psuStatus.Status;
                psuStatus.Status = newStatus;

                var tileName = ConsoleHardwareConfigStore.GetTileNameFromTileId(tileId);
                // With no configured name, the tile id is used as four lowercase hex digits, e.g.
                // id 418 becomes "0x01a2".
                if (string.IsNullOrEmpty(tileName))
                {
                    tileName = string.Format("0x{0:x4}", tileId);
                }
                var cardText = cardIndex.ToString(CultureInfo.InvariantCulture);
                // Index 0 maps to 'A' and index 1 to 'B'. Larger indexes were rejected above.
                var psuLetter = psuIndex == 0 ? 'A' : 'B';

                switch (psuStatus.Status)
                {
                    case PsuStatus.Bad:
                    {
                        // The trace text adds the hex id in brackets, e.g. "Desk (0x01a2) reports
                        // PDC 1 PSU B Failure!". The status-bar text omits it.
                        var failureMessage = string.Format("{0} (0x{1:x4}) reports PDC {2} PSU {3} Failure!", tileName, tileId, cardText, psuLetter);

                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, failureMessage);
                        StatusBar.SendMessage(new ErrorMsgEventArgs(string.Format("{0} reports PDC {1} PSU {2} Failure!", tileName, cardText, psuLetter), MsgAssignerArgs.StatusMessageDuration.Long));

                        if (isLocal)
                        {
                            // The indicator is per PSU position, not per card, so a failure on any
                            // local card marks that position bad.
                            PsuStatusAssignerFunctions[psuIndex].IndicatePsuBad();
                        }
                    }
                        break;
                    case PsuStatus.Good:
                    {
                        var goodMessage = string.Format("{0} 0x{1:x4} reports PDC {2} PSU {3} Good.", tileName, tileId, cardText, psuLetter);

                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, goodMessage);

                        // An Unknown-to-Good change, such as the first report after startup, is
                        // only traced. A Good message reaches the status bar only as a recovery
                        // from a known state.
                        if (previousStatus != PsuStatus.Unknown)
                        {
                            StatusBar.SendMessage(new StatusMsgEventArgs(string.Format("{0} reports PDC {1} PSU {2} Good.", tileName, cardText, psuLetter), MsgAssignerArgs.StatusMessageDuration.Long));
                        }

                        if (isLocal)
                        {
                            // Checks the same PSU position on every local card. Unknown counts as
                            // good. For example, if card 0 PSU A is Good and card 1 PSU A is Bad,
                            // the indicator stays bad.
                            var allGood = true;
                            foreach (var card in this.localCards)
                            {
                                switch (card.PowerSupplies[psuIndex].Status)
                                {
                                    case PsuStatus.Good:
                                    case PsuStatus.Unknown:
                                        break;
                                    default:
                                        allGood = false;
                                        break;
                                }
                            }
                            if (allGood)
                            {
                                PsuStatusAssignerFunctions[psuIndex].IndicatePsuGood();
                            }
                        }
                    }
                        break;
                }
            }
        }

        #region Nested type: PowerSupplyState

        /// <summary>
        /// Holds one supply's status, which is Unknown until the first change is recorded.
        /// </summary>
        private class PowerSupplyState
        {
            public PowerSupplyState()
            {
                Status = PsuStatus.Unknown;
            }
            private PsuStatus status;
            public PsuStatus Status
            {
                get { return status; }
                set { status = value; }
            }
        }

        #endregion

        #region Nested type: PowerDistributionCardStatus

        /// <summary>
        /// Holds PsusPerTile supply states, indexed by PSU position.
        /// </summary>
        private class PowerDistributionCardStatus
        {
            private readonly List<PowerSupplyState> powerSupplies = new List<PowerSupplyState>(PsusPerTile);

            public PowerDistributionCardStatus()
            {
                for (var position = 0; position < PsusPerTile; position++)
                {
                    powerSupplies.Add(new PowerSupplyState());
                }
            }

            public List<PowerSupplyState> PowerSupplies
            {
                get { return powerSupplies; }
            }
        }

        #endregion
    }
}
