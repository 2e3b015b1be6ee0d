/*
 * RxMessage holds one received message in a fixed header buffer and a separate payload buffer,
 * which callers fill directly through HeaderBuffer and PayloadBuffer. The start code, command code
 * and payload length are single bytes read from header positions fixed at construction. Payload
 * values are read in sequence through a BinaryReader over the payload array. Reads are
 * little-endian except GetUShortBigEndian. Reset rewinds that reader so a pooled instance can
 * decode a new payload.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.MemoryPool;

namespace PRIRORA.SerialFramework
{
    public class RxMessage : IMemoryPoolable, IDisposable
    {
        private readonly byte[]  m_headerBuffer;
        private readonly byte[]  m_payloadBuffer;
        private readonly uint    m_headerLength;
        private readonly int     m_commandCodeIndex;
        private readonly int     m_payloadLengthIndex;
        private readonly BinaryReader m_payloadReader;
        private readonly StringBuilder m_stringBuilder;

        /// <summary>
        /// The payload buffer must be at least one byte longer than any payload length it will
        /// hold, because ToString reads the byte just past the payload.
        /// </summary>
        protected RxMessage(uint headerLen, int payloadLen, int commandCodeIndex, int payloadLengthIndex)
        {
            m_headerBuffer = new byte[headerLen];
            m_payloadBuffer = new byte[payloadLen];
            m_headerLength = headerLen;
            m_commandCodeIndex = commandCodeIndex;
            m_payloadLengthIndex = payloadLengthIndex;
            // The MemoryStream wraps the payload array itself, so bytes written into PayloadBuffer
            // are seen by the Get methods without any copy.
            m_payloadReader = new BinaryReader(new MemoryStream(m_payloadBuffer));
            m_stringBuilder = new StringBuilder(128);
        }

        /// <summary>
        /// Only the read position goes back to zero, and the buffer contents stay as they are.
        /// </summary>
        public void Reset() => m_payloadReader.BaseStream.Position = 0;

        public void Free() {}

        public byte[] HeaderBuffer => m_headerBuffer;
        public byte[] PayloadBuffer => m_payloadBuffer;
        public byte StartCode => m_headerBuffer[0];
        public byte Code => m_headerBuffer[m_commandCodeIndex];
        /// <summary>
        /// The length is one byte, so a payload can report at most 255 bytes.
        /// </summary>
        public byte PayloadLength => m_headerBuffer[m_payloadLengthIndex];

        public uint HeaderLength => m_headerLength;

        public bool      GetBool()              => m_payloadReader.ReadBoolean();
        public byte      GetByte()              => m_payloadReader.ReadByte();
        public sbyte     GetSByte()             => m_payloadReader.ReadSByte();
        public short     GetShort()             => m_payloadReader.ReadInt16();
        public ushort    GetUShort()            => m_payloadReader.ReadUInt16();
        public int       GetInt()               => m_payloadReader.ReadInt32();
        public uint      GetUInt()              => m_payloadReader.ReadUInt32();
        public ushort    GetUShortBigEndian()   => BinaryReaderHelpers.ReadUInt16BigEndian(m_payloadReader);

        /// <summary>
        /// Bytes are read up to and including a zero terminator, and each byte becomes the char
        /// with the same code, so bytes 41 42 00 give "AB". With no zero left, ReadByte throws at
        /// the end of the stream.
        /// </summary>
        public string   GetString()
        {
            // The shared builder is cleared so text from an earlier call does not carry over.
            m_stringBuilder.Clear();

            byte b;
            while ( ( b = m_payloadReader.ReadByte() ) != 0 )
            {
                m_stringBuilder.Append((char)b);
            }

            return m_stringBuilder.ToString();
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();

            foreach ( byte inByte in HeaderBuffer )
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0:x2} ", inByte);

            stringBuilder.Append("| ");

            // When PayloadLength is 3, payload bytes 0 to 2 are printed here and byte 3 is printed
            // alone in the last section.
            for ( int arrayIndex = 0; arrayIndex < PayloadLength; arrayIndex++ )
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0:x2} ", PayloadBuffer[arrayIndex]);

            stringBuilder.Append("| ");

            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0:x2} ", PayloadBuffer[PayloadLength]);

            return stringBuilder.ToString();
        }

        //Implementation of the IDisposable pattern
        protected virtual void Dispose(bool disposing)
        {
            if ( disposing )
            {
                //Dispose managed resources
                m_payloadReader?.Dispose();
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
