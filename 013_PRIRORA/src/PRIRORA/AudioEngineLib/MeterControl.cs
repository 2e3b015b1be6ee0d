/*
 * Turns metering on or off for one connection by sending messages that give the remote side a
 * local address and port. The requested state is kept under a lock so ResendMessages can replay
 * it. Each enable first sends a disable-all, then one destination message for each network that
 * has a usable local address.
 */
namespace PRIRORA.AudioEngineLib
{
    using System.Diagnostics;
    using System.Net;
    using NetworkTypes.Redundancy;
    using Severity;

    public class MeterControl
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource(@"AudioEngineLib.MeterControl", SourceLevels.Information);

        private readonly Connection m_connection;
        private bool m_meterEnableState;
        private readonly object m_lock = new object();

        internal MeterControl(Connection connection)
        {
            m_connection = connection;
            m_meterEnableState = false;
        }

        /// <summary>
        /// Returns false without sending when the address is null, empty or not parseable.
        /// Otherwise it sends the first four address bytes in order, followed by the port as a
        /// 16-bit value.
        /// </summary>
        private bool SendMsg(string ipAddress, int noisePort)
        {
            // If we have a null or empty string we're not interested.
            if (string.IsNullOrEmpty(ipAddress)) { return false; }

            IPAddress addr;
            if (!IPAddress.TryParse(ipAddress, out addr))
            {
                return false;
            }

            byte[] addrBytes = addr.GetAddressBytes();
            TxMessage txMsg = TxMessage.Allocate(210, 128);

            txMsg.AddByte(addrBytes[0]);
            txMsg.AddByte(addrBytes[1]);
            txMsg.AddByte(addrBytes[2]);
            txMsg.AddByte(addrBytes[3]);

            txMsg.AddUInt16((ushort)noisePort);
            m_connection.SendMessage(txMsg, false);
            return true;
        }

        private void DisableAllMeters()
        {
            TxMessage txMsg = TxMessage.Allocate(212, 128);
            m_connection.SendMessage(txMsg, false);
            trace.TraceEvent(TraceEventType.Information, 0, "Attempted to send MeterDisableAllTx to {0}.", m_connection.DisplayName);
        }

        private void EnableMeters(bool enable)
        {
            // Disable-all is sent every time. A call with false sends only that, and a call with
            // true always starts from the disabled state before naming destinations.
            DisableAllMeters();
            if (enable)
            {
                 string firstNetworkIpAddress  = m_connection.MyIpAddress(NetworkRank.Primary);
                 bool sendingFirstNetwork = SendMsg(firstNetworkIpAddress, 15850);

                 string secondNetworkIpAddress = null;
                 bool sendingSecondNetwork = false;
                 // The secondary network is used only when this option is on. The primary
                 // destination uses port 15850 and the secondary 15851.
                 if (Options.Options.SupportsRedundantNetworksForDsp)
                 {
                     // In dual-network systems, we have to send the meter enable to the second network
                     secondNetworkIpAddress = m_connection.MyIpAddress(NetworkRank.Secondary);
                     sendingSecondNetwork = SendMsg(secondNetworkIpAddress, 15851);
                 }
                 // Logs only if at least one destination was sent, and each address appears in the
                 // text only when its own send happened.
                 if (sendingFirstNetwork || sendingSecondNetwork)
                 {
                    trace.TraceEvent(TraceEventType.Information, 0, "Attempted to send MeterEnableTx to {0} requesting TX to{1}{2}.",  m_connection.DisplayName,
                                                sendingFirstNetwork ? " \"" + firstNetworkIpAddress + ":" + 15850.ToString() + "\"" : string.Empty,
                                                sendingSecondNetwork ? " \"" + secondNetworkIpAddress + ":" + 15851.ToString() + "\"" : string.Empty);
                }
            }
        }

        public void EnableTxToMyIpAddr(bool state)
        {
            lock (m_lock)
            {
                // The state is stored before sending so ResendMessages replays the latest request.
                // It starts false, so a resend before any call sends only the disable.
                m_meterEnableState = state;
                EnableMeters(m_meterEnableState);
            }
        }

        public void ResendMessages()
        {
            lock (m_lock)
            {
                EnableMeters(m_meterEnableState);
            }
        }
    }
}
