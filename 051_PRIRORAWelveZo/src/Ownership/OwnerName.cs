using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Ownership
{
    /// <summary>
    ///     An owner's name.
    /// </summary>
    [Annotations.VersionOneFeature]
    public sealed class OwnerName : IEquatable<OwnerName>
    {
        /// <summary>
        ///     The length of the owner name when encoded as bytes.
        /// </summary>
        public const UInt16 LengthInBytes = 32;

        private const Int32 AsciiCodePage = 20127;

        /// <summary>
        ///     Encoding scheme used to code finalized strings into bytes, or vice versa.
        /// </summary>
        /// <remarks>
        ///     Code page '20127' is ASCII.
        /// </remarks>
        private static readonly Encoding codec = Encoding.GetEncoding(AsciiCodePage, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);

        private readonly byte[] nameBytes;

        /// <summary>
        ///     Create the owner name.
        /// </summary>
        /// <param name="asciiBytes">
        ///     The byte array representing the name. This must be exactly not null, 32 bytes, and successfully
        ///     decodable as ASCII.
        /// </param>
        /// <seealso cref="BytesDefineValidName(byte[])"/>
        public OwnerName(Byte[] asciiBytes)
        {
            // ReSharper disable once ArgumentsStyleNamedExpression
            PriroraAssert.Assert(condition: asciiBytes != null);
            // ReSharper disable once ArgumentsStyleNamedExpression
            PriroraAssert.Assert(condition: BytesDefineValidName(asciiBytes));

            // Copied so later changes to the caller's array cannot alter this name.
            this.nameBytes = (Byte[]) asciiBytes.Clone();
        }

        /// <summary>
        ///     Create the owner name.
        /// </summary>
        /// <param name="name">The name corresponding to a set of ASCII bytes.</param>
        /// <seealso cref="StringDefinesValidName"/>
        /// <seealso cref="AsciiBytes"/>
        public OwnerName(String name) : this(EncodeName(name))
        {
            // Runs after the chained constructor, so an invalid string has already thrown
            // ArgumentException from EncodeName before this check is reached.
            PriroraAssert.Assert(StringDefinesValidName(name));
        }

        /// <summary>
        /// 32 zero bytes pass validation, so None goes through the same checks as any other name.
        /// </summary>
        private OwnerName() : this(new Byte[LengthInBytes])
        {
        }

        /// <summary>
        ///     Checks whether a set of bytes can be interpreted as an ASCII owner name. This means
        ///     checking that the provided array is not <c>null</c>, is <see cref="LengthInBytes"/> long and decodes as ASCII.
        /// </summary>
        /// <param name="bytes">The byte array to validate.</param>
        /// <returns><c>true</c> if the provided array is suitable to serve as an ASCII owner name, or <c>false</c>.</returns>
        public static Boolean BytesDefineValidName(Byte[] bytes)
        {
            if (bytes == null || bytes.Length != LengthInBytes)
            {
                return false;
            }

            try
            {
                // The exception fallback throws on any byte above 0x7F; zero bytes decode without
                // error.
                codec.GetString(bytes);
            }
            catch (DecoderFallbackException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        ///     Checks whether a string can be interpreted as an ASCII owner name. This means that it does not
        ///     contain any characters which can't be converted to ASCII.
        /// </summary>
        /// <param name="str">The string to test.</param>
        /// <returns><c>true</c> if the string can represent an ASCII owner name, or <c>false</c>.</returns>
        public static Boolean StringDefinesValidName(String str)
        {
            // Also rejects names made only of whitespace.
            if (String.IsNullOrEmpty(str) || String.IsNullOrWhiteSpace(str))
            {
                return false;
            }

            var chars = str.ToCharArray();
            try
            {
                // The exception fallback makes any non-ASCII character throw, which is reported as
                // false; ASCII uses one byte per character, so at most 32 characters pass.
                return codec.GetByteCount(chars) <= LengthInBytes;
            }
            catch (EncoderFallbackException)
            {
                return false;
            }
        }

        /// <summary>
        ///     An owner name that represents no owner, equivalent to an owner name of <see cref="LengthInBytes"/> zeroed bytes.
        /// </summary>
        public static readonly OwnerName None = new OwnerName();

        private static Byte[] EncodeName(String str)
        {
            PriroraAssert.Assert(str != null);

            if (!StringDefinesValidName(str))
            {
                throw new ArgumentException("Provided string can not be represented as an owner name", nameof(str));
            }

            var source = codec.GetBytes(str);
            // Appends zero bytes up to the fixed length, e.g. a 5-byte name gets 27 zero bytes.
            return source.Concat(PadBytes(source)).ToArray();
        }

        /// <summary>
        ///     Pad the provided set of bytes to make a valid ASCII owner name.
        /// </summary>
        /// <param name="bytes">
        ///     The current set of bytes.
        ///     The length of this sequence must not exceed <see cref="LengthInBytes"/>.
        /// </param>
        /// <returns>The zeroed bytes needed to pad the provided set to <see cref="LengthInBytes"/>.</returns>
        private static IEnumerable<Byte> PadBytes(Byte[] bytes)
        {
            PriroraAssert.Assert(bytes != null);
            // ReSharper disable once ArgumentsStyleNamedExpression
            PriroraAssert.Assert(condition: bytes.Length <= LengthInBytes);

            var source = LengthInBytes - bytes.Length;
            return Enumerable.Repeat((Byte) 0, source);
        }

        /// <summary>
        ///     Get a copy of the ASCII bytes that make up this owner name.
        /// </summary>
        public Byte[] AsciiBytes => (Byte[]) this.nameBytes.Clone();

        /// <summary>
        /// Decodes the full 32 bytes and stops at the first zero byte, e.g. "Mixer" followed by 27
        /// zero bytes prints as "Mixer".
        /// </summary>
        private String Name => new String(codec.GetString(this.nameBytes).TakeWhile(c => c != 0).ToArray());

        /// <inheritdoc />
        public bool Equals(OwnerName other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Compares all 32 raw bytes, including any after the first zero, so two names whose
            // ToString text matches can still be unequal.
            return this.nameBytes.SequenceEqual(other.nameBytes);
        }

        /// <inheritdoc />
        public override bool Equals(Object obj)
        {
            return this.Equals(obj as OwnerName);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Folds every byte in order, matching the byte-wise comparison in Equals so equal
            // names hash alike.
            return this.nameBytes.Aggregate(0, (hash, b) => (hash * 397) ^ b.GetHashCode());
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return this.Name;
        }
    }
}
