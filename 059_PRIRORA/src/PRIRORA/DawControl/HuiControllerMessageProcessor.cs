/*
 * Turns incoming HUI controller-change messages into DAW control actions and forwards each one
 * through the owning HuiProtocolHandler. ProcessControllerMessage is the single entry point. Fader
 * and knob controllers are resolved first by lookup. Controller 12 records which switch group or
 * channel strip the next switch event belongs to, and controller 44 carries that switch event. A
 * fader position arrives as an MSB and then an LSB, so the MSB is cached per channel until its LSB
 * completes a ten-bit position, which the HUI gain law turns into decibels.
 */
using System.Diagnostics;

using PRIRORA.MidiUtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// One instance holds per-channel fader MSBs and the last group number. All messages for one
    /// surface must therefore go through the same instance, in the order they arrive.
    /// </summary>
    public class HuiControllerMessageProcessor 
    {
        private static readonly SeverityTraceSource Logger = new SeverityTraceSource(nameof(HuiControllerMessageProcessor));

        /// <summary>
        /// One HUI gain law is shared by all instances. It is used only to turn a ten-bit fader
        /// position into decibels when an LSB arrives.
        /// </summary>
        private static readonly DawFaderGainLaw FaderGainLaw = new DawFaderGainLaw(NetworkTypes.DawType.HUI);

        /// <summary>
        /// Holds the latest FaderMsb value for each channel. Entries start at 0 and are overwritten
        /// but never cleared. An LSB with no earlier MSB combines with 0, or with a stale MSB if
        /// one was stored before. An index at or above NumPortChannels throws
        /// IndexOutOfRangeException.
        /// </summary>
        private readonly int[] _faderPositionsMsb = new int[DawProtocolHandler.NumPortChannels];

        private readonly HuiProtocolHandler _huiProtocolHandler;

        /// <summary>
        /// Holds the group number from the last controller 12 message, and ProcessSwitchValue reads
        /// it to choose a switch group. Controller 12 must therefore come before controller 44. The
        /// field starts at 0, so a switch event that arrives before any group is selected is
        /// treated as channel strip 0.
        /// </summary>
        private int _receivedGeneratorID;

        /// <summary>
        /// Construct for a particular protocol handler
        /// </summary>
        /// <param name="handler">HUIProtocolHandler instance to use</param>
        public HuiControllerMessageProcessor(HuiProtocolHandler handler)
        {
            // The handler is stored as given. Every decoded action, V-Pot LED update,
            // transport-master check and timecode query goes through it.
            _huiProtocolHandler = handler;
        }

        /// <summary>
        /// Process a raw byte value of type cvtControllerMessage to call appropriate
        /// ActionHandler or do other processing as needed. Only a restricted subset of controllers
        /// are valid in this use case.
        /// </summary>
        /// <param name="controller">The controller number</param>
        /// <param name="value">The controller value</param>
        public void ProcessControllerMessage(int controller, int value)
        {
            // Checking the switch first avoids formatting the verbose trace when verbose tracing
            // is off.
            if (Logger.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                Logger.TraceEvent(TraceEventType.Verbose, 0,
                    "ProcessControllerMessage got controller 0x{0:X}, value 0x{1:X}", controller, value);
            }

            // The fader/knob lookup runs before the numeric checks. If it resolved controller 12
            // or 44, that message would be handled as a fader or knob, and neither the group
            // selection nor the switch event would run.
            var faderKnob = DawControlMessageHuiEx.GetFaderOrKnobMessageFromController(controller);

            if (faderKnob != null)
            {
                // The index from the lookup is passed on with the raw controller value.
                ProcessFaderOrKnobFromControllerValue(faderKnob.MessageType, faderKnob.Index, value);
            }
            else if (controller == 12)
            {
                // The value is only recorded here. Nothing is dispatched until the next controller
                // 44 switch value arrives.
                _receivedGeneratorID = value;
            }
            else if (controller == 44)
            {
                // The switch value is decoded against the group stored by the latest controller 12
                // message.
                ProcessSwitchValue(value);
            }
            else
            {
                // Controllers that match none of the cases above are logged as errors and dropped.
                Logger.TraceEvent(TraceEventType.Error, 0, $"Unknown controller value {controller}");
            }
        }

        /// <summary>
        /// Message types not listed in this switch are ignored without any logging.
        /// </summary>
        private void ProcessFaderOrKnobFromControllerValue(DawControlMessage controlMessage, int index, int value)
        {
            switch (controlMessage)
            {
                case DawControlMessage.FaderMsb:
                    // The MSB alone does not move the fader; it waits in the cache for the same
                    // channel's LSB.
                    _faderPositionsMsb[index] = value;
                    break;
                case DawControlMessage.FaderLsb:
                    {
                        var channel = index;
                        int lsb = value;
                        // The LSB triggers the update by combining with the cached MSB for the
                        // same channel. The cached MSB is not reset, so several LSBs in a row each
                        // reuse it.
                        var tenbit = HuiMidiSequenceBuilder.CombineLsbMsbToTenBitValue(_faderPositionsMsb[channel], lsb);
                        double faderDb = FaderGainLaw.DawFaderPosToDb(tenbit);

                        // The action is invoked on every LSB, even when the resulting decibel
                        // value equals the one sent last time.
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.Fader, channel,
                            new DoubleDawControlValue(faderDb));
                        break;
                    }

                case DawControlMessage.ChVPot:
                    // Each V-Pot case passes its own message together with its paired LED message,
                    // so UpdateVPotLeds knows which LED message belongs to that knob. The cast to
                    // byte keeps only the low eight bits of the value.
                    _huiProtocolHandler.UpdateVPotLeds(index, (byte) value, DawControlMessage.ChVPot,
                        DawControlMessage.ChVPotLed);
                    break;
                case DawControlMessage.PluginVPot1:
                    _huiProtocolHandler.UpdateVPotLeds(index, (byte) value, DawControlMessage.PluginVPot1,
                        DawControlMessage.PluginVPotLed1);
                    break;
                case DawControlMessage.PluginVPot2:
                    _huiProtocolHandler.UpdateVPotLeds(index, (byte) value, DawControlMessage.PluginVPot2,
                        DawControlMessage.PluginVPotLed2);
                    break;
                case DawControlMessage.PluginVPot3:
                    _huiProtocolHandler.UpdateVPotLeds(index, (byte) value, DawControlMessage.PluginVPot3,
                        DawControlMessage.PluginVPotLed3);
                    break;
                case DawControlMessage.PluginVPot4:
                    _huiProtocolHandler.UpdateVPotLeds(index, (byte) value, DawControlMessage.PluginVPot4,
                        DawControlMessage.PluginVPotLed4);
                    break;
                // The plugin scroll knob is only logged as a warning; no action is invoked.
                case DawControlMessage.PluginScrollVPot:
                    Logger.TraceEvent(TraceEventType.Warning, 0,
                        $"ProcessFaderOrKnobFromControllerValue called with plugin area scroll controller value 0x{value:X}");
                    break;
            }
        }

        /// <summary>
        /// Decodes a controller 44 value against _receivedGeneratorID. Bit 0x40 gives the on/off
        /// state and the other bits give the switch number within the group. For example, value
        /// 0x44 in group 14 gives switchNum 4 and LedOn, and invokes TcPlay; value 0x04 gives
        /// LedOff for the same switch. Each group test is an exact match, except the channel
        /// strips, which use &lt;= 7, so at most one block runs per call.
        /// </summary>
        private void ProcessSwitchValue(int value)
        {
            // value/1000000
            var boolVal = (value & 0x40) != 0;
            // value mod 1000000
            var switchNum = value & ~0x40;

            // Every group switch gets this same LED value. A press and a release therefore both
            // invoke the action, differing only in LedOn versus LedOff.
            var ledValue = boolVal
                ? LedDawControlValue.LedOn
                : LedDawControlValue.LedOff;

            // In the transport group the switch numbers run from 1 to 5; every other group starts
            // at 0. Group-level actions are sent on channel 0.
            if (_receivedGeneratorID == 14)
            {
                switch (switchNum)
                {
                    case 1:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.TcRw, 0, ledValue);
                        break;
                    case 2:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.TcFw, 0, ledValue);
                        break;
                    case 3:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.TcStop, 0, ledValue);
                        break;
                    case 4:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.TcPlay, 0, ledValue);
                        break;
                    case 5:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.TcRec, 0, ledValue);
                        break;
                    // Unlisted numbers, including 0, are logged at Verbose level with the raw
                    // value rather than the switch number.
                    default:
                        Logger.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in Transport group {0}",
                            value);
                        break;
                }
            }
            // In the transport edit group, switches 0 to 4 map to RTZ, End, OnLine, Loop and
            // Punch.
            if (_receivedGeneratorID == 15)
            {
                switch (switchNum)
                {
                    case 0:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.TcRtz, 0, ledValue);
                        break;
                    case 1:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.TcEnd, 0, ledValue);
                        break;
                    case 2:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.TcOnLine, 0, ledValue);
                        break;
                    case 3:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.TcLoop, 0, ledValue);
                        break;
                    case 4:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.TcPunch, 0, ledValue);
                        break;
                    default:
                        Logger.TraceEvent(TraceEventType.Verbose, 0,
                            "Undefined switch in Transport Edit group {0}", value);
                        break;
                }
            }

            // The audition group has the same layout, with five switches numbered 0 to 4.
            if (_receivedGeneratorID == 16)
            {
                switch (switchNum)
                {
                    case 0:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.TcAud, 0, ledValue);
                        break;
                    case 1:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.TcPre, 0, ledValue);
                        break;
                    case 2:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.TcIn, 0, ledValue);
                        break;
                    case 3:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.TcOut, 0, ledValue);
                        break;
                    case 4:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.TcPost, 0, ledValue);
                        break;
                    default:
                        Logger.TraceEvent(TraceEventType.Verbose, 0,
                            "Undefined switch in Transport Edit Audition group {0}", value);
                        break;
                }
            }

            // This group has no default branch, so switch numbers above 3 are dropped without
            // logging. Switches 0 and 1 are accepted but do nothing.
            if (_receivedGeneratorID == 22)
            {
                switch (switchNum)
                {
                    case 0:
                    case 1:
                        // DO nothing 
                        break;
                    case 2:
                        // The timecode mode toggle is only honoured when the handler is the transport
                        // master; otherwise the press is dropped.
                        if (!_huiProtocolHandler.IsTransportMaster)
                            break;

                        // (value & 0x40) > 0 tests the same bit as boolVal, so a press sets
                        // bar/beats mode and a release clears it. The mode is set before the
                        // timecode string is read, so the string published next is read after the
                        // change.
                        _huiProtocolHandler.TimecodeGenerator.SetBarBeatsMode((value & 0x40) > 0);

                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.Timecode, 0,
                            new StringDawControlValue(_huiProtocolHandler.TimecodeGenerator
                                .GetCurrentTimecodeString()));

                        break;
                    // Rude Solo gets the usual LED value on channel 0.
                    case 3:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.SiRudeSolo, 0, ledValue);
                        break;
                }
            }

            // In the auto enable group, switches 0 to 5 are each sent as an LED value on channel
            // 0.
            if (_receivedGeneratorID == 23)
            {
                switch (switchNum)
                {
                    case 0:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.AePlugin, 0, ledValue);
                        break;
                    case 1:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.AePan, 0, ledValue);
                        break;
                    case 2:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.AeFader, 0, ledValue);
                        break;
                    case 3:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.AeSendMute, 0, ledValue);
                        break;
                    case 4:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.AeSend, 0, ledValue);
                        break;
                    case 5:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.AeMute, 0, ledValue);
                        break;
                    default:
                        Logger.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in Auto Enable group {0}",
                            value);
                        break;
                }
            }

            // AmTrim through AmTouch are also among the messages HuiMessagePortBehaviour maps to
            // AllPortsOnSameDaw.
            if (_receivedGeneratorID == 24)
            {
                switch (switchNum)
                {
                    case 0:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.AmTrim, 0, ledValue);
                        break;
                    case 1:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.AmLatch, 0, ledValue);
                        break;
                    case 2:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.AmRead, 0, ledValue);
                        break;
                    case 3:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.AmOff, 0, ledValue);
                        break;
                    case 4:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.AmWrite, 0, ledValue);
                        break;
                    case 5:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.AmTouch, 0, ledValue);
                        break;
                    default:
                        Logger.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in Auto Mode switches group {0}",
                            value);
                        break;
                }
            }

            // In this group StAuto and StGroup map to AllPortsOnSameDaw, while StPhase, StMonitor,
            // StSuspend and StCreate fall to the SingleSourcePort default.
            if (_receivedGeneratorID == 25)
            {
                switch (switchNum)
                {
                    case 0:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.StPhase, 0, ledValue);
                        break;
                    case 1:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.StMonitor, 0, ledValue);
                        break;
                    case 2:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.StAuto, 0, ledValue);
                        break;
                    case 3:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.StSuspend, 0, ledValue);
                        break;
                    case 4:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.StCreate, 0, ledValue);
                        break;
                    case 5:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.StGroup, 0, ledValue);
                        break;
                    default:
                        Logger.TraceEvent(TraceEventType.Verbose, 0,
                            "Undefined switch in Status/Group switches group {0}", value);
                        break;
                }
            }

            if (_receivedGeneratorID == 26)
            {
                switch (switchNum)
                {
                    case 0:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.EdPaste, 0, ledValue);
                        break;
                    case 1:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.EdCut, 0, ledValue);
                        break;
                    case 2:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.EdCapture, 0, ledValue);
                        break;
                    case 3:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.EdDelete, 0, ledValue);
                        break;
                    case 4:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.EdCopy, 0, ledValue);
                        break;
                    case 5:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.EdSeparate, 0, ledValue);
                        break;
                    default:
                        Logger.TraceEvent(TraceEventType.Verbose, 0,
                            "Undefined switch in Status/Group switches group {0}", value);
                        break;
                }
            }

            // The function keys use switch numbers 0 to 7 for F1 to F8.
            if (_receivedGeneratorID == 27)
            {
                switch (switchNum)
                {
                    case 0:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.F1, 0, ledValue);
                        break;
                    case 1:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.F2, 0, ledValue);
                        break;
                    case 2:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.F3, 0, ledValue);
                        break;
                    case 3:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.F4, 0, ledValue);
                        break;
                    case 4:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.F5, 0, ledValue);
                        break;
                    case 5:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.F6, 0, ledValue);
                        break;
                    case 6:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.F7, 0, ledValue);
                        break;
                    case 7:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.F8, 0, ledValue);
                        break;
                    default:
                        Logger.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in function key group {0}",
                            value);
                        break;
                }
            }

            // Plugin control is the widest group, with switch numbers 0 to 11. Numbers 8 to 11 map
            // to the PluginUnknown messages as named.
            if (_receivedGeneratorID == 28)
            {
                switch (switchNum)
                {
                    case 0:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.PluginInsertParam, 0, ledValue);
                        break;
                    case 1:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.PluginAssign, 0, ledValue);
                        break;
                    case 2:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.PluginSel1, 0, ledValue);
                        break;
                    case 3:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.PluginSel2, 0, ledValue);
                        break;
                    case 4:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.PluginSel3, 0, ledValue);
                        break;
                    case 5:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.PluginSel4, 0, ledValue);
                        break;
                    case 6:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.PluginBypass, 0, ledValue);
                        break;
                    case 7:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.PluginCompare, 0, ledValue);
                        break;
                    case 8:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.PluginUnknown1, 0, ledValue);
                        break;
                    case 9:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.PluginUnknown2, 0, ledValue);
                        break;
                    case 10:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.PluginUnknown3, 0, ledValue);
                        break;
                    case 11:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.PluginUnknown4, 0, ledValue);
                        break;
                    default:
                        Logger.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in Plugin Ctrl group {0}",
                            value);
                        break;
                }
            }

            // The groups are not tested in numeric order, but each test matches a single value, so
            // the order does not change the result. These four bank and channel moves map to
            // MasterOnlyPort in HuiMessagePortBehaviour.
            if (_receivedGeneratorID == 10)
            {
                switch (switchNum)
                {
                    case 0:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.BanksChanLeft, 0, ledValue);
                        break;
                    case 1:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.BanksBankLeft, 0, ledValue);
                        break;
                    case 2:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.BanksChanRight, 0, ledValue);
                        break;
                    case 3:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.BanksBankRight, 0, ledValue);
                        break;
                    default:
                        Logger.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in Bank/Channel group {0}",
                            value);
                        break;
                }
            }

            // The cursor group also carries the scrub and shuttle switches, as numbers 5 and 6.
            if (_receivedGeneratorID == 13)
            {
                switch (switchNum)
                {
                    case 0:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.CursorDown, 0, ledValue);
                        break;
                    case 1:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.CursorLeft, 0, ledValue);
                        break;
                    case 2:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.CursorMode, 0, ledValue);
                        break;
                    case 3:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.CursorRight, 0, ledValue);
                        break;
                    case 4:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.CursorUp, 0, ledValue);
                        break;
                    case 5:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.TcScrub, 0, ledValue);
                        break;
                    case 6:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.TcShuttle, 0, ledValue);
                        break;
                    default:
                        Logger.TraceEvent(TraceEventType.Verbose, 0,
                            "Undefined switch in Cursor/Transport group {0}", value);
                        break;
                }
            }

            if (_receivedGeneratorID == 9)
            {
                switch (switchNum)
                {
                    case 0:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.WsMix, 0, ledValue);
                        break;
                    case 1:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.WsEdit, 0, ledValue);
                        break;
                    case 2:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.WsTrans, 0, ledValue);
                        break;
                    case 3:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.WsMem, 0, ledValue);
                        break;
                    case 4:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.WsStatus, 0, ledValue);
                        break;
                    case 5:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.WsAlt, 0, ledValue);
                        break;
                    default:
                        Logger.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in Window group {0}",
                            value);
                        break;
                }
            }

            // Send-select switches run in reverse order: 3 is SendE and 7 is SendA.
            if (_receivedGeneratorID == 11)
            {
                switch (switchNum)
                {
                    case 0:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.CsOutput, 0, ledValue);
                        break;
                    case 1:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.CsInput, 0, ledValue);
                        break;
                    case 2:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.CsPan, 0, ledValue);
                        break;
                    case 3:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.CsSendE, 0, ledValue);
                        break;
                    case 4:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.CsSendD, 0, ledValue);
                        break;
                    case 5:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.CsSendC, 0, ledValue);
                        break;
                    case 6:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.CsSendB, 0, ledValue);
                        break;
                    case 7:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.CsSendA, 0, ledValue);
                        break;
                    default:
                        Logger.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in Send Select group {0}",
                            value);
                        break;
                }
            }

            // The keyboard group holds switches 0 to 7.
            if (_receivedGeneratorID == 8)
            {
                switch (switchNum)
                {
                    case 0:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.EdCtrl, 0, ledValue);
                        break;
                    case 1:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.EdShift, 0, ledValue);
                        break;
                    case 2:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.EdMode, 0, ledValue);
                        break;
                    case 3:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.EdUndo, 0, ledValue);
                        break;
                    case 4:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.EdAlt, 0, ledValue);
                        break;
                    case 5:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.EdOption, 0, ledValue);
                        break;
                    case 6:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.EdTool, 0, ledValue);
                        break;
                    case 7:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.EdSave, 0, ledValue);
                        break;
                    default:
                        Logger.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in Keyboard group {0}",
                            value);
                        break;
                }
            }

            // Group number 12 is distinct from controller 12, which is what sets the group. Here
            // CsAssign, CsSuspend, CsBypass and CsRdyAll map to MasterOnlyPort, while CsDefault,
            // CsFlip and CsMute map to AllPortsOnSameDaw.
            if (_receivedGeneratorID == 12)
            {
                switch (switchNum)
                {
                    case 0:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.CsAssign, 0, ledValue);
                        break;
                    case 1:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.CsDefault, 0, ledValue);
                        break;
                    case 2:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.CsSuspend, 0, ledValue);
                        break;
                    case 3:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.CsFlip, 0, ledValue);
                        break;
                    case 4:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.CsMute, 0, ledValue);
                        break;
                    case 5:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.CsBypass, 0, ledValue);
                        break;
                    case 6:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.CsRdyAll, 0, ledValue);
                        break;
                    default:
                        Logger.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in Assign Select group {0}",
                            value);
                        break;
                }
            }

            // Group numbers 0 to 7 are channel strips. Unlike the groups above, the action goes to
            // the strip's channel instead of channel 0.
            if (_receivedGeneratorID <= 7)
            {
                // For groups 0 to 7 the mask leaves the number unchanged; for example, group 5
                // gives channel 5.
                var channel = _receivedGeneratorID & 7;

                // Clearing bits 0x20 and 0x40 leaves the switch number. For example, 0x41 becomes
                // 1, giving Select with LedOn, and 0x23 becomes 3, giving Solo with LedOff because
                // bit 0x40 is clear. Bit 0x20 is read only in case 4.
                switch (value & ~0x60)
                {
                    case 1:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.Select, channel, ledValue);
                        break;
                    case 2:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.Cut, channel, ledValue);
                        break;
                    case 3:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.Solo, channel, ledValue);
                        break;
                    case 4:
                        // Switch 4 carries an automation mode in bits 0x20 and 0x40 instead of an
                        // on/off state, so ledValue is not used. For example, 0x64 gives Touch,
                        // 0x24 gives Write and 0x04 gives Read.
                        NetworkTypes.DawAutoMode? autoMode = null;
                        switch (value & 0x60)
                        {
                            case 0x00:
                                autoMode = NetworkTypes.DawAutoMode.Read;
                                break;
                            case 0x20:
                                autoMode = NetworkTypes.DawAutoMode.Write;
                                break;
                            case 0x40:
                                autoMode = NetworkTypes.DawAutoMode.Trim;
                                break;
                            case 0x60:
                                autoMode = NetworkTypes.DawAutoMode.Touch;
                                break;
                            default:
                                Logger.TraceEvent(TraceEventType.Error, 0,
                                    "Received unsupported auto mode value {0}", value);
                                break;
                        }

                        // The mode is sent as an enum value on the strip's channel rather than as
                        // an LED value.
                        if (autoMode.HasValue)
                            _huiProtocolHandler.InvokeActionHandler(DawControlMessage.AutoMode, channel,
                                new EnumDawControlValue<NetworkTypes.DawAutoMode>(autoMode.Value));
                        break;
                    case 5:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.ChVSel, channel, ledValue);
                        break;
                    case 6:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.Insert, channel, ledValue);
                        break;
                    case 7:
                        _huiProtocolHandler.InvokeActionHandler(DawControlMessage.RecReady, channel, ledValue);
                        break;
                    default:
                        // Unlike the group defaults, an unknown strip switch, including 0, is
                        // logged as an error rather than at Verbose level.
                        Logger.TraceEvent(TraceEventType.Error, 0, "Undefined switch on channel {0} ", value);
                        break;
                }
            }
        }
    }
}
