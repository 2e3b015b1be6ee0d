/*
 * Receives MADI lock status pushes from any DSP connection and passes each connector's lock flag,
 * with the sender's redundancy rank, to a HardwareRangeSignalLockUpdateHandler that a client
 * assigns once. Assigning that handler also tells it how many MADI ports to expect; messages
 * arriving before the assignment are traced and then dropped.
 */
using System.Diagnostics;
using AudioEngine;
using PRIRORA.Blacklight;
using PRIRORA.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioEngineLib.IO
{
    /// <summary>
    /// This is a DSP-to-AE protocol only, so no AE-to-DSP messages are currently
    /// provided.
    /// </summary>
    public sealed class MadiPortsLockStatusPushHandler
    {
        private const int MadiPortsLockStatusMessageId = 64;

        private readonly int numMadiPorts;

        private HardwareRangeSignalLockUpdateHandler m_hardwareRangeSignalLockUpdateHandler;




        /// <summary>
        /// The connections are used only to register ProcessLockStatus and are not kept.
        /// </summary>
        internal MadiPortsLockStatusPushHandler(DspConnections connections, int numMadiPorts)
        {
            PriroraAssert.Assert(connections != null, "connections != null");

            this.numMadiPorts = numMadiPorts;

            // Register for lock status messages
            connections.RegisterHandler(MadiPortsLockStatusMessageId, ProcessLockStatus);
        }




        private static readonly SeverityTraceSource traceSource =
            new SeverityTraceSource("MadiPortsLockStatusPushHandler");




        /// <summary>
        /// Set this up when a client needs notifications of hardware range changes.
        /// </summary>
        public HardwareRangeSignalLockUpdateHandler HardwareRangeSignalLockUpdateHandler
        {
            get { return m_hardwareRangeSignalLockUpdateHandler; }

            // May be set once and never to null, as both asserts require; StatusCount comes from
            // the numMadiPorts given to the constructor.
            set
            {
                PriroraAssert.Assert(value != null, "value != null");
                PriroraAssert.Assert(m_hardwareRangeSignalLockUpdateHandler == null, "m_hardwareRangeSignalLockUpdateHandler == null");

                m_hardwareRangeSignalLockUpdateHandler = value;
                m_hardwareRangeSignalLockUpdateHandler.StatusCount = numMadiPorts;
            }
        }




        #region Event handling

        private void ProcessLockStatus(RxMessage message)
        {
            // The count comes from the message itself, not from numMadiPorts, so the loop reads
            // exactly that many bools; zero or a negative count reads none.
            int numStatuses = (int)message.ReadInt();

            for (int connectorNum = 0; connectorNum < numStatuses; ++connectorNum)
            {
                bool lockStatus = message.ReadBool();

                // Every connector in one message gets the same rank, that of the connection the
                // message came from.
                var rank = message.ResolveMenuItem.DspRedundancyRank;

                traceSource.TraceEvent(
                    TraceEventType.Information,
                    (int)TraceEvent.General,
                    string.Format(
                        "Received MADI lock status for connector {0} of DSP rank {1}: {2}",
                        (object)connectorNum,
                        (object)rank,
                        (object)lockStatus));

                // Not forwarded if a message arrives before the handler is
                // assigned.
                HardwareRangeSignalLockUpdateHandler?.ProcessStatusReportedByHardware(
                    connectorNum,
                    lockStatus,
                    rank);
            }
        }

        #endregion Event handling
    }
}
