using System.Diagnostics;

using PRIRORA.AudioEngineLib;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioEngineLib.IO
{
    /// <summary>
    /// This class creates a messages to send to the DSP indicating a certain Physical Port behaviour that need to be 
    /// set, i.e. Blacklight, Dante or any Expansion port.
    /// </summary>
    public class PhysicalPortModeHardwareController
    {
        #region Enums

        /// <summary>
        /// This enum contains the possible port types that can be sent to the DSP.
        /// </summary>
        private enum PhysicalPortType
        {
            /// <summary>
            /// Value to indicate Blacklight.
            /// </summary>
            BlackLight,
            /// <summary>
            /// Value to indicate Dante.
            /// </summary>
            Dante,
            /// <summary>
            /// Value to indicate Analog.
            /// </summary>
            Analog
        };

        #endregion

        #region Private Fields

        /// <summary>
        /// Holds the DSP connections for the DSP this controller is talking to.
        /// </summary>
        private readonly DspConnections m_dspConnections;

        /// <summary>
        /// Holds the physical port mode last set.
        /// </summary>
        private PhysicalPortMode m_physicalPortMode;

        /// <summary>
        /// Locking token.
        /// </summary>
        private readonly object m_lock = new object();
        #endregion

        #region Public Instance Constructor

        /// <summary>
        /// Constructs an instance which supplies the physical port mode to the supplied DSP connection.
        /// </summary>
        /// <param name="dspConnections"><see cref="DspConnections"/>DSP message sender.</param>
        public PhysicalPortModeHardwareController(DspConnections dspConnections)
        {
            PriroraAssert.Assert(dspConnections != null);
            m_dspConnections = dspConnections;
        }
        #endregion

        #region Private Static Fields

        /// <summary>
        /// Severity trace source for this module.
        /// </summary>
        private static readonly SeverityTraceSource Source = new SeverityTraceSource("PhysicalPortModeHardwareController", SourceLevels.Information);

        #endregion

        #region Public Properties
        /// <summary>
        /// Returns the DspConnections
        /// </summary>
        private DspConnections DspConnections { get { return m_dspConnections; } }

        #endregion

        #region Public Methods

        /// <summary>
        /// This method takes a physical port type enum, converts it to the respective IPortType for the message to the DSP and then send the message.
        /// </summary>
        /// <param name="physicalPortMode">Contains the physical port type value.</param>
        public void SetPhysicalPortMode(PhysicalPortMode physicalPortMode)
        {
            // The None mode is rejected by assertion only; in builds where the assertion does not
            // stop execution, it is stored and later skipped at send time.
            PriroraAssert.Assert(physicalPortMode != PhysicalPortMode.None, "physicalPortMode != PhysicalPortMode.None");

            lock (m_lock)
            {
                // The mode is stored before sending so that a later ResendMessages repeats it.
                m_physicalPortMode = physicalPortMode;
            }

            // The send takes the lock again, so it uses the latest stored mode even if another
            // thread changed it in between.
            SendToDsp(DspConnections);
        }

        /// <summary>
        /// Re-sends the state to the other DSP.
        /// </summary>
        /// <param name="connectionsForResend">The connection that should be used to resend the state to the DSP.</param>
        public void ResendMessages(ISendsToConnections connectionsForResend)
        {
            // Before any mode is set, the field holds the enum default, which is sent only if it
            // converts to a DSP port type.
            SendToDsp(connectionsForResend);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sends a state to the DSP.
        /// </summary>
        /// <param name="connectionsForResend">Specifies the connection the message should be sent via.</param>
        private void SendToDsp(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                TxMessage txMessage = TxMessage.Allocate((int)MessageCode.PortTypeSetting, 128);

                PhysicalPortType physicalPortTypeToBeSent;
                // Modes with no DSP port type, such as Analog, are skipped and only logged, so the
                // DSP keeps its previous port type.
                if (!TryConvertPhysicalPortTypeToBeSent(m_physicalPortMode, out physicalPortTypeToBeSent))
                {
                    // log(information): No valid value of portType for PhysicalPortMode: {0}
                    Source.TraceEvent(TraceEventType.Information, 0, string.Format("No valid value of portType for PhysicalPortMode: {0}", m_physicalPortMode));
                    return;
                }

                // IMPORTANT: the values of the PhysicalPortType enum must be equals to the enumerator
                // values passed into EnumIPortType in the DSP. This is why we add them as integers.
                txMessage.AddInt((int)physicalPortTypeToBeSent);
                connectionsForResend.SendMessage(txMessage, false);

                // log(information): Sent DSP Message {0} (sent as integer: {1})
                Source.TraceEvent(TraceEventType.Information, 0, string.Format("Sent DSP Message {0} (sent as integer: {1})", physicalPortTypeToBeSent, (int)physicalPortTypeToBeSent));
            }
        }

        /// <summary>
        /// This method converts a PhysicalPortMode value to a value understood by the DSP.
        /// </summary>
        /// <param name="physicalPortMode">The source value to try and convert.</param>
        /// <param name="portType">The output value for the DSP.</param>
        /// <returns>True if the conversion was succesful, false if it was unable to convert to a valid DSP value.</returns>
        private static bool TryConvertPhysicalPortTypeToBeSent(PhysicalPortMode physicalPortMode, out PhysicalPortType portType)
        {
            if (physicalPortMode == PhysicalPortMode.Dante)
            {
                portType = PhysicalPortType.Dante;
                return true;
            }

            if (physicalPortMode == PhysicalPortMode.BlackLight)
            {
                portType = PhysicalPortType.BlackLight;
                return true;
            }

            // The out value must be assigned, but it has no meaning when false is returned.
            portType = PhysicalPortType.BlackLight;
            return false;
        }
        #endregion
    }
}
