/*
 * TxMessage builds an outgoing message in a fixed byte buffer through a BinaryWriter. The caller
 * writes the header bytes and the command code at index 3, then the payload. End then back-fills
 * the length byte at index 2 and appends a one-byte additive checksum. Length is the writer's
 * position, so after End it includes the checksum. Reset rewinds the writer so a pooled instance
 * can be reused.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using PRIRORA.UtilsLib.MemoryPool;

namespace PRIRORA.SerialFramework
{
    public class TxMessage : IMemoryPoolable, IDisposable
    {
        /// <summary>
        /// Callers must lay out the first bytes so that index 2 is free for the length and index 3
        /// holds the command code.
        /// </summary>
        private const int c_payloadLengthIndex = 2;
        private const int c_commandCodeIndex = 3;
        private readonly bool m_crcSkipStartCode;

        private readonly byte[] m_buffer;
        private readonly BinaryWriter m_writer;

        protected TxMessage(int bufferSize, bool crcSkipStartCode)
        {
            m_buffer = new byte[bufferSize];
            // The stream wraps m_buffer at a fixed size, so writing past bufferSize throws instead
            // of growing the buffer.
            m_writer = new BinaryWriter(new MemoryStream(m_buffer));
            m_crcSkipStartCode = crcSkipStartCode;
        }

        public byte[]   Buffer => m_buffer;

        public int    Length => (int)m_writer.BaseStream.Position;

        /// <summary>
        /// Old bytes remain in the buffer, but Length and End only look up to the current position.
        /// </summary>
        public void Reset() => m_writer.Seek( 0, SeekOrigin.Begin );

        public void Free() {}

        public void AddBool(bool b)                     => m_writer.Write(b);
        public void AddByte(byte b)                     => m_writer.Write(b);
        public void AddSByte(sbyte b)                   => m_writer.Write(b);
        public void AddShort(short s)                   => m_writer.Write(s);
        public void AddUShort(ushort us)                => m_writer.Write(us);
        public void AddInt(int i)                       => m_writer.Write(i);
        public void AddUInt(uint ui)                    => m_writer.Write(ui);
        public void AddBuffer(byte[] buffer)            => m_writer.Write(buffer);
        public void AddBuffer(byte[] buffer, int start, byte length)=> m_writer.Write(buffer, start, length);

        public void End()
        {
            // Save current position;
            int endPosition = (int)m_writer.BaseStream.Position;
            // The count runs from the command code to the end: with the code at index 3 and 4
            // payload bytes, endPosition is 8 and the length is 5. Values above 255 wrap in the
            // byte cast.
            byte payloadLength = (byte)(endPosition - c_commandCodeIndex);

            // Write Length to packet
            m_writer.BaseStream.Position = c_payloadLengthIndex;
            // The length byte is written in place at index 2, and the position is then restored so
            // that the checksum lands after the payload.
            m_writer.Write((byte)payloadLength);

            // Restor position
            m_writer.BaseStream.Position = endPosition;

            // Compute CRC
            byte crc = 0;
            int count =Length;

            int startIndex = 0;
            // When the flag is set, byte 0 is left out of the sum.
            if ( m_crcSkipStartCode )
                startIndex = 1;

            // The sum wraps modulo 256, so bytes 0xF0 and 0x20 add up to 0x10.
            for (int i = startIndex; i < count; i++ )
                crc += m_buffer[i];

            m_writer.Write(crc);
        }

        public override string ToString()
        {
            StringBuilder messageBuilder = new StringBuilder();

            // The output assumes End has run: bytes 0 to 2, then the command code through the byte
            // before the last, then the checksum.
            for (int i = 0; i < c_commandCodeIndex; i++)
            {
                messageBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0:x2} ", Buffer[i]);
            }

            messageBuilder.Append("| ");

            for (int i = c_commandCodeIndex; i < Length - 1; i++)
            {
                messageBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0:x2} ", Buffer[i]);
            }

            messageBuilder.Append("| ");


            messageBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0:x2} ", Buffer[Length - 1]);

            return messageBuilder.ToString();
        }

        //Implementation of the IDisposable pattern
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                //Dispose managed resources
                m_writer?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            //Prevent finalizer from running.
            GC.SuppressFinalize(this);
        }
    }
}
