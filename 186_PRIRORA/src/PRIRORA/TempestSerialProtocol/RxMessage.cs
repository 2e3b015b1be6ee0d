using System.Diagnostics;
using System.Threading;
using PRIRORA.UtilsLib.MemoryPool;
using PRIRORA.Severity;

namespace PRIRORA.TempestSerialProtocol
{
    public sealed class RxMessage : PRIRORA.SerialFramework.RxMessage
    {
        #region Constants and Members

        static readonly MemoryPool<RxMessage> availableMessages = new MemoryPool<RxMessage>(true);

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("RxMessage");

        /// <summary>
        /// The length travels in one header byte at lengthOffset, after the code at codeOffset, so
        /// 255 is the largest payload. The payload buffer holds it and the checksum byte after it.
        /// </summary>
        private const int maxPayloadLength = 255;
        private const int headerLength = 2;
        private const int codeOffset = 0;
        private const int lengthOffset = 1;

        private static int serialNumber = 0;

        #endregion

        #region Allocate and Return

        /// <summary>
        /// Grab a message from the message pool
        /// </summary>
        public static RxMessage Allocate()
        {
            // This counts messages currently out of the pool, not a sequence number. Allocate
            // raises it and Return lowers it.
            Interlocked.Increment(ref serialNumber);
            return availableMessages.Get();
        }
        /// <summary>
        /// Return the message to its pool, so that we re-cycle it.
        /// </summary>
        public static void Return(RxMessage message)
        {
            availableMessages.Free(message);

            Interlocked.Decrement(ref serialNumber);

            // More than 16 outstanding after a return is reported as a possible leak. Below zero
            // means a Return had no matching Allocate.
            if (serialNumber > 16)
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "Possible leak of RxMessages, count now {0}. Is someone not calling RxMessage.Return?", serialNumber);
            }
            else if (serialNumber < 0)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "More RxMessages returned than have been allocated. Someone is returning messages they have not allocated.");
            }
        }

        #endregion

        public RxMessage() : base(headerLength, maxPayloadLength + 1, codeOffset, lengthOffset) { }

        #region CRC

        /// <summary>
        /// Check the CRC byte to see if this message matches its header byte collection fields.
        /// </summary>
        public bool CheckCrc()
        {
            // The checksum is the 8-bit sum of code, length and payload bytes, wrapping at 256;
            // the start code is not included. For example, code 0x10, length 2 and payload 0x80
            // 0x90 sum to 0x122, so the checksum byte is 0x22.
            byte crc = this.Code;
            crc += this.PayloadLength;
            for (int i = 0; i < this.PayloadLength; i++)
            {
                crc += this.PayloadBuffer[i];
            }

            return crc == this.PayloadBuffer[this.PayloadLength];
        }

        #endregion
    }
}
