namespace AudioEngine
{
    using PRIRORA.AudioEngineLib;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib.MemoryPool;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Threading;


    /// <summary>
    /// Class to encapsulate incoming messages
    /// It wraps a byte array with methods to read from the array
    /// it is stored in a MemoryPool to help conserve memory and reduce 
    /// allocations required
    /// </summary>
    internal class RxMessage: IMemoryPoolable
    {
        #region Constants
        /// <summary>
        /// No received message can be longer than this many bytes.
        /// </summary>
        public const int MaxMessageSize = 16384;
        #endregion // Constants

        #region Fields

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("AudioEngine.ActivatorManager");
        private static readonly MemoryPool<RxMessage> messagePool = new MemoryPool<RxMessage>(true);
        /// <summary>
        /// Counts buffers handed out but not yet returned. The warning limits below depend on it.
        /// </summary>
        private static int numOfIncomingMessages = 0;

        private readonly byte[] m_rxData;
        private readonly BinaryReader m_messageReader;
        /// <summary>
        /// Temporary string builder to aid composition of messages 
        /// until moving to C++ where the string class simplifies the code.
        /// </summary>
        private readonly StringBuilder m_stringBuilder;
        private IRxMessageSource m_source;
        private int m_num;
        private int m_messageSize;

        #endregion // Fields

        #region Constructors

        public RxMessage()
        {
            m_rxData = new byte[MaxMessageSize];
            MessageSize = 0;
            // The reader always reads the same array, so reusing a buffer only needs its position
            // reset.
            m_messageReader = new BinaryReader(new MemoryStream(m_rxData));
            m_messageReader.BaseStream.Position = 0;
            m_stringBuilder = new StringBuilder(128);
        }


        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Takes a message from memory pool and sets its source
        /// </summary>
        /// <param name="source">Used when returning the message to the pool to ensure that 
        /// the message came from a network source</param>
        /// <returns>a Message taken from the MemoryPool</returns>
        public static RxMessage Allocate(IRxMessageSource source)
        {
            // Increments before taking from the pool, so the count covers every buffer handed out.
            Interlocked.Increment(ref numOfIncomingMessages);
            RxMessage message = messagePool.Get();
            message.m_source = source;
            return message;
        }

        /// <summary>
        /// Return a message back to the MemoryPool for re-use
        /// </summary>
        /// <param name="message">the message to return</param>
        public static void Return(RxMessage message)
        {
            // The count check after Decrement reads the field without Interlocked, so the number
            // logged may already be out of date.
            messagePool.Free(message);
            Interlocked.Decrement(ref numOfIncomingMessages);
            // More than 16 buffers in use at once is logged as a possible leak, and a negative
            // count means more buffers were returned than handed out.
            if (numOfIncomingMessages > 16)
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "Possible leak of RxMessages, count now {0}. Is someone not calling RxMessage.Return?", numOfIncomingMessages);
            }
            else if (numOfIncomingMessages < 0)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "More RxMessages returned than have been allocated. Someone is returning messages they have not allocated.");
            }
        }

#region RxMessage Methods

        /// <summary>
        /// Called through the pool interface. It clears the source so a reused buffer does not keep
        /// the previous sender.
        /// </summary>
        public void Reset()
        {
            MessageSize = 0;
            m_messageReader.BaseStream.Position = 0;
            m_source = null;
        }

        public void Free()
        {
            // no longer have anything to clean up
        }

        #endregion

        #endregion // Methods

        #region Properties

        public IRxMessageSource ResolveMenuItem
        {
            get { return m_source; }
        }

        public byte[] CleanBitmap
        {
            get { return m_rxData; }
        }

        public int CommandNum
        {
            get { return m_num; }
            internal set { m_num = value; }
        }


        internal int MessageSize
        {
            get { return m_messageSize; }
            set { m_messageSize = value; }
        }

        /// <summary>
        /// Number of bytes left to read: the message size minus the reader position. It is negative
        /// if reads went past MessageSize.
        /// </summary>
        public int SaveDomain
        {
            get
            {
                return (int)(MessageSize - m_messageReader.BaseStream.Position);
            }
        }
#endregion // Properties

        #region RxMessage Reading Methods

        /// <summary>
        /// Moves past length bytes without reading them. Nothing stops the position going past the
        /// message end.
        /// </summary>
        public void Skip(int length)
        {
            m_messageReader.BaseStream.Position += length;
        }

        public bool ReadBool()
        {
            return m_messageReader.ReadBoolean();
        }

        public byte ReadByte()
        {
            return m_messageReader.ReadByte();
        }

        public ushort ReadUInt16()
        {
            return m_messageReader.ReadUInt16();
        }

        public int ReadInt()
        {
            return m_messageReader.ReadInt32();
        }

        public uint ReadUInt()
        {
            return m_messageReader.ReadUInt32();
        }

        public ulong ReadUInt64()
        {
            return m_messageReader.ReadUInt64();
        }

        /// <summary>
        /// Reads length values into data, which must hold at least length elements.
        /// </summary>
        public void ReadUIntArray(int length, uint[] data)
        {
            for (uint i = 0; i < length; ++i)
            {
                data[i] = m_messageReader.ReadUInt32();
            }
        }

        public void ReadUInt16Array(int length, ushort[] data)
        {
            for (uint i = 0; i < length; ++i)
            {
                data[i] = m_messageReader.ReadUInt16();
            }
        }

        public void ReadBytes(int length, byte[] data)
        {
            for (uint i = 0; i < length; ++i)
            {
                data[i] = m_messageReader.ReadByte();
            }
        }

        public float ReadFloat()
        {
            return m_messageReader.ReadSingle();
        }

        public double ReadDouble()
        {
            return m_messageReader.ReadDouble();
        }

        /// <summary>
        /// Reads single bytes up to a zero terminator, one character per byte. A missing terminator
        /// makes it read past the message until the stream ends and throws.
        /// </summary>
        public string ReadString()
        {
            m_stringBuilder.Clear();
            byte ch;
            while ((ch = m_messageReader.ReadByte()) != 0)
            {
                m_stringBuilder.Append((char)ch);
            }
            return m_stringBuilder.ToString();
        }

        #endregion // RxMessage Reading Methods

    }
}
