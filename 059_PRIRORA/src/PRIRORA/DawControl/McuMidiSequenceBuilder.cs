/*
 * Translates a DAW control message for a channel, with its value, into a MidiSequence to send in
 * the MCU protocol. BuildSendMessageMidiSequence tries three routes in order. First it tries a
 * single note-on taken from the code lookup. Next it tries a direct message for the V-Pot, fader,
 * jog wheel, external controller or one of the SysEx query replies. Last it tries a compound
 * sequence that holds a modifier button around a tap of another button. Each route also reports
 * whether a tally is expected back and, for faders, the gain the tally should match. Behaviour
 * varies with the DawType given at construction, and SysEx replies read the port index, master
 * flag and DAW type from the protocol handler.
 */
using System;
using System.Diagnostics;
using DawControl;
using PRIRORA.MidiUtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using ProcessUtil = PRIRORA.TalbeVik.ProcessUtil;

namespace PRIRORA.DawControl
{
  public class McuMidiSequenceBuilder
  {
    private static readonly SeverityTraceSource Logger = new SeverityTraceSource(nameof(McuMidiSequenceBuilder), SourceLevels.Error);
    /// <summary>
    /// Supplies the port index, master flag and DAW type written into the SysEx replies.
    /// </summary>
    private readonly McuProtocolHandler _mcuProtocolHandler;
    /// <summary>
    /// Maps a control message and channel index to a note-on number for the first route.
    /// </summary>
    private readonly McuNoteOnMidiCodeLookup _midiCodeLookup;
    /// <summary>
    /// Decides which compound sequences exist and how fader tallies and fader positions are
    /// handled.
    /// </summary>
    private readonly DawType _dawType;
    /// <summary>
    /// Converts a fader gain in dB into a DAW fader position.
    /// </summary>
    private readonly DawFaderGainLaw _dawFaderGainLaw;

    public McuMidiSequenceBuilder(McuProtocolHandler mcuProtocolHandler, McuNoteOnMidiCodeLookup midiCodeLookup, DawType dawType, DawFaderGainLaw dawFaderGainLaw)
    {
      _dawType = dawType;
      _dawFaderGainLaw = dawFaderGainLaw;
      _mcuProtocolHandler = mcuProtocolHandler;
      _midiCodeLookup = midiCodeLookup;
    }

    /// <summary>
    /// Same as the overload below, but it discards the tally expectation and the tally value.
    /// </summary>
    public MidiSequence BuildSendMessageMidiSequence(int channel, DawControlMessage msg, DawControlValue value)
    {
      bool? tallyExpected;
      DawControlValue valueForTally;
      return BuildSendMessageMidiSequence(channel, msg, value, out tallyExpected, out valueForTally);
    }

    /// <summary>
    /// tallyExpected is null when no expectation is reported. valueForTally is set only for Fader,
    /// and is null for every other message.
    /// </summary>
    public MidiSequence BuildSendMessageMidiSequence(int channel, DawControlMessage msg, DawControlValue value, out bool? tallyExpected, out DawControlValue valueForTally)
    {
      Logger.TraceEvent(TraceEventType.Information, 0, "BuildSendMessageMidiSequence Called with {0} {1}", msg, value);
      valueForTally = null;

      // A message that has a note-on code always takes this route, even if one of the switch cases
      // below also names it.
      var result = BuildNoteOnMidiSequence(channel, msg, value, out tallyExpected);
      if (result == null)
      {
        // The note-on route can fail after the lookup has already set a tally flag, for example
        // when the value type is unsupported, so the flag is cleared before the other routes set
        // their own.
        tallyExpected = null;

        switch (msg)
        {
          case DawControlMessage.ChVPot:
            tallyExpected = true;
            result = new MidiSequence(MakeVPotMidiMessage(channel, value));
            break;

          case DawControlMessage.Fader:
            // Pyramix and Pro Tools don't do SetIfChanged and produce a fader move message back to us in response.
            tallyExpected = _dawType != DawType.PYR && _dawType != DawType.ProTools;
            // The gain law reports the gain the quantised position really gives, and that gain is
            // what the DAW's tally should echo.
            result = new MidiSequence(GetFaderPositionMidiMessage(channel, value, out var required));
            valueForTally = required;
            break;

          // Jog wheel and external controller messages leave tallyExpected null.
          case DawControlMessage.JogWheel:
            result = new MidiSequence(MakeJogWheelMidiMessage(value));
            break;

          case DawControlMessage.McuExtControl:
            result = new MidiSequence(MakeExtControllerMidiMessage(value));
            break;

          case DawControlMessage.ConnectionQuery:
            // The connection reply carries the serial number plus the bytes from
            // BuildConnectQueryReplyData. The ok and error replies below carry only the serial
            // number and differ only in the number passed after the data.
            result = new MidiSequence(new McuDawSysExMessage(BuildConnectQueryReplyData(), 1, _mcuProtocolHandler.IsMaster, _mcuProtocolHandler.DawType));
            break;

          case DawControlMessage.QueryResponseOk:
            result = new MidiSequence(new McuDawSysExMessage(McuSysExMessage.BuildSerialNumber(_mcuProtocolHandler.PortIndex).ToArray(), 3, _mcuProtocolHandler.IsMaster, _mcuProtocolHandler.DawType));
            break;

          case DawControlMessage.QueryResponseError:
            result = new MidiSequence(new McuDawSysExMessage(McuSysExMessage.BuildSerialNumber(_mcuProtocolHandler.PortIndex).ToArray(), 4, _mcuProtocolHandler.IsMaster, _mcuProtocolHandler.DawType));
            break;

          case DawControlMessage.FirmwareVersionReply:
            result = new MidiSequence(new McuDawSysExMessage(McuSysExMessage.VersionString.ToArray(), 20, _mcuProtocolHandler.IsMaster, _mcuProtocolHandler.DawType));
            break;
        }
      }

      // The compound route overwrites tallyExpected: false when it builds a sequence, null when it
      // does not.
      if (result == null)
        result = BuildCompoundMidiSequence(channel, msg, value, out tallyExpected);

      if (result == null)
        Logger.TraceEvent(TraceEventType.Error, 0, $"Error: unsupported MCU message (ch={channel:x} msg=\"{msg}\" value={value}) for DAW type {_dawType}");

      return result;
    }

    /// <summary>
    /// Returns null when the lookup gives the int.MaxValue sentinel or when the value is not a
    /// switch or bool. The tally flag comes from the lookup in both the hit and miss cases.
    /// </summary>
    private MidiSequence BuildNoteOnMidiSequence(int channel, DawControlMessage msg, DawControlValue value, out bool? tallyExpected)
    {
      MidiSequence result = null;

      int noteOnValue = _midiCodeLookup.GetMidiNoteOnValueFromControlMessageAndChannel(msg, channel, out tallyExpected);
      if (noteOnValue != int.MaxValue)
      {
        MidiMessage noteOnMsg = GetNoteOnMidiMessage(noteOnValue, value);
        if (noteOnMsg != null)
          result = new MidiSequence(noteOnMsg);
      }

      return result;
    }

    /// <summary>
    /// Each case builds its button sequence by calling BuildSendMessageMidiSequence again, with
    /// modifiers on channel 0 and the target button on the given channel. Only a press builds the
    /// sequence. A release gives an empty but non-null MidiSequence, so the caller logs no error. A
    /// DAW type that a case excludes leaves the result null.
    /// </summary>
    private MidiSequence BuildCompoundMidiSequence(int channel, DawControlMessage msg, DawControlValue value, out bool? tallyExpected)
    {
      bool pressAction;
      // Any value that is not a switch counts as a release.
      switch (value)
      {
        case SwitchDawControlValue switchDawControlValue:
          pressAction = switchDawControlValue.Value == SwitchDawControlValue.SwitchAction.Press;
          break;

        default:
          pressAction = false;
          break;
      }

      MidiSequence result = null;

      switch (msg)
      {
        case DawControlMessage.ClearSolos:
          if (_dawType == DawType.ProTools)
          {
            // Pro Tools only: Option is held while Solo is pressed and released on the channel,
            // then Option is released.
            result = pressAction ? new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
              BuildSendMessageMidiSequence(channel, DawControlMessage.Solo, SwitchDawControlValue.Press),
              BuildSendMessageMidiSequence(channel, DawControlMessage.Solo, SwitchDawControlValue.Release),
              BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release)) : new MidiSequence();
          }

          break;

        case DawControlMessage.ClearMutes:
          if (_dawType == DawType.ProTools)
          {
            result = pressAction ? new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
              BuildSendMessageMidiSequence(channel, DawControlMessage.Cut, SwitchDawControlValue.Press),
              BuildSendMessageMidiSequence(channel, DawControlMessage.Cut, SwitchDawControlValue.Release),
              BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release)) : new MidiSequence();
          }

          break;

        case DawControlMessage.RecRdyAll:
          if (_dawType == DawType.ProTools)
          {
            result = pressAction ? new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
              BuildSendMessageMidiSequence(channel, DawControlMessage.RecReady, SwitchDawControlValue.Press),
              BuildSendMessageMidiSequence(channel, DawControlMessage.RecReady, SwitchDawControlValue.Release),
              BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release)) : new MidiSequence();
          }

          break;

        case DawControlMessage.FaderToZero:
          // Built for every DAW type: Shift is held around a tap of Select on the channel.
          result = pressAction ? new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Press),
            BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Press),
            BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Release),
            BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Release)) : new MidiSequence();
          break;

        case DawControlMessage.ClearAllMeterOverloads:
          // Every DAW type except PYR: Ctrl is held around a tap of NameVal, both on channel 0.
          if (_dawType != DawType.PYR)
          {
            result = pressAction ? new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdCtrl, SwitchDawControlValue.Press),
              BuildSendMessageMidiSequence(0, DawControlMessage.NameVal, SwitchDawControlValue.Press),
              BuildSendMessageMidiSequence(0, DawControlMessage.NameVal, SwitchDawControlValue.Release),
              BuildSendMessageMidiSequence(0, DawControlMessage.EdCtrl, SwitchDawControlValue.Release)) : new MidiSequence();
          }

          break;

        case DawControlMessage.Swap:
          result = pressAction ? new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Press),
            BuildSendMessageMidiSequence(channel, DawControlMessage.CsFlip, SwitchDawControlValue.Press),
            BuildSendMessageMidiSequence(channel, DawControlMessage.CsFlip, SwitchDawControlValue.Release),
            BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Release)) : new MidiSequence();
          break;

        case DawControlMessage.BanksChanLeft:
          if (_dawType == DawType.PYR)
          {
            // PYR only: a 10 delay message sits after the Shift press and another before its
            // release, around the BankLeft tap.
            result = pressAction ? new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Press),
              new MidiSequence(new PriroraMidiTxDelayMessage(10)),
              BuildSendMessageMidiSequence(channel, DawControlMessage.BanksBankLeft, SwitchDawControlValue.Press),
              BuildSendMessageMidiSequence(channel, DawControlMessage.BanksBankLeft, SwitchDawControlValue.Release),
              new MidiSequence(new PriroraMidiTxDelayMessage(10)),
              BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Release)) : new MidiSequence();
          }

          break;

        case DawControlMessage.BanksChanRight:
          if (_dawType == DawType.PYR)
          {
            result = pressAction ? new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Press),
              new MidiSequence(new PriroraMidiTxDelayMessage(10)),
              BuildSendMessageMidiSequence(channel, DawControlMessage.BanksBankRight, SwitchDawControlValue.Press),
              BuildSendMessageMidiSequence(channel, DawControlMessage.BanksBankRight, SwitchDawControlValue.Release),
              new MidiSequence(new PriroraMidiTxDelayMessage(10)),
              BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Release)) : new MidiSequence();
          }

          break;

        case DawControlMessage.PreviousDevice:
          if (_dawType == DawType.PYV)
          {
            // The delay is added only when the software platform is Pyramix. Otherwise null fills
            // those three slots. The same delay sequence instance is used in all three places.
            var pyrDelay = ProcessUtil.SoftwarePlatform == SoftwarePlatform.Pyramix ? new MidiSequence(new PriroraMidiTxDelayMessage(10)) : null;
            result = pressAction
              ? new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
                                 pyrDelay,
                                 BuildSendMessageMidiSequence(channel, DawControlMessage.BanksBankLeft, SwitchDawControlValue.Press),
                                 pyrDelay,
                                 BuildSendMessageMidiSequence(channel, DawControlMessage.BanksBankLeft, SwitchDawControlValue.Release),
                                 pyrDelay,
                                 BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release))
              : new MidiSequence();
          }

          break;

        case DawControlMessage.NextDevice:
          if (_dawType == DawType.PYV)
          {
            var pyrDelay = ProcessUtil.SoftwarePlatform == SoftwarePlatform.Pyramix ? new MidiSequence(new PriroraMidiTxDelayMessage(10)) : null;
            result = pressAction
              ? new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
                                 pyrDelay,
                                 BuildSendMessageMidiSequence(channel, DawControlMessage.BanksBankRight, SwitchDawControlValue.Press),
                                 pyrDelay,
                                 BuildSendMessageMidiSequence(channel, DawControlMessage.BanksBankRight, SwitchDawControlValue.Release),
                                 pyrDelay,
                                 BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release))
              : new MidiSequence();
          }

          break;

        // This builds exactly the same sequence as RecRdyAll.
        case DawControlMessage.DisarmAllTracks:
          if (_dawType == DawType.ProTools)
          {
            result = pressAction ? new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
              BuildSendMessageMidiSequence(channel, DawControlMessage.RecReady, SwitchDawControlValue.Press),
              BuildSendMessageMidiSequence(channel, DawControlMessage.RecReady, SwitchDawControlValue.Release),
              BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release)) : new MidiSequence();
          }

          break;

        case DawControlMessage.DoublePressAmRead:
          if (_dawType == DawType.ProTools || _dawType == DawType.PYV)
          {
            MidiSequence ms;
            MidiSequence ms2;

            // For PYV, a 10 delay follows each press and also separates the two taps. For Pro
            // Tools there is no delay after each press, and a single 50 delay separates the two
            // taps.
            if (_dawType == DawType.PYV)
            {
              ms = new MidiSequence(new PriroraMidiTxDelayMessage(10));
              ms2 = ms;
            }
            else
            {
              ms = null;
              ms2 = new MidiSequence(new PriroraMidiTxDelayMessage(50));
            }

            result = pressAction
              ? new MidiSequence(BuildSendMessageMidiSequence(channel, DawControlMessage.AmRead, SwitchDawControlValue.Press),
                                 ms,
                                 BuildSendMessageMidiSequence(channel, DawControlMessage.AmRead, SwitchDawControlValue.Release),
                                 ms2,
                                 BuildSendMessageMidiSequence(channel, DawControlMessage.AmRead, SwitchDawControlValue.Press),
                                 ms,
                                 BuildSendMessageMidiSequence(channel, DawControlMessage.AmRead, SwitchDawControlValue.Release))
              : new MidiSequence();
          }

          break;
      }

      // Compound sequences never expect a tally. null means no case produced a sequence.
      tallyExpected = result == null ? null : (bool?) false;
      return result;
    }

    /// <summary>
    /// BuildSerialNumber returns a list, which is extended in place and then copied into an array.
    /// </summary>
    private byte[] BuildConnectQueryReplyData()
    {
      // The reply data is the serial number bytes followed by the challenge bytes, in that order.
      var result = McuSysExMessage.BuildSerialNumber(_mcuProtocolHandler.PortIndex);
      var ch = McuSysExMessage.GetFirmwareVersion();
      result.AddRange(ch);
      return result.ToArray();
    }

    /// <summary>
    /// The note-on always goes out on MIDI channel 0. A switch whose underlying enum number is 0
    /// gives velocity 127, and any other switch value gives 0. A bool gives 127 for true and 0 for
    /// false. Any other value type logs an error and returns null.
    /// </summary>
    private static MidiMessage GetNoteOnMidiMessage(int cmd, DawControlValue value)
    {
      Logger.TraceEvent(TraceEventType.Information, 0, "GetNoteOnMidiMessage called with message {0:x} val {1:x}", cmd, value);

      switch (value)
      {
        case SwitchDawControlValue switchDawControlValue:
          return new NoteOnMessage(0, cmd, (int) switchDawControlValue.Value == 0 ? 127 : 0);
        case BoolDawControlValue boolDawControlValue:
          return new NoteOnMessage(0, cmd, boolDawControlValue.Value ? 127 : 0);
        default:
          Logger.TraceEvent(TraceEventType.Error, 0, $"GetNoteOnMidiMessage bad DawControlValue type {value.GetType()}");
          return null;
      }
    }

    /// <summary>
    /// Only DoubleDawControlValue is accepted, and its value is read as a gain in dB. Any other
    /// type returns null and passes the input value back unchanged as the feedback value.
    /// </summary>
    private MidiMessage GetFaderPositionMidiMessage(int channel, DawControlValue value, out DawControlValue valueForFeedback)
    {
      Logger.TraceEvent(TraceEventType.Information, 0, "GetFaderPositionMidiMessage called: chan {0:x} val {1}", channel, value);
      switch (value)
      {
        case DoubleDawControlValue doubleDawControlValue:
        {
          var position = _dawFaderGainLaw.DbToDawFaderPos(doubleDawControlValue.Value, out var required);
          valueForFeedback = new DoubleDawControlValue(required);

          // The position is split into MSB and LSB parts. The last argument is true only for Pro
          // Tools.
          HuiMidiSequenceBuilder.TenBitValueToSevenBitMsbLsb(position, out var msb, out var lsb, _dawType == DawType.ProTools);

          McuMidiSequenceBuilder.Logger.TraceEvent(TraceEventType.Verbose, "GetFaderPositionMidiMessage building PitchWheel MidiSequence with position value {0}, msb 0x{1:x}, lsb 0x{2:x}", position, msb, lsb);
          // The pitch wheel goes out on the strip's own MIDI channel, with the LSB passed before
          // the MSB.
          return new PitchWheelMessage(channel, lsb, msb);
        }
        default:
          Logger.TraceEvent(TraceEventType.Error, 0, $"GetFaderPositionMidiMessage bad DawControlValue type {value.GetType()}");
          valueForFeedback = value;
          return null;
      }
    }

    /// <summary>
    /// The controller number is channel OR 0x10, so channel 3 gives 0x13. The value is encoded by
    /// ToSignedMagnitudeValue. Any type other than an int value logs an error and returns null.
    /// </summary>
    private static MidiMessage MakeVPotMidiMessage(int channel, DawControlValue value)
    {
      Logger.TraceEvent(TraceEventType.Information, 0, "MakeVPotMidiMessage called: chan {0:x} val {1}", channel, value);
      switch (value)
      {
        case IntDawControlValue intDawControlValue:
          return new ControlChangeMessage(0, channel | 0x10, ToSignedMagnitudeValue(intDawControlValue));
        default:
          Logger.TraceEvent(TraceEventType.Error, 0, $"MakeVPotMidiMessage bad DawControlValue type {value.GetType()}");
          return null;
      }
    }

    /// <summary>
    /// Always controller 60 on MIDI channel 0, with the same signed-magnitude encoding as the
    /// V-Pot.
    /// </summary>
    private static MidiMessage MakeJogWheelMidiMessage(DawControlValue value)
    {
      Logger.TraceEvent(TraceEventType.Information, 0, "MakeJogWheelMidiMessage called: val {0}", value);
      switch (value)
      {
        case IntDawControlValue intDawControlValue:
          return new ControlChangeMessage(0, 60, ToSignedMagnitudeValue(intDawControlValue));
        default:
          Logger.TraceEvent(TraceEventType.Error, 0, $"MakeJogWheelMidiMessage bad DawControlValue type {value.GetType()}");
          return null;
      }
    }

    /// <summary>
    /// Controller 0x2e on MIDI channel 0 gets 127 for a positive value and 0 for zero or a negative
    /// value. An error trace is logged on every call.
    /// </summary>
    private MidiMessage MakeExtControllerMidiMessage(DawControlValue value)
    {
      Logger.TraceEvent(TraceEventType.Error, 0, "MakeExtControllerMidiMessage: this is not yet fully implemented.");
      switch (value)
      {
        case IntDawControlValue intDawControlValue:
          return new ControlChangeMessage(0, 0x2e, intDawControlValue.Value > 0 ? 127 : 0);
        default:
          Logger.TraceEvent(TraceEventType.Error, 0, $"MakeExtControllerMidiMessage bad DawControlValue type {value.GetType()}");
          return null;
      }
    }

    /// <summary>
    /// Bit 0x40 marks a negative value, and the low six bits hold the absolute value divided by 4,
    /// capped at 63. Example: -10 gives 0x40 | 2 = 0x42. 300 gives 75, which is capped to 63.
    /// Values from -3 to -1 give 0x40 with a zero magnitude. int.MinValue makes Math.Abs throw
    /// OverflowException.
    /// </summary>
    private static int ToSignedMagnitudeValue(IntDawControlValue value)
    {
      var sign = (byte) (value.Value < 0 ? 0x40 : 0);
      var magnitude = Math.Min(Math.Abs(value.Value) / 4, 63);
      return sign | magnitude;
    }
  }
}
