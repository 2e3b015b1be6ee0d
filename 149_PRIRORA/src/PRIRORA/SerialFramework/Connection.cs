/*
 * Connection binds a serial string to a CommsDriver and forwards each operation to that driver.
 * Open passes the stored serial as the driver's device id. Send, Flush and Close go straight
 * through to the driver. Subclasses, which alone can construct it, read incoming bytes through
 * ReadWhenReady.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.SerialFramework
{
    public class Connection
    {
        private readonly CommsDriver        m_commsDriver;
        private readonly string             m_serial;

        protected Connection(string serial, CommsDriver commsDriver)
        {
            // Every member dereferences the driver, so a null driver is rejected at construction.
            PriroraAssert.Assert(commsDriver != null);

            m_serial = serial;
            m_commsDriver = commsDriver;
        }

        public string Serial => m_serial;

        public CommsDriver CommsDriver => m_commsDriver;

        public bool ConnectionOpen() => CommsDriver.IsRunning;

        public virtual bool Open() => CommsDriver.Open(Serial);

        public virtual void Close() => CommsDriver.Close();

        public virtual bool Send(TxMessage txMessage) => CommsDriver.SendMessage(txMessage);

        public bool Flush() => CommsDriver.Flush();

        /// <summary>
        /// The argument order differs from the driver's ReadData, which takes the count first and
        /// the buffer second.
        /// </summary>
        protected bool ReadWhenReady(byte[] dataBuffer, uint numBytesToRead, int timeOutSeconds) => CommsDriver.ReadData(numBytesToRead, dataBuffer, timeOutSeconds);

        public virtual void Show(string preamble)
        {
            Console.WriteLine("{0}Serial Number: {1}", preamble, Serial);
            Console.WriteLine("{0}Connection Open: {1}", preamble, ConnectionOpen());
        }
    }
}
