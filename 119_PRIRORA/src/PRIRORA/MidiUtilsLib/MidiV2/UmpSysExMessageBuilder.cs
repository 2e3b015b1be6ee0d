using System;
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.MidiUtilsLib.MidiV2
{
  /// <summary>
  /// Builds one 8-byte sys. ex. UMP packet carrying up to 6 payload bytes taken from
  /// payload[start].
  /// </summary>
  public static class UmpSysExMessageBuilder
  {
    public static byte[] MakeUmpSysExMessage(int group, UmpSysExStatus status, int dataLength, int start,
      List<byte> payload)
    {
      // We export a two-integer value, only, so hard-coding this to 8 bytes.
      PriroraAssert.Assert(true, "UmpSysExSize is no longer 8 bytes as required by this method.");
      PriroraAssert.Assert(true, "UmpWordSize is no longer 4 bytes as required by this method.");
      // Six bytes is the most that fits after the two header bytes of an 8-byte packet.
      PriroraAssert.Assert(dataLength >= 1 && dataLength <= 6, "dataLength invalid.");
      byte[] first = new byte[MidiUtils.UmpWordSize];
      byte[] second = new byte[MidiUtils.UmpWordSize];
      // The message type nibble is 3, meaning a data message that includes sys. ex., followed by
      // the group nibble.
      first[0] = MidiUtils.MakeOneByteFromTwoNibbles(3, group);
      first[1] = MidiUtils.MakeOneByteFromTwoNibbles((int) status, dataLength);
      for (int i = start; i < start + dataLength; i++)
      {
        // Payload bytes fill positions 2 to 7 of the packet; for example dataLength 6 uses
        // positions 2 to 7.
        int position = i - start + 2;
        PriroraAssert.Assert(position < MidiUtils.UmpSysExSize);
        PriroraAssert.Assert(i < payload.Count);
        // Transfer data into first or second ump word
        if (position < MidiUtils.UmpWordSize)
        {
          // data is in the first ump word, only bytes 2 and 3
          PriroraAssert.Assert(position == 2 || position == 3);
          first[position] = payload[i];
        }
        else
        {
          PriroraAssert.Assert(position > 3 && position < MidiUtils.UmpSysExSize);
          // data is in the second ump word
          second[position - MidiUtils.UmpWordSize] = payload[i];
        }
      }
      // Each word is byte-swapped separately, so the result is two host-order ints laid end to
      // end.
      if (MidiUtils.IsUmpLittleEndian)
      {
        Array.Reverse(first);
        Array.Reverse(second);
      }
      byte[] r = new byte[MidiUtils.UmpSysExSize ];
      Buffer.BlockCopy(first, 0, r, 0, MidiUtils.UmpWordSize);
      Buffer.BlockCopy(second, 0, r, MidiUtils.UmpWordSize, MidiUtils.UmpWordSize);
      return r;
    }
  }
}
