/*
 * Reads and writes words in a device's memory block through the context's memory controller.
 * Addresses are relative to the block and are shifted by BlockOffset, and the position in a daisy
 * chain is passed along as well. The controller returns stamped words, in which each 32-bit value
 * carries a header id in its low half and data in its high half. Strings are converted to and from
 * words with the context's text encoding, two bytes per word.
 */
#region Using directives

using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.IODevice.Memory
{
    public class ReaderWriter: IReadsMemory, IWritesMemory
    {
        #region Fields

        public const int BytesPerWord = 2;
        private readonly IMemoryContext agreementType;

        #endregion

        #region Construction

        public ReaderWriter(IMemoryContext context)
        {
            agreementType = context;
        }

        #endregion

        #region Properties

        public IMemoryContext Context => agreementType;

        /// <summary>
        /// Falls back to position 0 when the context has no daisy-chain element.
        /// </summary>
        private int IndexInChain
            => Context.DaisyChainElement?.IndexInChain ?? 0;

        #endregion

        #region Memory handling

        /// <summary>
        /// Rejects ranges that end past BlockSize before asking the controller. A null controller
        /// or a null result throws rather than returning a partial read.
        /// </summary>
        public uint[] GetStampedWords(uint address, uint length)
        {
            if (address + length > Context.BlockSize)
                throw new ArgumentException("Requested memory block is too large", nameof(length));

            var mgr = Context.MemoryController;

            if (mgr == null) throw new InvalidOperationException("Context provides null memory controller");

            try
            {
                var theResult = mgr.GetMemory(IndexInChain, (int)(address + Context.BlockOffset), (int)length);

                if (theResult == null) throw new ApplicationException(
                    $"Unable to read {length} bytes of data from address {address}");

                return theResult;
            }
            catch (ArgumentException)
            {
                throw;
            }
        }

        #endregion

        #region Conversion to and from raw data

        public bool ConvertStringToWords(string theString, ushort maxWords, StringWriteStyles styles,
            out ushort[] result)
        {
            result = new ushort[0];
            // For example, maxWords 4 gives an 8-byte buffer, which caps how much of the string is
            // encoded.
            var maxByteCount = maxWords * BytesPerWord;
            var theChars = theString.ToCharArray();
            var theBytes = new byte[maxByteCount];
            int outputByteCount;
            bool didCompleteConversion;
            try
            {
                // Because flush is true, didCompleteConversion is false only when characters were
                // left over because the buffer ran out.
                Context.TextEncoding.GetEncoder().Convert(theChars, 0, theChars.Length, theBytes, 0,
                    theBytes.Length, true, out _, out outputByteCount, out didCompleteConversion);
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }
            catch (ArgumentNullException)
            {
                return false;
            }
            catch
            {
                return false;
            }

            // With NoTruncate, an overlong string is refused; without it, the bytes that fit are
            // used.
            if (!didCompleteConversion && styles.HasFlag(StringWriteStyles.NoTruncate))
            {
                Context.Trace.TraceEvent(TraceEventType.Warning, 0,
                    "String \"{0}\" is too long to be written without truncation", theString);

                return false;
            }

            byte[] cropped;

            if (outputByteCount != theBytes.Length)
            {
                if (styles.HasFlag(StringWriteStyles.Pad))
                {
                    // Right-aligns the encoded bytes. For example, 3 bytes in an 8-byte buffer
                    // start at index 5, with zeros before them.
                    if (styles.HasFlag(StringWriteStyles.Right))
                    {
                        cropped = new byte[maxByteCount];
                        var emptyBytes = maxByteCount - outputByteCount;
                        Buffer.BlockCopy(theBytes, 0, cropped, emptyBytes, outputByteCount);
                    }
                    else
                    {
                        // Left-aligned padding: the unused tail of theBytes is still zero from
                        // allocation.
                        cropped = theBytes;
                    }
                }
                else
                {
                    // An odd byte count keeps one trailing zero byte because words are built from pairs,
                    // for example 5 bytes give 3 words.
                    cropped = theBytes.Take(outputByteCount + outputByteCount % BytesPerWord).ToArray();
                }
            }
            else
            {
                cropped = theBytes;
            }

            // Each pair of bytes becomes one word through BitConverter, so the machine's byte
            // order applies.
            result = new ushort[cropped.Length / BytesPerWord];

            for (var idx = 0; idx < result.Length; idx++)
                result[idx] = BitConverter.ToUInt16(cropped, idx * BytesPerWord);

            Context.Trace.TraceEvent(TraceEventType.Verbose, 0, "ConvertStringToWords(\"{0}\") converted to [{1}]",
                theString, result.AsString());

            return true;
        }

        public string ConvertWordsToString(ushort[] words)
        {
            // Stops at the first all-zero word and decodes every byte before it. For example, on a
            // little-endian machine [0x6261, 0x0063, 0] gives bytes 61 62 63 00, and the final NUL
            // byte is decoded too. Words that start with a zero word decode to an empty string.
            var bytes = words.TakeWhile(w => w != '\0').SelectMany(BitConverter.GetBytes).ToArray();
            var theString = Context.TextEncoding.GetString(bytes);

            Context.Trace.TraceEvent(TraceEventType.Verbose, 0, "ConvertWordsToString([{0}]) converted to \"{1}\"",
                words.AsString(), theString);

            return theString;
        }

        #endregion

        #region Memory reading

        public ushort[] ReadMemory(uint address, uint length)
        {
            var newData = GetStampedWords(address, length);

            var words = newData.GetWords().ToArray();

            Context.Trace.TraceEvent(TraceEventType.Verbose, 0, "ReadMemory(@{0}) read [{1}]", address,
                words.AsString());

            return words;
        }

        public string ReadMemoryAsString(uint address, uint maxWords)
        {
            var newData = GetStampedWords(address, maxWords);

            var words = newData.GetWords().ToArray();
            var theString = ConvertWordsToString(words);

            Context.Trace.TraceEvent(TraceEventType.Verbose, 0, "ReadMemoryAsString(@{0}) read \"{1}\"", address,
                theString);

            return theString;
        }

        public ushort ReadMemory(uint address)
        {
            var theWord = GetStampedWords(address, 1)[0].GetWord();

            Context.Trace.TraceEvent(TraceEventType.Verbose, 0, "ReadMemory(@{0}) read [{1}]", address, theWord);

            return theWord;
        }

        /// <summary>
        /// Returns only the header id of the stamped word, not its data.
        /// </summary>
        public ushort ReadId(uint address)
            => GetStampedWords(address, 1).First().GetHeaderId();

        #endregion

        #region Memory writing

        public bool WriteMemory(uint address, ushort theInt)
            => WriteMemory(address, new[] {theInt});

        /// <summary>
        /// Unlike reading, a missing controller makes this return false instead of throwing, while
        /// an out-of-range block still throws.
        /// </summary>
        public bool WriteMemory(uint address, ushort[] data)
        {
            if (address + data.Length > Context.BlockSize)
                throw new ArgumentException("Requested memory block is too large", nameof(data));

            var mgr = Context.MemoryController;

            if (mgr == null) return false;

            mgr.SetMemory(IndexInChain, (int)(Context.BlockOffset + address), data);

            Context.Trace.TraceEvent(TraceEventType.Verbose, 0, "WriteMemory(@{0}) wrote [{1}]", address, data.AsString());

            return true;
        }

        /// <summary>
        /// Returns false when the string cannot be converted under the given styles or the write
        /// fails; nothing is written in the first case.
        /// </summary>
        public bool WriteStringToMemory(uint address, string theString, ushort maxWords, StringWriteStyles styles)
        {
            Context.Trace.TraceEvent(TraceEventType.Verbose, 0, "WriteStringToMemory(@{0}, {1})", address, theString);

            if (!ConvertStringToWords(theString, maxWords, styles, out var theWords)) return false;

            if (!WriteMemory(address, theWords)) return false;

            Context.Trace.TraceEvent(TraceEventType.Verbose, 0, "WriteStringToMemory(@{0}) wrote [{1}]", address, theString);

            return true;
        }

        #endregion
    }
}
