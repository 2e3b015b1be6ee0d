namespace PRIRORA.DawControl
{
    /// <summary>
    /// Which of the ports connected to one DAW an outgoing message goes out on.
    /// </summary>
    public enum OutgoingMessagePortBehaviour
    {
        /// <summary>Only the port the message was sent for.</summary>
        SingleSourcePort,

        /// <summary>Only the DAW's first (master) port.</summary>
        MasterOnlyPort,

        /// <summary>Every port connected to the same DAW.</summary>
        AllPortsOnSameDaw,
    }

    /// <summary>
    /// Which ports' callbacks a message coming in from the DAW reaches.
    /// </summary>
    public enum IncomingMessagePortBehaviour
    {
        /// <summary>Only the callbacks of the port it came in on.</summary>
        StraightThrough,

        /// <summary>Taken from the DAW's first port only, and passed to every port of that DAW.</summary>
        FirstPortUpdatesAll,
    }
}
