/*
 * Relays MADI port redundancy between a HardwareRangeRedundancyController and the DSPs. The
 * controller calls ApplyRedundantStatesToHardware with one flag per port. A copy is kept under a
 * lock and sent as command 60 to the connections, and ResendMessages repeats the last copy to a
 * given target. Status command 62 from the DSPs is decoded per port, and only reports from the
 * rank-0 DSP are forwarded to the controller. Ports are paired even and odd.
 */
namespace PRIRORA.AudioEngineLib
{
    using PRIRORA.IODevice;
    using PRIRORA.NetworkTypes;
    using PRIRORA.NetworkTypes.Redundancy;
    using PRIRORA.UtilsLib;
    using global::AudioEngine;

    /// <summary>
    /// DSP connection and related control objects needed to support control of Madi port redundancy in hardware.
    /// </summary>
    public sealed class MadiPortsRedundancyControl : IAppliesRedundancyToHardware
    {
        private const int RedundancyStatusCommand = 62;
        private const int RedundancyCommand = 60;
        private const int MessageSize = 128;

        private readonly DspConnections connections;
        private HardwareRangeRedundancyController hardwareRangeRedundancyController;
        /// <summary>
        /// Starts empty, so a resend before any apply sends a count of 0.
        /// </summary>
        private bool[] redundancyReceived = new bool[0];
        /// <summary>
        /// Guards redundancyReceived so that an apply and a resend do not interleave. Monitor locks
        /// are reentrant, so the nested lock in SendRedundancyStates does not block the apply path.
        /// </summary>
        private readonly object redundancyLock = new object();
        private readonly int numReportedStatuses;
        private readonly int numSettableStates;

        internal MadiPortsRedundancyControl(DspConnections connections, int numSettableStates, int numReportedStatuses)
        {
            this.connections = connections;
            this.numSettableStates = numSettableStates;
            this.numReportedStatuses = numReportedStatuses;

            this.connections.RegisterHandler(RedundancyStatusCommand, new Connection.StubInfo(this.OnCommand));
        }

        public HardwareRangeRedundancyController HardwareRangeRedundancyController
        {
            get
            {
                return this.hardwareRangeRedundancyController;
            }

            set
            {
                // The controller may be set only once, and only to a non-null value. The setter
                // also registers this object as that controller's hardware applier.
                PriroraAssert.Assert(value != null, "value != null");
                PriroraAssert.Assert(this.hardwareRangeRedundancyController == null, "m_hardwareRangeRedundancyController == null");

                this.hardwareRangeRedundancyController = value;
                this.hardwareRangeRedundancyController.HardwareRedundancyApplier = this;
            }
        }

        public int NumReportedStatuses
        {
            get { return this.numReportedStatuses; }
        }

        public int NumSettableStates
        {
            get { return this.numSettableStates; }
        }

        public bool SetsRedundancyInPairs
        {
            get { return true; }
        }

        public void ResendMessages(ISendsToConnections connectionsForResend)
        {
            this.SendRedundancyStates(connectionsForResend);
        }

        void IAppliesRedundancyToHardware.ApplyRedundantStatesToHardware(bool[] redundancyState)
        {
            lock (this.redundancyLock)
            {
                // Cloned so that later changes to the caller's array do not alter what is resent.
                this.redundancyReceived = (bool[])redundancyState.Clone();
                this.SendRedundancyStates(this.connections);
            }
        }

        PrimarySecondaryPortIndicesPair IAppliesRedundancyToHardware.GetPrimarySecondaryPortIndicesPair(int primaryPortIndex)
        {
            // Rounds an odd index down to its pair: 5 gives primary 4 and secondary 5, and 4 gives
            // the same pair.
            if (primaryPortIndex%2 == 1)
            {
                primaryPortIndex -= 1;
            }

            return new PrimarySecondaryPortIndicesPair
                   {
                       PrimaryIndex = primaryPortIndex, 
                       SecondaryIndex = primaryPortIndex + 1
                   };
        }

        private void SendRedundancyStates(ISendsToConnections connection)
        {
            lock (this.redundancyLock)
            {
                TxMessage redundancyMessage = TxMessage.Allocate(
                    RedundancyCommand, 
                    MessageSize);

                int length = this.redundancyReceived.Length;

                // Wire layout is the flag count followed by one bool per flag.
                redundancyMessage.AddInt(length);
                foreach (bool primaryRedundancyState in this.redundancyReceived)
                {
                    redundancyMessage.AddBool(primaryRedundancyState);
                }

                connection.SendMessage(redundancyMessage, false);
            }
        }

        private void OnCommand(RxMessage rxMsg)
        {
            uint numRedundancyStatuses = rxMsg.ReadUInt();
            for (int ix = 0; ix < numRedundancyStatuses; ix++)
            {
                // Entries from NumReportedStatuses onward are not read, so only the first
                // NumReportedStatuses bools are consumed.
                if (ix < this.NumReportedStatuses)
                {
                    // The bool is read even when it is not forwarded, which keeps the read
                    // position in step for the next entry.
                    bool cardIsSecondary = rxMsg.ReadBool();

                    HardwareRangeRedundancyController controller = this.HardwareRangeRedundancyController;
                    // Forwards only once a controller has been set, and only from the DSP with
                    // redundancy rank 0.
                    if ((controller != null) && (rxMsg.ResolveMenuItem.DspRedundancyRank == 0))
                    {
                        RedundancyStatus redundancyStatus = cardIsSecondary.ToRedundancyStatus();
                        controller.ProcessRedundancyStatusReportedByHardware(
                            rxMsg.ResolveMenuItem.DspRedundancyRank, 
                            ix, 
                            redundancyStatus);
                    }
                }
            }
        }
    }
}
