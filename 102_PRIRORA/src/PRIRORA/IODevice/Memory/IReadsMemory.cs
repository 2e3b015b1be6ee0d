using System;


namespace PRIRORA.IODevice.Memory
{
  /// <summary>
  /// Lengths are counted in 16-bit words; in UTF-16LE one word holds one character, while in UTF-8
  /// one word holds two bytes.
  /// </summary>
  public interface IReadsMemory
  {
    /// <summary>
    /// Converts the string according to the encoding setting
    ///
    ///    utf-8     = one byte per utf-8-defined character
    ///    utf-16LE  = little endian two bytes per character (windows default)
    ///
    /// If string is less than maxChars long, it is zero padded.
    /// If the string is longer, it is truncated to maxChars.
    /// </summary>
    /// <param name="theString">Original string</param>
    /// <param name="maxWords">Maximum number of words</param>
    /// <param name="result">Array of words in the right encoding</param>
    /// <returns>True if the string was converted</returns>
    bool ConvertStringToWords(string theString, ushort maxWords, StringWriteStyles styles, out ushort[] result);

    /// <summary>
    /// Inverse of ConvertStringToWords(string, ...)
    /// </summary>
    /// <param name="words">Words from the HCU memory</param>
    string ConvertWordsToString(ushort[] words);

    /// <summary>
    /// Reads a single word from HCU memory at the specified address.
    /// </summary>
    /// <param name="address">HCU memory address</param>
    /// <returns>Memory word</returns>
    ushort ReadMemory(uint address);

    /// <summary>
    /// Reads value from HCU memory at the specified address.
    /// </summary>
    /// <param name="address">HCU memory address</param>
    /// <param name="length">Length</param>
    ushort[] ReadMemory(uint address, uint length);

    /// <summary>
    /// Reads a number of characters starting from the specified address.
    /// </summary>
    /// <param name="address">Address of the first character in HCU local memory</param>
    /// <param name="maxWords">Maximum number of words</param>
    /// <returns>Text</returns>
    string ReadMemoryAsString(uint address, uint maxWords);

    /// <summary>
    /// Reads 12-bit device identification
    /// </summary>
    /// <returns>12-bit Device identification value</returns>
    ushort ReadId(uint address);
  }
}
