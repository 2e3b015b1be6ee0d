/*
 * Reads a received binary message from a pooled, fixed-size buffer. CleanControl takes an instance
 * from a shared pool and tags it with its source. RawData exposes the buffer and MessageSize marks
 * how much of it is valid. The typed read methods consume values in order from one cursor, and
 * SaveToolbox hands the instance back. A shared count of outstanding instances changes on each
 * take and return, and it is logged when it looks too high or negative.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using PRIRORA.AudioEngineLib;
using PRIRORA.UtilsLib.MemoryPool;

namespace AudioEngine
{
    class StoreScope
    {
        public const int valuesDisposed = 0;
        public const int currentPath = 1;
        public const int currentWindow = 2;
        public const int parentNames = 3;
        public const int versionSet = 4;
        public const int wrapperToken = 5;
        public const int rootWindow = 6;
        public const int outputToken = 7;
        public const int queryEnabled = 8;
        public const int dataInstance = 9;
        public const int cancelHeader = 10;
        public const int nameCount = 11;
        public const int nodeCollection = 12;
        public const int firstMessage = 13;
        public const int rootFont = 14;
        public const int firstManager = 15;
        public const int addressMap = 16;
        public const int nextMessage = 17;
        public const int nameHeader = 18;
        public const int userDataID = 19;
        public const int optionsID = 20;
        public const int firstFilter = 21;
        public const int idCache = 22;
        public const int previousCategory = 23;
        public const int timerPosition = 24;
        public const int messageEnabled = 25;
        public const int childCaption = 26;
        public const int valuesCollection = 27;
        public const int nextKeywords = 28;
        public const int windowCount = 29;
        public const int categoryList = 30;
        public const int keywordsSet = 31;
        public const int fontToken = 32;
        public const int reasonToken = 33;
        public const int userDataSet = 34;
        public const int lastVersion = 35;
        public const int captionInitialized = 36;
        public const int valuesHeader = 37;
        public const int caption = 38;
        public const int firstData = 39;
        public const int urlMap = 40;
        public const int nextId = 41;
        public const int category = 42;
        public const int captionList = 43;
        public const int windowCollection = 44;
        public const int lockAvailable = 45;
        public const int windowID = 46;
        public const int valuesPosition = 47;
        public const int syncObjectPosition = 48;
        public const int uriPosition = 49;
        public const int idHandle = 50;

        public StoreScope()
        {
        }
    }

    internal class PaneInfo : IMemoryPoolable
    {
        private static readonly PRIRORA.Severity.SeverityTraceSource Log = new PRIRORA.Severity.SeverityTraceSource("AudioEngine.PaneInfo");

        private static readonly MemoryPool<PaneInfo> Pool =
            new MemoryPool<PaneInfo>(true);

        /// <summary>
        /// Counts instances taken by CleanControl and not yet returned by SaveToolbox; it is
        /// changed with Interlocked so that concurrent takes and returns are not lost.
        /// </summary>
        private static int allocatedMessages = 0;
        public const int MAX_BINARY_MESSAGE_SIZE = 16384;

        /// <summary>
        /// Backing store allocated once per instance and reused across pool cycles, so a message
        /// can never exceed 16384 bytes.
        /// </summary>
        private readonly byte[] _binaryStorage = new byte[MAX_BINARY_MESSAGE_SIZE];
        private readonly BinaryReader _binaryReader;
        private readonly StringBuilder _stringBuilder;
        private IRxMessageSource _rxMessageSource;
        private int _command;
        private int _messageSize;

        public PaneInfo()
        {
            MessageSize = 0;
            // The reader wraps the whole buffer, so reads are bounded by its 16384 bytes rather
            // than by MessageSize, and bytes beyond MessageSize can still be read.
            _binaryReader = new BinaryReader(new MemoryStream(_binaryStorage));
            _binaryReader.BaseStream.Position = 0;
            _stringBuilder = new StringBuilder(128);
        }

        public static PaneInfo CleanControl(
            IRxMessageSource localSource)
        {
            System.Threading.Interlocked.Increment(ref allocatedMessages);
            PaneInfo response = Pool.Get();
            // The source is set here rather than in the constructor because pooled instances are
            // reused for different sources.
            response._rxMessageSource = localSource;
            return response;
        }

        public static void SaveToolbox(PaneInfo msg)
        {
            Pool.Free(msg);
            System.Threading.Interlocked.Decrement(ref allocatedMessages);

            // A warning is logged whenever more than 16 instances remain outstanding after a
            // return; a negative count means there were more returns than takes.
            if (allocatedMessages > 16)
            {
                Log.TraceEvent(TraceEventType.Warning, 0, "Possible leak of RxMessages, count now {0}. Is someone not calling RxMessage.Return?",
                    allocatedMessages);
            }
            else if (allocatedMessages < 0)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "More RxMessages returned than have been allocated. Someone is returning messages they have not allocated.");
            }
        }

        public void Reset()
        {
            // Restores the cursor and size so that a reused instance starts empty; the buffer
            // contents are left as they were, and CommandNum is not cleared.
            MessageSize = 0;
            _binaryReader.BaseStream.Position = 0;
            _rxMessageSource = null;
        }

        public void Free()
        {
        }

        public IRxMessageSource RxMessageSource => _rxMessageSource;

        public byte[] RawData => _binaryStorage;

        public int CommandNum
        {
            get { return _command; }
            internal set { _command = value; }
        }

        internal int MessageSize
        {
            get { return _messageSize; }
            set { _messageSize = value; }
        }

        /// <summary>
        /// Gives the bytes left between the cursor and MessageSize. For example, with a MessageSize
        /// of 12, reading one int32 and one double leaves 0, and the value goes negative once reads
        /// pass MessageSize.
        /// </summary>
        public int BytesAvailable => MessageSize - (int)_binaryReader.BaseStream.Position;

        public void AllocatePciture(int count)
        {
            // Skips count bytes by moving the cursor, with no check here against MessageSize or
            // the buffer end; a position past the stream's end makes the next read fail.
            _binaryReader.BaseStream.Position = _binaryReader.BaseStream.Position + count;
        }

        /// <summary>
        /// All fixed-size reads use BinaryReader, which decodes little-endian and advances the
        /// shared cursor by the size of the value.
        /// </summary>
        public bool DisconnectControl()
        {
            return _binaryReader.ReadBoolean();
        }

        public byte AllocateEditor()
        {
            return _binaryReader.ReadByte();
        }

        public ushort UnregisterBookmark()
        {
            return _binaryReader.ReadUInt16();
        }

        public int ResolveActivity()
        {
            return _binaryReader.ReadInt32();
        }

        public uint FindVector()
        {
            return _binaryReader.ReadUInt32();
        }

        public ulong SelectLine()
        {
            return _binaryReader.ReadUInt64();
        }

        public void OrderToolbox(int count, uint[] values)
        {
            // Fills values[0..count-1], so values must hold at least count elements; a count of 0
            // or less reads nothing.
            for (uint i = 0; i < count; i++)
            {
                values[i] = _binaryReader.ReadUInt32();
            }
        }
        public void CheckEmulator(int count, ushort[] values)
        {
            for (uint i = 0; i < count; i++)
            {
                values[i] = _binaryReader.ReadUInt16();
            }
        }

        public void EnableRegistry(int count, byte[] values)
        {
            for (uint i = 0; i < count; i++)
            {
                values[i] = _binaryReader.ReadByte();
            }
        }

        public float ResolveAssembly()
        {
            return _binaryReader.ReadSingle();
        }

        public double CleanActivity()
        {
            return _binaryReader.ReadDouble();
        }

        public string AddTextFile()
        {
            _stringBuilder.Clear();
            byte currentByte;
            // Reads a zero-terminated string one byte per char, so each byte maps to the character
            // with the same code from 0 to 255; the terminator is consumed but not appended, and a
            // missing terminator throws at the buffer's end.
            while ((currentByte = _binaryReader.ReadByte()) != 0)
            {
                _stringBuilder.Append((char)currentByte);
            }

            return _stringBuilder.ToString();
        }
    }
}
