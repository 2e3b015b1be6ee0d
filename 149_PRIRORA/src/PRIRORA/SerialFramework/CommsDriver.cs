namespace PRIRORA.SerialFramework
{
    /// <summary>
    /// Transport contract that a Connection delegates every operation to. Each method reports its
    /// outcome as a bool.
    /// </summary>
    public abstract class CommsDriver
    {
        public abstract bool IsRunning { get; }

        /// <summary>
        /// deviceId is the serial number the owning Connection was built with.
        /// </summary>
        public abstract bool Open(string deviceId);
        public abstract bool Close();

        // May be a no-op
        public abstract bool Flush();

        /// <summary>
        /// Send a message on the Tx channel
        /// </summary>
        /// <param name="txMessage"></param>
        /// <returns>True if the message has been sent</returns>
        public abstract bool SendMessage(TxMessage txMessage);

        /// <summary>
        /// Copy data from the Rx channel into dataBuffer
        /// </summary>
        /// <param name="dataBuffer">The byte array to receive the data</param>
        /// <param name="numBytesToRead">The number of bytes to copy</param>
        /// <param name="timeOutSeconds">The timeout in seconds; 0 means wait forever</param>
        /// <returns>True if the bytes were read</returns>
        protected internal abstract bool ReadData(uint numBytesToRead, byte[] dataBuffer, int timeOutSeconds=0);
    }
}
