/*
 * Base for memory blocks exactly one 16-bit word long. Subclasses supply Value and
 * ProcessNewWordFromMemory. The base writes Value when the block is writable and otherwise hands
 * each word read from memory to ProcessNewWordFromMemory, both at initialisation and on each
 * change notification.
 */
#region Using directives

using System;
using System.Linq;
using PRIRORA.IODevice.Parameter;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.IODevice.Memory
{
    public abstract class WordInMemory: BlockOfMemory
    {
        /// <summary>
        /// 16 bits divided by 8 gives 2 bytes.
        /// </summary>
        public const int LengthInBytes = BitsPerWord / 8;
        public const int LengthInWords = 1;
        public const int BitsPerWord = 16;

        public abstract ushort Value { get; }
        public override ushort MaxWords => 1;
        public virtual DeviceParameter[] DeviceParameters => null;

        protected abstract void ProcessNewWordFromMemory(ushort newWord);

        protected internal WordInMemory(IContext context, uint localAddress) : base(context, localAddress) { }

        /// <summary>
        /// A writable block writes its Value and does no read. A read-only block reads one word and
        /// processes it, unless no reader is available.
        /// </summary>
        protected virtual void InitialiseMemory()
        {
            if (CanBeWrittenTo)
            {
                MemoryWriter?.WriteMemory(LocalAddress, Value);

                return;
            }

            if (ReadValueFromMemory(out var theInt)) ProcessNewWordFromMemory(theInt);
        }

        public bool ReadValueFromMemory(out ushort value)
        {
            value = 0;

            var theReader = MemoryReader;

            if (theReader == null) return false;

            value = theReader.ReadMemory(LocalAddress);

            return true;
        }

        /// <summary>
        /// Takes the window's current word, advances the window by one and reports one word
        /// consumed. localAddress is not used because the block has only one word.
        /// </summary>
        public sealed override ushort HandleMemoryChanged(MemoryWindow memoryWindow, uint localAddress)
        {
            var theWord = memoryWindow.GetCurrent().GetWord();

            memoryWindow.Move(1);

            ProcessNewWordFromMemory(theWord);

            return 1;
        }

        public bool WriteCurrentValueToMemory()
        {
            if (!CanBeWrittenTo) return false;
            var theWriter = MemoryWriter;
            return theWriter != null && theWriter.WriteMemory(LocalAddress, Value);
        }

        /// <summary>
        /// DeviceParameters is null unless a subclass overrides it, in which case every parameter
        /// is disposed before the base disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                    DeviceParameters?.DisposeAll();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Returns the indices of the bits that differ. For example, 0b0101 and 0b0110 differ at
        /// bits 0 and 1, giving [0, 1].
        /// </summary>
        public static int[] DiffByBitIndex(ushort firstWord, ushort secondWord) =>
            Enumerable.Range(0, BitsPerWord)
                .Where(bitIndex => BitIsDifferent(firstWord, secondWord, bitIndex))
                .ToArray();

        private static bool BitIsDifferent(ushort firstWord, ushort secondWord, int bitIndex)
        {
            var theBit = 1 << bitIndex;
            return (firstWord & theBit) != (secondWord & theBit);
        }
    }
}
