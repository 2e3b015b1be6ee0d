/*
 * Builds two-way maps between MCU note-on numbers and (control message, index) pairs, plus a tally
 * expectation kept per message. For each message, a code from the additional dictionary wins over
 * the default one. The constructor builds the note-to-message map first, and the reverse map is
 * then derived from it. Incoming notes are resolved with GetControlMessageForNoteOnValue. Outgoing
 * messages are resolved with GetMidiNoteOnValueFromControlMessageAndChannel, which returns
 * int.MaxValue when there is no code.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl
{
  public class McuNoteOnMidiCodeLookup
  {
    private readonly McuMidiCodeDictionary _defaultMidiCodeDictionary;
    private readonly McuMidiCodeDictionary _additionalMidiCodeDictionary;

    private readonly Dictionary<int, ControlMessageAndIndex> _noteOnValueToControlMessageAndIndex = new Dictionary<int, ControlMessageAndIndex>();
    /// <summary>
    /// Not readonly, because it is replaced once the forward map has been built.
    /// </summary>
    private Dictionary<ControlMessageAndIndex, int> _controlMessageAndIndexToNoteOnValue = new Dictionary<ControlMessageAndIndex, int>();
    private readonly Dictionary<DawControlMessage, bool?> _tallyExpectationOverrides = new Dictionary<DawControlMessage, bool?>();

    /// <summary>
    /// Per-strip messages that take a block of consecutive note numbers, one per index 0 to 7.
    /// Example: if Solo's code is N, index 3 is N+3.
    /// </summary>
    private static readonly Dictionary<DawControlMessage, int> DaControlMessageToCombinedTableSize =
      new Dictionary<DawControlMessage, int>
      {
        {DawControlMessage.RecReady, 8},
        {DawControlMessage.Solo, 8},
        {DawControlMessage.Cut, 8},
        {DawControlMessage.Select, 8},
        {DawControlMessage.ChVSel, 8},
        {DawControlMessage.Touched, 8},
        {DawControlMessage.McuUnknown1, 8},
      };

    public McuNoteOnMidiCodeLookup(McuMidiCodeDictionary defaultMidiCodeDictionary, McuMidiCodeDictionary additionalMidiCodeDictionary = null)
    {
      _defaultMidiCodeDictionary = defaultMidiCodeDictionary;
      _additionalMidiCodeDictionary = additionalMidiCodeDictionary;

      BuildNoteOnValueToControlMessageAndIndexDictionary();
      BuildControlMessageAndIndexToNoteOnValueDictionary();
    }

    public ControlMessageAndIndex GetControlMessageForNoteOnValue(int noteOnValue)
    {
      return _noteOnValueToControlMessageAndIndex.ContainsKey(noteOnValue) ? _noteOnValueToControlMessageAndIndex[noteOnValue] : null;
    }

    /// <summary>
    /// The channel is used as the index. A message outside the block table only has index 0, so any
    /// other channel returns int.MaxValue. The tally flag is looked up per message, not per
    /// channel.
    /// </summary>
    public int GetMidiNoteOnValueFromControlMessageAndChannel(DawControlMessage message, int channel, out bool? tallyExpected)
    {
      var key = new ControlMessageAndIndex(message, channel);
      if (_controlMessageAndIndexToNoteOnValue.ContainsKey(key))
      {
        _tallyExpectationOverrides.TryGetValue(message, out tallyExpected);
        return _controlMessageAndIndexToNoteOnValue[key];
      }

      tallyExpected = null;
      return int.MaxValue;
    }

    private void BuildNoteOnValueToControlMessageAndIndexDictionary()
    {
      // Every enum value is tried, and those with no code in either dictionary are skipped.
      foreach (DawControlMessage defMsg in Enum.GetValues(typeof(DawControlMessage)))
      {
        var startCode = GetNoteOnCodeForDawControlMessage(defMsg, out var tallyExpected);
        if (startCode == int.MaxValue)
          continue;

        if (DaControlMessageToCombinedTableSize.ContainsKey(defMsg))
        {
          for (var i = 0; i < DaControlMessageToCombinedTableSize[defMsg]; i++)
            AddItemToNoteOnLookup(startCode + i, new ControlMessageAndIndex(defMsg, i), tallyExpected);
        }
        else
        {
          AddItemToNoteOnLookup(startCode, new ControlMessageAndIndex(defMsg, 0), tallyExpected);
        }
      }
    }

    private int GetNoteOnCodeForDawControlMessage(DawControlMessage msg, out bool? tallyExpected)
    {
      // The default dictionary is used whenever the additional one is absent or returns null for
      // this message.
      var messageCodeInfo = _additionalMidiCodeDictionary?.McuMidiNoteOnCode(msg) ?? _defaultMidiCodeDictionary.McuMidiNoteOnCode(msg);
      if (messageCodeInfo != null)
      {
        var messageCode = messageCodeInfo.MessageCode;
        tallyExpected = messageCodeInfo.TallyExpected;
        return messageCode;
      }

      tallyExpected = null;
      return int.MaxValue;
    }

    private void AddItemToNoteOnLookup(int noteOnValue, ControlMessageAndIndex paramSet, bool? tallyExpected)
    {
      // Two messages whose note numbers overlap, including inside an 8-wide block, make
      // construction throw.
      if (_noteOnValueToControlMessageAndIndex.ContainsKey(noteOnValue))
        throw new InvalidOperationException("Cannot have duplicate entries in handler param lookup.");

      _noteOnValueToControlMessageAndIndex[noteOnValue] = paramSet;
      _tallyExpectationOverrides[paramSet.MessageType] = tallyExpected; // presume no more than one channel can have its tally expectation overridden.
    }

    private void BuildControlMessageAndIndexToNoteOnValueDictionary()
    {
      // Derived from the forward map, so it must run after
      // BuildNoteOnValueToControlMessageAndIndexDictionary.
      _controlMessageAndIndexToNoteOnValue = DictionaryHelperFunctions.MakeReverseLookup(_noteOnValueToControlMessageAndIndex, true);
    }
  }
}
