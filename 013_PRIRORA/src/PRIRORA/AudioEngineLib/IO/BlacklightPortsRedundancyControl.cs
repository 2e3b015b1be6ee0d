using AudioEngine;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

// ReSharper disable once CheckNamespace
namespace PRIRORA.AudioEngineLib.IO
{
    /// <summary>
    /// Bridges a RedundancyController and the DSP cards: it relays per-port redundancy reports from
    /// the hardware and sends back a single global on/off redundancy state.
    /// </summary>
    public sealed class BlacklightPortsRedundancyControl : IAppliesRedundancyToHardware
    {
        private const int RedundantPortsStatusMessageId = 90;
        private const int SetRedundancyStateMessageId = 33;

        readonly DspConnections dspConnections;
        RedundancyController redundancyController;
        readonly int numSettableStates;
        readonly int numReportedStatuses;
        readonly object hardwareStatusesLock = new object();
        /// <summary>
        /// Starts empty, not null, so a resend before any state has been applied only logs an error
        /// and sends nothing.
        /// </summary>
        bool[] redundantStates = new bool[] { };




        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dspConnections">Connections to DSP cards.</param>
        /// <param name="numSettableStates">Number of settable redundancy states.</param>
        /// <param name="numReportedStatuses">Number of reportable redundancy states.</param>
        public BlacklightPortsRedundancyControl(DspConnections dspConnections,
                                                int numSettableStates,
                                                int numReportedStatuses)
        {
            this.dspConnections = dspConnections;
            this.numSettableStates = numSettableStates;
            this.numReportedStatuses = numReportedStatuses;

            // Register for messages
            dspConnections.RegisterHandler(RedundantPortsStatusMessageId, ProcessRedundancyState);
        }
    



        private static readonly SeverityTraceSource traceSource =
            new SeverityTraceSource("BlacklightPortsRedundancyControl");

        #region IAppliesRedundancyToHardware interface

        /// <returns>The <see cref="RedundancyController"/> currently driving this hardware subsystem.</returns>
        public RedundancyController RedundancyController
        {
            get
            {
                return redundancyController;
            }

            set
            {
                // The controller can be attached only once; a second assignment or a null value
                // fails the asserts.
                PriroraAssert.Assert(value != null, "value != null");
                PriroraAssert.Assert(redundancyController == null, "m_redundancyController == null");

                redundancyController = value;
                // Back-links the controller to this object so that it can push states here through
                // ApplyRedundantStatesToHardware.
                redundancyController.HardwareRedundancyApplier = this;
            }
        }




        /// <returns>The number of different things whose redundancy status the hardware can report back.</returns>
        public int NumReportedStatuses
        {
            get
            {
                return numReportedStatuses;
            }
        }




        /// <returns>The number of different things whose redundancy status the hardware can be asked to enforce.</returns>
        public int NumSettableStates
        {
            get
            {
                return numSettableStates;
            }
        }




        /// <returns>True iff. redundancy changes must be set per redundant pair of things.</returns>
        public bool SetsRedundancyInPairs
        {
            get
            {
                // Redundancy is applied as one global state, never per pair of ports.
                return false;
            }
        }




        /// <summary>
        /// Callback for HardwareRedundantStatus message from hardware. Informs redundancy control that hardware has changed state.
        /// </summary>
        private void ProcessRedundancyState(RxMessage message)
        {
            // Reads twice the Blacklight port maximum, one half for primary interfaces and one for
            // secondary, matching the split in GetPrimarySecondaryPortIndicesPair. If Max were 8,
            // that would be 16 booleans.
            int numServedItems = AssignerRegularityHelper.Max(AssignerRegularity.BlacklightPort) * 2;

            for (int index = 0; index < (int)numServedItems; ++index)
            {
                // Each status must be read even when no controller is attached, so the loop keeps
                // its place in the message.
                bool portStatus = message.ReadBool();

                // We *can* get called in this state if we're not hooked up to an RcMain yet. We don't do anything
                // here, because the hardware will report back its redundancy states once we connect, so handling them
                // now would be pointless.
                if (RedundancyController != null)
                {
                    RedundancyController.ProcessRedundancyStatusReportedByHardware(
                        message.ResolveMenuItem.DspRedundancyRank,
                        index,
                        portStatus.ToRedundancyStatus());
                }
            }
        }




        /// <summary>
        /// Split a single redundancy control port index value into two port indices, one for the primary and one for
        /// the secondary port.
        ///
        /// In the case of the Blacklight, the first half of the redundancy states are port states used to control
        /// redundancy for the primary interface on each port, whereas the second half is to control redundancy on the
        /// secondary interface.
        /// </summary>
        /// <param name="index">Control surface redundancy port index.</param>
        /// <returns><see cref="PrimarySecondaryPortIndicesPair"/></returns>
        public PrimarySecondaryPortIndicesPair GetPrimarySecondaryPortIndicesPair(int index)
        {
            // With a half-size of N, index i below N pairs with i + N; any other index pairs with
            // i - N. For N = 8, index 3 gives (3, 11) and index 11 gives (3, 11).
            int result = AssignerRegularityHelper.Max(AssignerRegularity.BlacklightPort);

            if (index < result)
            {
                return new PrimarySecondaryPortIndicesPair { PrimaryIndex = index, SecondaryIndex = index + result };
            }
            return new PrimarySecondaryPortIndicesPair { PrimaryIndex = index - result, SecondaryIndex = index };
        }




        /// <summary>
        /// See <see cref="IAppliesRedundancyToHardware.ApplyRedundantStatesToHardware"/>.
        /// </summary>
        void IAppliesRedundancyToHardware.ApplyRedundantStatesToHardware(bool[] redundantPorts)
        {
            // The same lock is taken again inside SendRedundancyStatesToHardware; Monitor locks
            // are re-entrant, so this does not deadlock, and the stored copy and the send stay
            // consistent.
            lock (hardwareStatusesLock)
            {
                // Make a note of these
                redundantStates = (bool[]) redundantPorts.Clone();

                // This interface only supports slaving one state (global Blacklight redundancy on/off) to any external
                // redudancy control strategy. Because of this, we check to ensure we have a single array element of
                // redundant states.
                PriroraAssert.Assert(redundantStates.Length == 1);

                // Send the *single* RB state to hardware
                SendRedundancyStatesToHardware(dspConnections);
            }
        }




        /// <summary>
        /// See <see cref="IAppliesRedundancyToHardware.ResendMessages"/>.
        /// </summary>
        public void ResendMessages(ISendsToConnections connectionsForResend)
        {
            // Resends the last applied state, for example to a new connection; nothing is sent if
            // no state is known yet.
            SendRedundancyStatesToHardware(connectionsForResend);
        }




        /// <summary>
        /// Sends a message to the desired connections to get Blacklights to enforce redundancy states.
        /// </summary>
        private void SendRedundancyStatesToHardware(ISendsToConnections connectionsToSend)
        {
            lock (hardwareStatusesLock)
            {
                if (redundantStates == null || redundantStates.Length == 0)
                {
                    traceSource.TraceEvent(
                        System.Diagnostics.TraceEventType.Error,
                        (int)TraceEvent.General,
                        "Cannot send redundancy enabled states to hardware: we don't know what states to send.");

                    return;
                }

                // There's a single redundant state to send.
                TxMessage message = TxMessage.Allocate(SetRedundancyStateMessageId, 128);
                // Only the first element is sent; ApplyRedundantStatesToHardware asserts there is
                // exactly one.
                bool globalBlacklightRedundancyState = redundantStates[0];
                message.AddBool(globalBlacklightRedundancyState);

                connectionsToSend.SendMessage(message, false);
            }
        }

        #endregion IAppliesRedundancyToHardware interface
    }
}
