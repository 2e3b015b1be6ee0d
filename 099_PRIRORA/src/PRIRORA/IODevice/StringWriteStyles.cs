namespace PRIRORA.IODevice
{
    using System;

    /// <summary>
    /// Provides styles by which to transform a raw string into another string to be written to or read from a device.
    /// </summary>
    [Flags]
    public enum StringWriteStyles
    {
        /// <summary>
        /// Passes the raw string directly to the underlying serial buffer without any further transformations.
        /// </summary>
        Natural = 1 << 0,

        /// <summary>
        /// Fills the provided string out to the specified size param with space characters to the right of the string.
        /// Returns a null string if the string exceeds the specified length.
        /// </summary>
        PadSpace = 1 << 1,

        /// <summary>
        /// Right justifies the string and adds space characters on the left of the string to pad to the specified
        /// size param. Returns null string if the string exceeds the specified length.
        /// </summary>
        RightJustify = 1 << 2,

        /// <summary>
        /// Truncates any string that is longer than the specified size at the specified size, for example the style type
        /// <see cref="RightJustify" /> will null-return by default, but with the no truncate will return a truncated string.
        /// </summary>
        NoTruncate = 1 << 3,

        /// <summary>
        /// A string longer than the memory words allow is cut to fit (IODevice.Memory's default
        /// style for name strings).
        /// </summary>
        Truncate = 1 << 4,

        /// <summary>
        /// A string shorter than the memory words is kept at full width, filled with zero bytes
        /// (IODevice.Memory ReaderWriter).
        /// </summary>
        Pad = 1 << 5,

        /// <summary>
        /// With <see cref="Pad" />, the zero bytes go before the string rather than after it.
        /// </summary>
        Right = 1 << 6,
    }
}
