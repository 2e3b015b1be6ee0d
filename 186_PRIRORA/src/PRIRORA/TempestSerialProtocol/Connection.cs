using PRIRORA.Severity;
using PRIRORA.SerialFramework;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace PRIRORA.TempestSerialProtocol
{
    /// <summary>
    /// Serial connection to a device speaking the Tempest protocol.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Inherited classes necessary for infrastructure.")]
    public class Connection : SerialFramework.Connection
    {
        #region Constructor

        public Connection(string deviceId, CommsDriver commsDriver) : base(deviceId, commsDriver) { }

        #endregion

        #region Override of base.Close

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("Connection");

        public override void Close()
        {
            trace.TraceEvent(TraceEventType.Information, 0, "Close() called for device '{0}'", Serial);

            base.Close();
        }

        #endregion

        #region Message Assembly and Crc

        /// <summary>
        /// Read message from serial port. This method first looks for the start 
        /// code to be at the head of the serial stream.
        /// If no start code then this method returns null
        /// If full message is available then this method returns message
        /// If waits until full message is available. After inactivity time-out 
        /// return null.
        /// </summary>
        public RxMessage Receive(int timeOutSeconds)
        {
            RxMessage result = null;
            try
            {
                byte[] startCodeBuffer = new byte[1];
                // Bytes ahead of the start code are dropped one at a time. The timeout applies to
                // each single-byte read, not to the whole search.
                do
                {
                    // first capture the sync character, blocking till there's one available.
                    if (!ReadWhenReady(startCodeBuffer, 1, timeOutSeconds))
                    {
                        return null;
                    }
                } while (startCodeBuffer[0] != TxMessage.StartCode);

                // From here on, every exit must hand the message back to the pool. Otherwise
                // RxMessage's outstanding count keeps rising and leak warnings follow.
                result = RxMessage.Allocate();

                if (!ReadWhenReady(result.HeaderBuffer, result.HeaderLength, 0))
                {
                    RxMessage.Return(result);
                    result = null;

                    return null; // if there's nothing, then skip this step.
                }

                // The extra byte is the checksum that CheckCrc compares against. For example, a
                // payload length of 3 reads 4 bytes.
                if (!ReadWhenReady(result.PayloadBuffer, result.PayloadLength + 1u, 0))
                {
                    RxMessage.Return(result);
                    result = null;

                    return null; // missing payload data.
                }

                if (!result.CheckCrc())
                {
                    RxMessage.Return(result);
                    result = null;

                    return null; // CRC check failed.
                }

                return result;
            }
            catch (Exception exc)
            {
                // The exception is logged and becomes a null result, so callers see the same thing
                // as a timeout or a bad frame.
                trace.TraceEvent(TraceEventType.Error, 0, "Receive: Exception: " + exc.Message);
                // result is still null if the exception came before Allocate, so only a message
                // actually taken from the pool is returned.
                if(result != null)
                {
                    RxMessage.Return(result);
                    result = null;
                }
            }

            return null;
        }

        #endregion
    }
}
