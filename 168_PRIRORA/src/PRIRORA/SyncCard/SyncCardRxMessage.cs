/*
 * Receive-side sync card message built on the serial framework's RxMessage, using the header
 * length, payload limit and header indices from SyncCardMessageCodes. Instances come from a shared
 * memory pool through Allocate and go back through Return, which keeps a count of outstanding
 * messages and traces when it looks wrong. CheckCrc validates the received checksum against the
 * header and payload.
 */
using PRIRORA.Severity;
using PRIRORA.UtilsLib.MemoryPool;
using PRIRORA.SerialFramework;

namespace PRIRORA.SyncCard
{
    public sealed class SyncCardRxMessage : RxMessage
    {
        /// <summary>
        /// Outstanding count above which Return traces a warning.
        /// </summary>
        const int MaxWarningLeakCount = 16;
        public SyncCardRxMessage()
            : base(SyncCardMessageCodes.SyncCardMsgHeaderLength, SyncCardMessageCodes.MaxDataCount, SyncCardMessageCodes.DataTypeIndex, SyncCardMessageCodes.PayloadLengthIndex)
        {
        }

        /// <summary>
        /// Allocations minus returns, changed only with Interlocked.
        /// </summary>
        static int sCount;
        static readonly SeverityTraceSource sTraceSource = new SeverityTraceSource("SyncCardRxMessage");
        static readonly PRIRORA.UtilsLib.MemoryPool.MemoryPool<SyncCardRxMessage> sMemoryPool = new MemoryPool<SyncCardRxMessage>(true);
        /// <summary>
        /// Each Allocate must be paired with exactly one Return, or the count drifts away from the
        /// messages actually out.
        /// </summary>
        public static SyncCardRxMessage Allocate()
        {
            System.Threading.Interlocked.Increment(ref sCount);
            return sMemoryPool.Get();
        }

        public static void Return(SyncCardRxMessage message)
        {
            sMemoryPool.Free(message);
            System.Threading.Interlocked.Decrement(ref sCount);

            // Read after the decrement, so the warning reflects the messages still out; a negative
            // count means more returns than allocations.
            if(sCount > MaxWarningLeakCount)
            {
                sTraceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Possible leak of SyncCardRxMessages, count now {0}. Is someone not calling SyncCardRxMessage.Return?", sCount);
                return;
            }

            if(sCount < 0)
            {
                sTraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "More SyncCardRxMessages returned than have been allocated. Someone is returning messages they have not allocated.");
                return;
            }
        }


        /// <summary>
        /// The checksum is the 8-bit sum of every header byte (STX included) and every payload
        /// byte; byte addition wraps modulo 256. Example: 0x02 + 0x90 + 0x01 + 0x80 = 0x113, kept
        /// as 0x13. The received checksum is the byte right after the payload.
        /// </summary>
        public bool CheckCrc(out byte calcCrc, out byte gotCrc)
        {
            // Calculate the CRC
            calcCrc = 0;
            for (int i = 0; i < HeaderLength; i++)
            {
                calcCrc += HeaderBuffer[i];
            }
            for (int i = 0; i < PayloadLength; i++)
            {
                calcCrc += PayloadBuffer[i];
            }
            // Now check it against the one we just got.
            gotCrc = PayloadBuffer[PayloadLength];
            return (calcCrc == gotCrc);
        }
    }
}
