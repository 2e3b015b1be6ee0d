/*
 * Static lookup tables for UMP message types. Sets group the types as all defined, supported,
 * translatable to MIDI 1.0, and reserved. A private map gives each type's size in bytes.
 * UmpWordLengthByMessageType exposes those sizes in 32-bit words, which UmpMessageTranslator uses
 * to step through word arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.MidiUtilsLib.MidiV2
{
  public static class UmpMessageTypeEx
  {
    /// <summary>
    /// All defined/reserved message types
    /// </summary>
    public static readonly HashSet<UmpMessageType> AllUmpMessageTypes =
      new HashSet<UmpMessageType>(Enum.GetValues(typeof(UmpMessageType)).Cast<UmpMessageType>());

    /// <summary>
    /// Adds utility, MIDI 2.0 voice and plain data messages to the three MIDI 1.0 types listed
    /// below; none of the reserved types is included.
    /// </summary>
    public static readonly HashSet<UmpMessageType> SupportedUmpMessageTypes =
      new HashSet<UmpMessageType>(new[]
      {
        UmpMessageType.UtilityMessage,
        UmpMessageType.SystemRealTimeAndSystemCommonMessage,
        UmpMessageType.MidiV1ChannelVoiceMessage,
        UmpMessageType.DataMessageIncludingSystemExclusive,
        UmpMessageType.MidiV2ChannelVoiceMessage,
        UmpMessageType.DataMessage
      });

    /// <summary>
    /// Only these three types are decoded into MIDI 1.0 bytes. UmpMessageTranslator checks this set
    /// before it decodes anything else.
    /// </summary>
    public static readonly HashSet<UmpMessageType> SupportedUmpMidiV1MessageTypes =
      new HashSet<UmpMessageType>(new[]
      {
        UmpMessageType.SystemRealTimeAndSystemCommonMessage,
        UmpMessageType.MidiV1ChannelVoiceMessage,
        UmpMessageType.DataMessageIncludingSystemExclusive,
      });

    /// <summary>
    /// All defined but RESERVED message types
    /// </summary>
    public static readonly HashSet<UmpMessageType> ReservedUmpMessageTypes =
      new HashSet<UmpMessageType>(new[]
      {
        UmpMessageType.Reserved1,
        UmpMessageType.Reserved2,
        UmpMessageType.Reserved3,
        UmpMessageType.Reserved4,
        UmpMessageType.Reserved5,
        UmpMessageType.Reserved6,
        UmpMessageType.Reserved7,
        UmpMessageType.Reserved8,
        UmpMessageType.Reserved9,
        UmpMessageType.Reserved10
      });

    /// <summary>
    /// UMP message lengths in bytes, by message type.
    /// </summary>
    private static readonly Dictionary<UmpMessageType, int> UmpMessageLengthByMessageType =
      new Dictionary<UmpMessageType, int>
      {
        {UmpMessageType.UtilityMessage, 4},
        {UmpMessageType.SystemRealTimeAndSystemCommonMessage, 4},
        {UmpMessageType.MidiV1ChannelVoiceMessage, 4},
        {UmpMessageType.DataMessageIncludingSystemExclusive, 8},
        {UmpMessageType.MidiV2ChannelVoiceMessage, 8},
        {UmpMessageType.DataMessage, 16},

        // All Reserved message types
        {UmpMessageType.Reserved1, 4},
        {UmpMessageType.Reserved2, 4},
        {UmpMessageType.Reserved3, 8},
        {UmpMessageType.Reserved4, 8},
        {UmpMessageType.Reserved5, 8},
        {UmpMessageType.Reserved6, 12},
        {UmpMessageType.Reserved7, 12},
        {UmpMessageType.Reserved8, 16},
        {UmpMessageType.Reserved9, 16},
        {UmpMessageType.Reserved10, 16}
      };

    /// <summary>
    /// Builds a new dictionary on each access, dividing every byte size by 4. Example:
    /// DataMessage's 16 bytes give 4 words. Every listed size is a multiple of 4, so the division
    /// loses no remainder.
    /// </summary>
    public static Dictionary<UmpMessageType, int> UmpWordLengthByMessageType
    {
      // UMP message word size is 4 byes.  
      get { return UmpMessageLengthByMessageType.ToDictionary(keySelector: (x) => x.Key, elementSelector: x => x.Value/4); }
    }
  }
}
