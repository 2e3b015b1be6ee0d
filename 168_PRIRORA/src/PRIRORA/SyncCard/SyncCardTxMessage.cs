namespace PRIRORA.SyncCard
{
    using System.Diagnostics;
    using System.Threading;
    using SerialFramework;
    using Severity;
    using UtilsLib.MemoryPool;

    /// <summary>
    /// A Message to be sent to the SyncCard
    /// </summary>
    public sealed class SyncCardTxMessage : TxMessage
    {
        /// <summary>
        /// Every message has a 256-byte buffer.
        /// </summary>
        public SyncCardTxMessage() : base( 256, false )
        {
        }

        private static readonly SeverityTraceSource trace = new SeverityTraceSource( "SyncCardTxMessage" );

        // ----------------------- Framing ------------------------
        public const int StartCode = 0x02;

        /// <summary>
        /// Allocate a message suitable for sending to the device as a command without a payload
        /// Message will be automatically returned when sent to the hardware and the response to
        /// the message is received.
        /// </summary>
        /// <param name="code">Code type</param>
        /// <returns>The resource allocated</returns>
        public static SyncCardTxMessage Allocate(byte code)
        {
            // The count goes up before the pooled object is taken and goes down in Return; the
            // warning thresholds there depend on this pairing.
            Interlocked.Increment(ref TxMessageCount);

            SyncCardTxMessage tx = MemoryPool.Get();
            // Header layout: start code, message code, then a zero byte. GetMessageCode reads
            // index 1 and relies on this layout.
            tx.AddByte( StartCode );
            tx.AddByte( code );
            tx.AddByte( 0 );
            return tx;
        }

        /// <summary>
        /// Intended to be called automatically by Communication object after sending
        /// </summary>
        /// <param name="message">Message to return</param>
        public static void Return(SyncCardTxMessage message)
        {
            MemoryPool.Free(message);
            Interlocked.Decrement( ref TxMessageCount );

            // More than 16 messages out at once is treated as a sign that Return is not being
            // called.
            if( TxMessageCount > 16 )
            {
                trace.TraceEvent( TraceEventType.Warning, 0, 
                    "Possible leak of SyncCardTxMessages, count now {0}. Is someone not calling SyncCardTxMessage.Return?", TxMessageCount );
            }
            else if( TxMessageCount < 0 )
            {
                trace.TraceEvent( TraceEventType.Error, 0,
                    "More SyncCardTxMessages returned than have been allocated. Someone is returning messages they have not allocated." );
            }
        }

        #region Message Processing Full in Scope (Parsing, Introspection, etc.)
        public byte GetMessageCode()
        {
            // The message code sits at index 1, right after the start code.
            return Buffer[1];
        }
        #endregion

        #region Message Fields

        private static int TxMessageCount;
        private static readonly MemoryPool<SyncCardTxMessage> MemoryPool = new MemoryPool<SyncCardTxMessage>( true );

        #endregion
    }
}
