/*
 * Decodes one two-word UMP sys-ex data message into its status nibble and its payload bytes;
 * UmpMessageTranslator then joins the payloads across a sequence.
 */
using System;

namespace PRIRORA.MidiUtilsLib.MidiV2
{
  public class UmpSysExDataBytesReader
  {
    private const int UmpIndexOfMidiV1StatusByte = 2;

    public UmpSysExDataBytesReader()
    {
    }

    /// <summary>
    /// Read whatever data bytes are available in this 8-byte message,
    /// and return the remaining status of the message.
    /// </summary>
    public UmpSysExStatus ReadUmpSysExDataBytes(int[] data, int startIndex, out byte[] dataBytes)
    {
      byte[] wordA = BitConverter.GetBytes(data[startIndex]);
      byte[] wordB = BitConverter.GetBytes(data[startIndex + 1]);
      if (MidiUtils.IsUmpLittleEndian)
      {
        Array.Reverse(wordA);
        Array.Reverse(wordB);
      }
      byte[] combined = new byte[wordA.Length + wordB.Length];
      System.Buffer.BlockCopy(wordA, 0, combined, 0, wordA.Length);
      System.Buffer.BlockCopy(wordB, 0, combined, wordA.Length, wordB.Length);

      // Byte 1 of the combined message holds the status in its high nibble and the byte count in
      // its low nibble. Example: 0x13 gives status 1 and three data bytes, copied from bytes 2 to
      // 4.
      UmpSysExStatus umpSysExStatus = (UmpSysExStatus) ((combined[UmpIndexOfMidiV1StatusByte - 1] & 0xF0) >> 4);
      int numBytes = combined[UmpIndexOfMidiV1StatusByte - 1] & 0x0F;

      dataBytes = new byte[numBytes];
      for (int i = 0; i < numBytes; i++)
      {
        dataBytes[i] = combined[i + UmpIndexOfMidiV1StatusByte];
      }
      return umpSysExStatus;
    }
  }
}
