/*
 * Builds outgoing Tempest messages from a shared pool of 1024-byte buffers and counts messages
 * handed out but not yet returned. Allocate and AllocateRaw take a message from the pool and raise
 * the count, and Return frees it and lowers the count. The static constructor sets up tracing and
 * registers a console command that prints the count and the last count that was warned about.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib.MemoryPool;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.TempestSerialProtocol
{
    public sealed class TxMessage : PRIRORA.SerialFramework.TxMessage
    {
        private static readonly SeverityTraceSource trace;

        public const int StartCode = 0xFF;
        private const int warnThreshold = 1000;
        private const int bufferSize = 1024;
        private const int warnIncrement = 500;

        private static int serialNumber;
        private static int lastWarnedCount;

        static readonly MemoryPool<TxMessage> availableMessages = new MemoryPool<TxMessage>(true);

        static TxMessage()
        {
            trace = new SeverityTraceSource("TxMessage", SourceLevels.Information);
            // The static constructor runs once per process, so the diagnostic command is
            // registered a single time.
            AddCommandLineOptions();
        }

        public TxMessage() : base(bufferSize, true) { }

        #region Allocate and Return

        /// <summary>
        /// Grab a message from the message pool
        /// </summary>
        public static TxMessage Allocate(byte code)
        {
            Interlocked.Increment(ref serialNumber);

            // Comparing with 0 and writing 0 leaves the count unchanged, so this is only an atomic
            // read of it.
            int nextSum = Interlocked.CompareExchange(ref serialNumber, 0, 0);
            // With lastWarnedCount at 0, the first warning comes at 1000 and the next at 1501,
            // because each warning moves the baseline up to the count that triggered it.
            if (nextSum >= warnThreshold && nextSum > lastWarnedCount + warnIncrement)
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "Possible leak of TxMessages, count now {0}. Is someone not calling TxMessage.Return?", nextSum);
                lastWarnedCount = nextSum;
            }

            TxMessage note = availableMessages.Get();
            // The start code is the sync byte that Connection.Receive scans for; the next two
            // bytes fill the header positions it reads as code and then length.
            note.AddByte(StartCode);
            note.AddByte(code);
            note.AddByte(0);

            return note;
        }
        /// <summary>
        /// Copies the bytes as given, with no start code or header, and skips the leak check.
        /// </summary>
        public static TxMessage AllocateRaw(byte[] allData)
        {
            Interlocked.Increment(ref serialNumber);

            TxMessage note = availableMessages.Get();
            for(int pot = 0; pot < allData.Length; pot ++)
            {
                note.AddByte(allData[pot]);
            }
            return note;
        }

        /// <summary>
        /// Return the message to its pool, so that we re-cycle it.
        /// </summary>
        public static void Return(TxMessage message)
        {
            availableMessages.Free(message);

            Interlocked.Decrement(ref serialNumber);

            if (serialNumber < 0)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "More TxMessages returned than have been allocated. Someone is returning messages they have not allocated.");
            }
        }

        #endregion

        #region CommandLine Options

        private static void AddCommandLineOptions()
        {
            var single = Singleton<Interp>.Instance;
            var log = single.FindOrAddLevel("TxMessage", "Tx Message Diagnostics");

            log.AddCmd(new Cmd("AllocateCount", "Show how many TxMessages are currently allocated.", ShowAllocateCount));
        }

        private static void ShowAllocateCount()
        {
            Console.WriteLine(string.Format("{0} TxMessages currently allocated. Last warned count {1} (0 means never warned).", serialNumber, lastWarnedCount));
        }

        #endregion
    }
}
