namespace PRIRORA.SyncCard
{
    /// <summary>
    /// Used to provide a communication portal to the Sync Card
    /// </summary>
    /// <remarks>The port objects in the SDK use this interface to get framed serial data to/from the Sync Card.</remarks>
    public interface IProvidesPortComms
    {
        /// <summary>
        /// Sends a generic message via framed serial
        /// </summary>
        /// <param name="messageToSend">data to send</param>
        /// <remarks>Useful for sending messages that don't expect a response</remarks>
        bool SendMessageToHardware(SyncCardTxMessage messageToSend);

        /// <summary>
        /// Sends a generic message via framed serial
        /// </summary>
        /// <param name="messageToSend">data to send</param>
        /// <returns>true if success, false if failed</returns>
        /// <remarks>Send a message and wait for a message acknowledging receipt of the message</remarks>
        bool SendMessageWithAckToHardware(SyncCardTxMessage messageToSend);

        /// <summary>
        /// Sends a generic message via framed serial and waits for response
        /// </summary>
        /// <returns>the response, or null if failed</returns>
        /// <remarks>Send a message and wait for a response from the Sync Card</remarks>
        SyncCardRxMessage SendMessageToHardwareAndAwaitResponse(SyncCardTxMessage messageToSend, byte messageCode);
    }
}
