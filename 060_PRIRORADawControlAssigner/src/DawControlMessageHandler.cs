using System;

using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControl.Assigner
{
    /// <summary>
    /// Set up to handle outgoing messages via the output port matching to the region, and incoming messages via the matching input port.
    /// Unlike HUI, MackieControlUniversal works on ports not MIDI channels, and some messages are processed by port rather than channel.
    /// </summary>
    public class DawControlMessageHandler
    {
        private readonly DawControlMessage m_DawControlMessage;
        private readonly OutgoingMessagePortBehaviour? m_OutgoingMessagePortBehaviour;
        private readonly int m_PortNum;
        private readonly int m_PortChannel;

        /// <summary>
        /// Constructor that stores the callback, MIDI port (of 1-4 for example) and channel for this object.
        /// </summary>
        /// <param name="dawControlMessage"></param>
        /// <param name="regularity"></param>
        /// <param name="regular"></param>
        /// <param name="outgoingMessagePortBehaviour"></param>
        /// <param name="incomingMessagePortBehaviour"></param>
        public DawControlMessageHandler(DawControlMessage dawControlMessage, AssignerRegularity regularity, int regular,
            OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null,
            IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null)
        {
            m_DawControlMessage = dawControlMessage;
            m_OutgoingMessagePortBehaviour = outgoingMessagePortBehaviour;
            // Port and channel are fixed at construction from the regular, so a handler always
            // talks to one port and channel.
            m_PortNum = DawPortChanMapping.GetPortNum(regularity, regular);
            m_PortChannel = DawPortChanMapping.GetPortChannel(regularity, regular);

            // Needs the manager to exist already; if it does not, this throws before the callback
            // is registered.
            DawControlManager.TheDawControlManager.GetDawActionHandler(m_PortNum)
                .RegisterCallback(dawControlMessage, m_PortChannel, DawActionReceived, incomingMessagePortBehaviour);
        }

        private void DawActionReceived(DawControlValue dawControlValue)
        {
            OnInputReceived(dawControlValue);
        }

        private void OnInputReceived(DawControlValue dawControlValue)
        {
            // The event is raised with the handler as sender, and the message type comes from
            // construction, not from the incoming data.
            InputReceived?.Invoke(this, new DawInputEventArgs(m_DawControlMessage, dawControlValue));
        }

        /// <summary>
        /// Method to send a DAW message.
        /// </summary>
        /// <param name="value">DawControlValue</param>
        /// <param name="tallyExpected">A value which may be set true if the DAW tally is expected to follow.</param>
        public void SendMessage(DawControlValue value, out bool? tallyExpected)
        {
            // Delegate to DawControlManager
            DawControlManager.TheDawControlManager.SendMessage(m_PortNum, m_PortChannel, m_DawControlMessage, value, out tallyExpected,
                m_OutgoingMessagePortBehaviour);
        }

        /// <summary>
        /// Single event handler, only the assigner function will decode the message.
        /// </summary>
        public event EventHandler<DawInputEventArgs> InputReceived;
    }
}
