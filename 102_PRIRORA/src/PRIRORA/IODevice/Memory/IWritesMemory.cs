using System;


namespace PRIRORA.IODevice.Memory
{
  /// <summary>
  /// Addresses are device-local word addresses; every write reports success as a boolean.
  /// </summary>
  public interface IWritesMemory
  {
    /// <summary>
    /// Will write a local address
    /// </summary>
    /// <param name="address">destination point in device local memory</param>
    /// <param name="theInt">value</param>
    bool WriteMemory(uint address, ushort theInt);

    /// <summary>
    /// Will write an array of integers to the port
    /// </summary>
    /// <param name="address">destination location</param>
    /// <param name="data">array of 16-bit word values</param>
    bool WriteMemory(uint address, ushort[] data);

    /// <summary>
    /// Converts the string according to the destination memory.
    ///
    ///    utf-8     = one byte per utf-8-defined character
    ///    utf-16LE  = little endian two bytes per character (windows default)
    ///
    /// If string is less than maxChars long, it is zero padded.
    /// If the string is longer, it is truncated to maxChars.
    /// </summary>
    /// <param name="address">Local HCU address of text</param>
    /// <param name="theString">Original string</param>
    /// <param name="maxWords">Maximum number of words</param>
    /// <returns>True if the string was written</returns>
    bool WriteStringToMemory(uint address, string theString, ushort maxWords, StringWriteStyles styles);
  }
}
