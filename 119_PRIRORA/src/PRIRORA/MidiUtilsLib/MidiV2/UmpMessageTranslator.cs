/*
 * Converts one UMP message, starting at a given word of an int array, into a MIDI 1.0 packet and
 * returns how many words it consumed, so a caller can step to the next message. The top nibble of
 * the first word picks the message type, and the type's length in words comes from
 * UmpMessageTypeEx. System and channel-voice messages become their three trailing bytes. A run of
 * two-word sys-ex data messages is read through UmpSysExDataBytesReader until a Complete or End
 * status, then wrapped in sys-ex start and end bytes. Any other type yields a null packet.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;

namespace PRIRORA.MidiUtilsLib.MidiV2
{
  /// <summary>
  /// Translates UMP messages that encapsulate MIDI 1.0 messages to MIDI 1.0, primitively.
  /// A sequence of System Exclusive UMP data messages is accumulated within a single
  /// invocation of BuildNextMidiPacket.
  /// </summary>
  public class UmpMessageTranslator
  {
    private static readonly SeverityTraceSource TraceSource
      = new SeverityTraceSource(nameof(UmpMessageTranslator), SourceLevels.Information);

    private readonly UmpSysExDataBytesReader umpSysExDataByteReader
      = new UmpSysExDataBytesReader();

    public UmpMessageTranslator()
    {
    }

    /// <summary>
    /// Build a single midi packet, with MIDI 1.0 bytes, if possible.
    /// Returns the number of words processed.
    /// </summary>
    public int BuildNextMidiPacket(int[] data, int startIndex, ulong midiTimeStamp, out MidiPacket midiPacket)
    {
      // The word is reversed when MidiUtils.IsUmpLittleEndian, so that ump[0] is then read as the
      // byte carrying the type nibble.
      byte[] ump = BitConverter.GetBytes(data[startIndex]);
      if (MidiUtils.IsUmpLittleEndian)
      {
        Array.Reverse(ump);
      }

      // Example: a first byte of 0x30 gives type 3, the sys-ex data message, which is two words
      // long.
      UmpMessageType umpMessageType = (UmpMessageType) ((ump[0] & 0xF0) >> 4);
      int messageTypeWordCount = UmpMessageTypeEx.UmpWordLengthByMessageType[umpMessageType];

      if (!UmpMessageTypeEx.SupportedUmpMidiV1MessageTypes.Contains(umpMessageType))
      {
        TraceSource.TraceEvent(TraceEventType.Error, 0,
          string.Format(
            "Expected UMP message type that encapsulates a MIDI 1.0 message, received {0} instead, skipping message.",
            umpMessageType));
        midiPacket = null;
        // Unsupported types still return their full word length, so the caller skips the whole
        // message rather than a single word.
        return messageTypeWordCount;
      }

      // The checks above read only the first word; this asserts that every word of the message
      // lies inside the array.
      PriroraAssert.Assert(startIndex + messageTypeWordCount - 1 < data.Length);

      if (umpMessageType == UmpMessageType.SystemRealTimeAndSystemCommonMessage)
      {
        // Bytes 1 to 3 are copied unchanged as MIDI 1.0 status and data, so the packet always
        // holds three bytes.
        byte[] midiV1MessageBytes = {ump[1], ump[2], ump[3]};
        midiPacket = new MidiPacket(midiTimeStamp, midiV1MessageBytes);
        if (TraceSource.Switch.ShouldTrace(TraceEventType.Verbose))
        {
          TraceSource.TraceEvent(TraceEventType.Verbose, 0,
            string.Format("Received UMP '{0}' with bytes 0x{1:x2}, 0x{2:x2}, 0x{3:x2}",
              umpMessageType.ToDescription(), ump[1], ump[2], ump[3])
          );
        }
      }
      else if (umpMessageType == UmpMessageType.MidiV1ChannelVoiceMessage)
      {
        byte[] midiV1MessageBytes = {ump[1], ump[2], ump[3]};
        midiPacket = new MidiPacket(midiTimeStamp, midiV1MessageBytes);
        if (TraceSource.Switch.ShouldTrace(TraceEventType.Verbose))
        {
          TraceSource.TraceEvent(TraceEventType.Verbose, 0,
            string.Format("Received UMP '{0}' with bytes 0x{1:x2}, 0x{2:x2}, 0x{3:x2}",
              umpMessageType.ToDescription(), ump[1], ump[2], ump[3])
          );
        }
      }
      // 0x3_ where 0x3 is data message including a MIDI 1.0 system exclusive
      else if (umpMessageType == UmpMessageType.DataMessageIncludingSystemExclusive)
      {
        // Assume this mess of double UMPs, wait until end of message...
        int currentStartIndex = startIndex;
        LinkedList<byte> tmpMidiV1Bytes = new LinkedList<byte>();
        bool ranOutOfData = false;
        // Valid initialization value
        UmpSysExStatus umpSysExStatus = UmpSysExStatus.Start;
        // Counts every word consumed across the whole sequence; this count, not one message
        // length, is returned.
        int totalSize = 0;
        // Each pass reads one two-word message. Statuses other than Complete and End mean more
        // payload follows.
        while (umpSysExStatus != UmpSysExStatus.Complete
               && umpSysExStatus != UmpSysExStatus.End)
        {
          // Example: with 5 words and a current index of 4, 4 > 5 - 2, so the sequence counts as
          // truncated.
          if (currentStartIndex > data.Length - messageTypeWordCount)
          {
            ranOutOfData = true;
            break;
          }

          byte[] dataBytes;
          umpSysExStatus = umpSysExDataByteReader.ReadUmpSysExDataBytes(
            data,
            currentStartIndex,
            out dataBytes);
          tmpMidiV1Bytes.AddRange(dataBytes);
          currentStartIndex += messageTypeWordCount;
          totalSize += messageTypeWordCount;
        }

        if (ranOutOfData)
        {
          TraceSource.TraceEvent(TraceEventType.Error, 0,
            "Ran out of data reading sequence of sys. ex. UMP data messages. " +
            $"sysExMessageWordIndex {currentStartIndex} > data.Length {data.Length} - messageTypeWordCount {messageTypeWordCount}");
          // A truncated sequence gives a null packet, but the words already read are still counted
          // and returned.
          midiPacket = null;
        }
        else
        {
          // Framing is added only after the loop, so the payload bytes of every message stay
          // contiguous between the start and end bytes.
          tmpMidiV1Bytes.AddFirst(MidiMsgIdEx.SysexStatusByte);
          tmpMidiV1Bytes.AddLast(MidiMsgIdEx.EndOfSysexByte);
          // A count of two means that only the framing bytes are present, because every message
          // carried zero data bytes.
          if (tmpMidiV1Bytes.Count <= 2)
          {
            TraceSource.TraceEvent(TraceEventType.Warning, 0,
              $"Received UMP sys. ex. message with no data bytes with status {umpSysExStatus}.");
            midiPacket = null;
          }
          else
          {
            if (TraceSource.Switch.ShouldTrace(TraceEventType.Verbose))
            {
              TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                  $"Received UMP '{umpMessageType.ToDescription()}', with {totalSize} words, final status {umpSysExStatus}.");
            }
            midiPacket = new MidiPacket(midiTimeStamp, tmpMidiV1Bytes.ToArray());
          }
        }
        // The earlier whole-message assertion lets the first pass read, so at least one message's
        // words are expected in the count.
        PriroraAssert.Assert(totalSize >= messageTypeWordCount);
        return totalSize;
      }
      else
      {
        TraceSource.TraceEvent(TraceEventType.Error, 0,
          $"Received an unexpected UMP MIDI Message type {umpMessageType}.");
        midiPacket = null;
      }

      return messageTypeWordCount;
    }
  }
}
