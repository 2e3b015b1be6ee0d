/*
 * Tracks a boolean state for each PSU (Main, Backup) of each DSP redundancy rank, fed by messages
 * that DspConnections routes to the handler registered under 85. Each message carries two
 * booleans, read in order as the left and right PSU and stored as the Main and Backup entries of
 * the DSP rank the message resolves to. A report that differs from the stored value updates the
 * table and raises DspPsuStatusChanged with a DspPsuStatus. Every report is logged, changed or
 * not, using the trace text helpers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using AudioEngine;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// One PSU report: which DSP, which PSU and whether that PSU is OK; State is settable, the
    /// ranks are fixed at construction.
    /// </summary>
    public class DspPsuStatus
    {
        public DspPsuStatus(RedundancyRank dspRedundencyRank, RedundancyRank psuRedundancyRank, bool state)
        {
            DspRedundencyRank = dspRedundencyRank;
            PsuRedundancyRank = psuRedundancyRank;
            State = state;
        }

        public RedundancyRank DspRedundencyRank { get; private set; }
        public RedundancyRank PsuRedundancyRank { get; private set; }
        public bool State { get; set; }
    }

    public class DspPsuStatusEventArgs : EventArgs
    {
        public DspPsuStatusEventArgs(DspPsuStatus dspPsuStatus)
        {
            DspPsuStatus = dspPsuStatus;
        }
        public DspPsuStatus DspPsuStatus { get; private set; }
    }

    public class DspPsuStatusMessageHandler
    {
        /// <summary>
        /// Fixes the inner dictionary keys: every DSP entry gets exactly these two PSU ranks.
        /// </summary>
        public static readonly RedundancyRank[] PsuRedundancyRanks = new[] {RedundancyRank.Main, RedundancyRank.Backup};
        private static readonly SeverityTraceSource logger = new SeverityTraceSource("DspPsuStatusMessageHandler", SourceLevels.Information);
        /// <summary>
        /// Outer key is the DSP rank, inner key the PSU rank; all entries start false, so a first
        /// report of true raises an event and a first report of false does not.
        /// </summary>
        private readonly Dictionary<RedundancyRank, Dictionary<RedundancyRank, bool>> dspPsuStates;

        public DspPsuStatusMessageHandler(DspConnections dspConnections)
        {
            // Only ranks listed in RedundancyRanksWithConnections when this runs get entries;
            // SetDspPsuState indexes directly, so a report for any other DSP rank throws
            // KeyNotFoundException.
            dspPsuStates = new Dictionary<RedundancyRank, Dictionary<RedundancyRank, bool>>(dspConnections.RedundancyRanksWithConnections.Count());
            foreach (RedundancyRank dspRank in dspConnections.RedundancyRanksWithConnections)
            {
                dspPsuStates[dspRank] = new Dictionary<RedundancyRank, bool>(PsuRedundancyRanks.Length);
                foreach (RedundancyRank psuRank in PsuRedundancyRanks)
                {
                    dspPsuStates[dspRank][psuRank] = false;
                }
            }
            dspConnections.RegisterHandler(85, new Connection.StubInfo(HandlePmbusStatusMessage));
        }

        /// <summary>
        /// A public delegate field rather than an event, so callers can also assign or invoke it
        /// directly.
        /// </summary>
        public EventHandler<DspPsuStatusEventArgs> DspPsuStatusChanged;

        public void OnDspPsuStatesChanged(DspPsuStatus psuStatus)
        {
            // Copying to a local first means an unsubscribe on another thread between the null
            // check and the call cannot leave a null delegate to invoke.
            EventHandler<DspPsuStatusEventArgs> temp = DspPsuStatusChanged;
            if (temp != null)
            {
                temp(this, new DspPsuStatusEventArgs(psuStatus));
            }
        }

        private void HandlePmbusStatusMessage(RxMessage payload)
        {
            // Read order matters: the first boolean is the left PSU (stored as Main), the second
            // the right PSU (stored as Backup).
            bool leftPsuOk = payload.ReadBool();
            bool rightPsuOk = payload.ReadBool();

            SetDspPsuState(payload.ResolveMenuItem.DspRedundancyRank, RedundancyRank.Main, leftPsuOk);
            SetDspPsuState(payload.ResolveMenuItem.DspRedundancyRank, RedundancyRank.Backup, rightPsuOk);

            // Logged for both PSUs on every message, whether or not SetDspPsuState raised an
            // event.
            logger.TraceEvent(TraceEventType.Information, 0, "HandlePmbusStatusMessage - Dsp Psu Status - " + TraceMessageBuilder(payload.ResolveMenuItem.DspRedundancyRank, RedundancyRank.Main, leftPsuOk));
            logger.TraceEvent(TraceEventType.Information, 0, "HandlePmbusStatusMessage - Dsp Psu Status - " + TraceMessageBuilder(payload.ResolveMenuItem.DspRedundancyRank, RedundancyRank.Backup, rightPsuOk));
        }

        /// <summary>
        /// Records the reported PSU state and raises DspPsuStatusChanged when it differs from the stored one.
        /// </summary>
        /// <param name="dspRank">Redundancy rank of the DSP reporting.</param>
        /// <param name="psuRank">Redundancy rank of the PSU reporting.</param>
        /// <param name="state">State being reported.</param>
        private void SetDspPsuState(RedundancyRank dspRank, RedundancyRank psuRank, bool state)
        {
            if (state != dspPsuStates[dspRank][psuRank])
            {
                dspPsuStates[dspRank][psuRank] = state;
                OnDspPsuStatesChanged(new DspPsuStatus(dspRank, psuRank, state));
            }
        }

        public static string GetRedundancyRankName(RedundancyRank rank)
        {
            // Returns the enum member name; Enum.GetName gives null for a value with no named
            // member, which StringBuilder.Append then adds as nothing.
            return Enum.GetName(typeof(RedundancyRank), rank);
        }

        /// <summary>
        /// Example: Main DSP, Backup PSU, false gives "Main Dsp, Backup Psu: False".
        /// </summary>
        public static string TraceMessageBuilder(RedundancyRank dspRank, RedundancyRank psuRank, bool status)
        {
            StringBuilder buf = new StringBuilder();
            buf.Append(GetRedundancyRankName(dspRank));
            buf.Append(" Dsp, ");
            buf.Append(GetRedundancyRankName(psuRank));
            buf.Append(" Psu: ");
            buf.Append(status.ToString());
            return buf.ToString();
        }

        public static string TraceMessageBuilder(DspPsuStatus psuStatus)
        {
            return TraceMessageBuilder(psuStatus.DspRedundencyRank, psuStatus.PsuRedundancyRank, psuStatus.State);
        }

    }
}
