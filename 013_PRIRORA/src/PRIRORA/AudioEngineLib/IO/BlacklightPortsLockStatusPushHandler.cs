using System.Diagnostics;

using AudioEngine;
using PRIRORA.AudioEngineLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioEngineLib.IO
{
    /// <summary>
    /// Links to the DSP to translate the irregular lock status messages for all Blacklight ports into individual driver transports.
    /// 
    /// This class knows the number of ports configured when a control surface is configured and not just when a driver is connected.
    /// That means that configuration events can pre-configure a Blacklight transport with an initial value and save an extra 
    /// round trip to the surface after enumeration.
    /// </summary>
    public sealed class BlacklightPortsLockStatusPushHandler
    {
        #region Private Static Members

        /// <summary>
        /// Severity trace source for this module.
        /// </summary>
        private static readonly SeverityTraceSource Source = new SeverityTraceSource("BlacklightPortsLockStatusPushHandler");
        
        #endregion //Private Static Members

        #region Private Instance Members

        /// <summary>
        /// Object to announce updates to. We use a different type than an EventHandler.
        /// </summary>
        private IODevice.HardwareRangeSignalLockUpdateHandler m_hardwareRangeSignalLockUpdateHandler;

	    /// <summary>
	    /// Holds the number of Blacklight ports that the message contains data for.
	    /// </summary>
	    private readonly int numberOfBlPorts;

        #endregion //Private Instance Members

		#region Public Instance Constructor
        /// <summary>
        /// Input should not be created before this DSP instance is properly configured.
        /// </summary>
        /// <param name="dspConnections">DSP to which the drivers should be connected</param>
        /// <param name="numberOfBlPorts">Defines the number of Blacklight ports that the message contains data for.</param>
        internal BlacklightPortsLockStatusPushHandler(DspConnections dspConnections, int numberOfBlPorts)
        {
            PriroraAssert.Assert(dspConnections != null, "dspConnections != null");
            // The port count is fixed here, before any handler is attached, so an attached handler
            // can be sized straight away.
            this.numberOfBlPorts = numberOfBlPorts;

            dspConnections.RegisterHandler((int)MessageCode.ReportOcpPortsAoIPLockStatus, this.OnLockStatusReceived);
        }
        #endregion //Public Instance Constructor

        #region Public Properties

        /// <summary>
        /// Gets/Sets the message handler for this push handler.
        /// </summary>
        public IODevice.HardwareRangeSignalLockUpdateHandler HardwareRangeSignalLockUpdateHandler
        {
		    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062", Justification = "FxCop fails to see the assert.")]
		    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2235:MarkAllNonSerializableFields", Justification = "Will not be serialized in its current form.")]
		    get { return m_hardwareRangeSignalLockUpdateHandler; }

            set
            {
                PriroraAssert.Assert(value != null, "value != null");
                // Only one handler may be attached, and it cannot be replaced or cleared.
                PriroraAssert.Assert(m_hardwareRangeSignalLockUpdateHandler == null, "m_hardwareRangeSignalLockUpdateHandler == null");

                m_hardwareRangeSignalLockUpdateHandler = value;
                // The handler is sized to the port count as soon as it is attached.
                m_hardwareRangeSignalLockUpdateHandler.StatusCount = numberOfBlPorts;
            }
        }
        #endregion //Public Properties

		#region Private Instance Methods
        /// <summary>
        /// Handles incoming messages about locks from Blacklight.
        /// </summary>
        /// <param name="rxMessage"><see cref="RxMessage"/> containing data for all ports.</param>
        private void OnLockStatusReceived(RxMessage rxMessage)
        {
            // The message holds one boolean per port, in port order, starting at connector index
            // 0.
            for (int portNumber = 0; portNumber < numberOfBlPorts; ++portNumber)
            {
                // Each flag is read even when no handler is attached, so later ports are read from
                // the correct place in the message.
                bool lockStatus = rxMessage.ReadBool();

                // Until a handler is attached, lock reports are read but discarded.
                if (HardwareRangeSignalLockUpdateHandler != null)
                {
                    // log(information): Received status for BL port. Connector index: {0}, Is locked: {1}, DSP redundancy rank: {2}
                    Source.TraceEvent(TraceEventType.Information, 0, string.Format("Received status for BL port. Connector index: {0}, Is locked: {1}, DSP redundancy rank: {2}", portNumber, lockStatus, rxMessage.ResolveMenuItem.DspRedundancyRank));
                    HardwareRangeSignalLockUpdateHandler.ProcessStatusReportedByHardware(portNumber, lockStatus, rxMessage.ResolveMenuItem.DspRedundancyRank);
                }
            }
        }
        #endregion //Private Instance Methods
    }
}
