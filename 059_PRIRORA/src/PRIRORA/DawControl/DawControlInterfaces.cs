using System.Collections.Generic;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// One DAW control connection: the protocol handler that turns messages into MIDI and back,
    /// and the connection manager that keeps the link to the DAW alive.
    /// </summary>
    public interface IDawControlInterface
    {
        DawProtocolHandler DawProtocolHandler { get; set; }

        DawControlProtocolConnectionManager DawControlProtocolConnectionManager { get; set; }
    }

    /// <summary>
    /// Receives the messages a protocol handler decodes from the DAW.
    /// </summary>
    public interface IDawActionHandler
    {
        /// <param name="msg">The message from the DAW.</param>
        /// <param name="portChan">The port channel (strip) it is for.</param>
        /// <param name="value">Its value.</param>
        /// <param name="ifMultiPort">The protocol's choice of ports to reach when several ports serve the DAW.</param>
        void ExecuteAction(DawControlMessage msg, int portChan, DawControlValue value, IncomingMessagePortBehaviour ifMultiPort);
    }

    /// <summary>
    /// Knows which DAW control ports serve the same DAW and the action handler of each port.
    /// </summary>
    public interface IManagesDawPorts
    {
        /// <summary>The ports on the same DAW as the given one, the DAW's first port first.</summary>
        IReadOnlyList<int> GetAllPortsOnSameDawAsPort(int portNum);

        CallbackDawActionHandler GetDawActionHandler(int portNum);
    }
}
