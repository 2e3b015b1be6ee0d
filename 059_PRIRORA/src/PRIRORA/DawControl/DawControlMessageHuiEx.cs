using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// The HUI codes of the messages. A switch code holds the zone in its high byte and the port
    /// within the zone in its low byte; the zones and ports are those HuiControllerMessageProcessor
    /// reads back from the DAW (channel strips are zones 0 to 7, so a strip switch adds 256 per
    /// channel). Faders and knobs are controller numbers, to which the channel is added.
    /// </summary>
    public static class DawControlMessageHuiEx
    {
        public const int InvalidHuiCode = -1;

        private static readonly SeverityTraceSource trace = new SeverityTraceSource(nameof(DawControlMessageHuiEx), SourceLevels.Error);

        /// <summary>
        /// Code of each message sent to the DAW, and whether the DAW answers it with the control's
        /// state: true where HuiControllerMessageProcessor handles the same zone and port (or the
        /// knob's LED ring, or the fader position) coming back, false where nothing comes back.
        /// </summary>
        private static readonly Dictionary<DawControlMessage, KeyValuePair<int, bool>> outgoingCodes = new Dictionary<DawControlMessage, KeyValuePair<int, bool>>
        {
            // Channel strip, zone 0 plus the channel; port 0 is the fader touch.
            { DawControlMessage.Touched, Code(0x0000, false) },
            { DawControlMessage.Select, Code(0x0001, true) },
            { DawControlMessage.Cut, Code(0x0002, true) },
            { DawControlMessage.Solo, Code(0x0003, true) },
            { DawControlMessage.AutoSw, Code(0x0004, true) },
            { DawControlMessage.ChVSel, Code(0x0005, true) },
            { DawControlMessage.Insert, Code(0x0006, true) },
            { DawControlMessage.RecReady, Code(0x0007, true) },

            // Faders (MSB, then LSB) and knobs: controller numbers.
            { DawControlMessage.FaderMsb, Code(0x00, true) },
            { DawControlMessage.FaderLsb, Code(0x20, true) },
            { DawControlMessage.ChVPot, Code(0x40, true) },
            { DawControlMessage.PluginVPot1, Code(0x48, true) },
            { DawControlMessage.PluginVPot2, Code(0x49, true) },
            { DawControlMessage.PluginVPot3, Code(0x4A, true) },
            { DawControlMessage.PluginVPot4, Code(0x4B, true) },
            { DawControlMessage.PluginScrollVPot, Code(0x4C, false) },
            { DawControlMessage.JogWheel, Code(0x0D, false) },

            // Keyboard shortcuts, zone 8.
            { DawControlMessage.EdCtrl, Code(0x0800, true) },
            { DawControlMessage.EdShift, Code(0x0801, true) },
            { DawControlMessage.EdMode, Code(0x0802, true) },
            { DawControlMessage.EdUndo, Code(0x0803, true) },
            { DawControlMessage.EdAlt, Code(0x0804, true) },
            { DawControlMessage.EdOption, Code(0x0805, true) },
            { DawControlMessage.EdTool, Code(0x0806, true) },
            { DawControlMessage.EdSave, Code(0x0807, true) },

            // Window, zone 9.
            { DawControlMessage.WsMix, Code(0x0900, true) },
            { DawControlMessage.WsEdit, Code(0x0901, true) },
            { DawControlMessage.WsTrans, Code(0x0902, true) },
            { DawControlMessage.WsMem, Code(0x0903, true) },
            { DawControlMessage.WsStatus, Code(0x0904, true) },
            { DawControlMessage.WsAlt, Code(0x0905, true) },

            // Bank and channel, zone 10.
            { DawControlMessage.BanksChanLeft, Code(0x0A00, true) },
            { DawControlMessage.BanksBankLeft, Code(0x0A01, true) },
            { DawControlMessage.BanksChanRight, Code(0x0A02, true) },
            { DawControlMessage.BanksBankRight, Code(0x0A03, true) },

            // Send select, zone 11.
            { DawControlMessage.CsOutput, Code(0x0B00, true) },
            { DawControlMessage.CsInput, Code(0x0B01, true) },
            { DawControlMessage.CsPan, Code(0x0B02, true) },
            { DawControlMessage.CsSendE, Code(0x0B03, true) },
            { DawControlMessage.CsSendD, Code(0x0B04, true) },
            { DawControlMessage.CsSendC, Code(0x0B05, true) },
            { DawControlMessage.CsSendB, Code(0x0B06, true) },
            { DawControlMessage.CsSendA, Code(0x0B07, true) },

            // Assign, zone 12.
            { DawControlMessage.CsAssign, Code(0x0C00, true) },
            { DawControlMessage.CsDefault, Code(0x0C01, true) },
            { DawControlMessage.CsSuspend, Code(0x0C02, true) },
            { DawControlMessage.CsFlip, Code(0x0C03, true) },
            { DawControlMessage.CsMute, Code(0x0C04, true) },
            { DawControlMessage.CsBypass, Code(0x0C05, true) },
            { DawControlMessage.CsRdyAll, Code(0x0C06, true) },

            // Cursor, zone 13.
            { DawControlMessage.CursorDown, Code(0x0D00, true) },
            { DawControlMessage.CursorLeft, Code(0x0D01, true) },
            { DawControlMessage.CursorMode, Code(0x0D02, true) },
            { DawControlMessage.CursorRight, Code(0x0D03, true) },
            { DawControlMessage.CursorUp, Code(0x0D04, true) },
            { DawControlMessage.TcScrub, Code(0x0D05, true) },
            { DawControlMessage.TcShuttle, Code(0x0D06, true) },

            // Transport, zones 14 to 16.
            { DawControlMessage.TcRw, Code(0x0E01, true) },
            { DawControlMessage.TcFw, Code(0x0E02, true) },
            { DawControlMessage.TcStop, Code(0x0E03, true) },
            { DawControlMessage.TcPlay, Code(0x0E04, true) },
            { DawControlMessage.TcRec, Code(0x0E05, true) },
            { DawControlMessage.TcRtz, Code(0x0F00, true) },
            { DawControlMessage.TcEnd, Code(0x0F01, true) },
            { DawControlMessage.TcOnLine, Code(0x0F02, true) },
            { DawControlMessage.TcLoop, Code(0x0F03, true) },
            { DawControlMessage.TcPunch, Code(0x0F04, true) },
            { DawControlMessage.TcAud, Code(0x1000, true) },
            { DawControlMessage.TcPre, Code(0x1001, true) },
            { DawControlMessage.TcIn, Code(0x1002, true) },
            { DawControlMessage.TcOut, Code(0x1003, true) },
            { DawControlMessage.TcPost, Code(0x1004, true) },

            // Numeric keypad, zones 19 to 21; its keys have no lamps. Nudge left and right are the
            // keypad's minus and plus keys.
            { DawControlMessage.Kp0, Code(0x1300, false) },
            { DawControlMessage.Kp1, Code(0x1301, false) },
            { DawControlMessage.Kp4, Code(0x1302, false) },
            { DawControlMessage.Kp2, Code(0x1303, false) },
            { DawControlMessage.Kp5, Code(0x1304, false) },
            { DawControlMessage.KpPoint, Code(0x1305, false) },
            { DawControlMessage.Kp3, Code(0x1306, false) },
            { DawControlMessage.Kp6, Code(0x1307, false) },
            { DawControlMessage.KpEnter, Code(0x1400, false) },
            { DawControlMessage.KpPlus, Code(0x1401, false) },
            { DawControlMessage.TcNudgeRight, Code(0x1401, false) },
            { DawControlMessage.Kp7, Code(0x1500, false) },
            { DawControlMessage.Kp8, Code(0x1501, false) },
            { DawControlMessage.Kp9, Code(0x1502, false) },
            { DawControlMessage.KpMinus, Code(0x1503, false) },
            { DawControlMessage.TcNudgeLeft, Code(0x1503, false) },
            { DawControlMessage.KpClr, Code(0x1504, false) },
            { DawControlMessage.KpEquals, Code(0x1505, false) },
            { DawControlMessage.KpSlash, Code(0x1506, false) },
            { DawControlMessage.KpAsterisk, Code(0x1507, false) },

            // Auto enable, zone 23.
            { DawControlMessage.AePlugin, Code(0x1700, true) },
            { DawControlMessage.AePan, Code(0x1701, true) },
            { DawControlMessage.AeFader, Code(0x1702, true) },
            { DawControlMessage.AeSendMute, Code(0x1703, true) },
            { DawControlMessage.AeSend, Code(0x1704, true) },
            { DawControlMessage.AeMute, Code(0x1705, true) },

            // Auto mode, zone 24.
            { DawControlMessage.AmTrim, Code(0x1800, true) },
            { DawControlMessage.AmLatch, Code(0x1801, true) },
            { DawControlMessage.AmRead, Code(0x1802, true) },
            { DawControlMessage.AmOff, Code(0x1803, true) },
            { DawControlMessage.AmWrite, Code(0x1804, true) },
            { DawControlMessage.AmTouch, Code(0x1805, true) },

            // Status and group, zone 25.
            { DawControlMessage.StPhase, Code(0x1900, true) },
            { DawControlMessage.StMonitor, Code(0x1901, true) },
            { DawControlMessage.StAuto, Code(0x1902, true) },
            { DawControlMessage.StSuspend, Code(0x1903, true) },
            { DawControlMessage.StCreate, Code(0x1904, true) },
            { DawControlMessage.StGroup, Code(0x1905, true) },

            // Edit, zone 26.
            { DawControlMessage.EdPaste, Code(0x1A00, true) },
            { DawControlMessage.EdCut, Code(0x1A01, true) },
            { DawControlMessage.EdCapture, Code(0x1A02, true) },
            { DawControlMessage.EdDelete, Code(0x1A03, true) },
            { DawControlMessage.EdCopy, Code(0x1A04, true) },
            { DawControlMessage.EdSeparate, Code(0x1A05, true) },

            // Function keys, zone 27.
            { DawControlMessage.F1, Code(0x1B00, true) },
            { DawControlMessage.F2, Code(0x1B01, true) },
            { DawControlMessage.F3, Code(0x1B02, true) },
            { DawControlMessage.F4, Code(0x1B03, true) },
            { DawControlMessage.F5, Code(0x1B04, true) },
            { DawControlMessage.F6, Code(0x1B05, true) },
            { DawControlMessage.F7, Code(0x1B06, true) },
            { DawControlMessage.F8, Code(0x1B07, true) },

            // Plug-in (DSP edit) section, zone 28.
            { DawControlMessage.PluginInsertParam, Code(0x1C00, true) },
            { DawControlMessage.PluginAssign, Code(0x1C01, true) },
            { DawControlMessage.PluginSel1, Code(0x1C02, true) },
            { DawControlMessage.PluginSel2, Code(0x1C03, true) },
            { DawControlMessage.PluginSel3, Code(0x1C04, true) },
            { DawControlMessage.PluginSel4, Code(0x1C05, true) },
            { DawControlMessage.PluginBypass, Code(0x1C06, true) },
            { DawControlMessage.PluginCompare, Code(0x1C07, true) },
            { DawControlMessage.PluginUnknown1, Code(0x1C08, true) },
            { DawControlMessage.PluginUnknown2, Code(0x1C09, true) },
            { DawControlMessage.PluginUnknown3, Code(0x1C0A, true) },
            { DawControlMessage.PluginUnknown4, Code(0x1C0B, true) },

            // Footswitches, zone 29.
            { DawControlMessage.FootPlay, Code(0x1D00, false) },
            { DawControlMessage.FootRec, Code(0x1D01, false) },
        };

        private static KeyValuePair<int, bool> Code(int code, bool tallyExpected) => new KeyValuePair<int, bool>(code, tallyExpected);

        /// <summary>
        /// The HUI code of a message sent to the DAW. A message with no HUI code fails the assert,
        /// gives InvalidHuiCode and a null tallyExpected.
        /// </summary>
        public static int ControllerCodeFromMessage(DawControlMessage msg, out bool? tallyExpected)
        {
            if (outgoingCodes.TryGetValue(msg, out var code))
            {
                tallyExpected = code.Value;
                return code.Key;
            }

            trace.TraceEvent(TraceEventType.Error, 0, "ControllerCodeFromMessage: no HUI code for {0}", msg);
            PriroraAssert.Assert(false, "DawControlMessageHuiEx.ControllerCodeFromMessage given message with no HUI code: " + msg);
            tallyExpected = null;
            return InvalidHuiCode;
        }

        /// <summary>
        /// Reads a controller number from the DAW as a fader or knob message: 0x00 to 0x07 fader
        /// MSB and 0x20 to 0x27 fader LSB of channels 0 to 7, 0x10 to 0x17 the channel V-Pot LED
        /// rings, 0x18 to 0x1B the plug-in V-Pot LED rings and 0x1C the plug-in scroll V-Pot. Any
        /// other controller gives null.
        /// </summary>
        public static ControlMessageAndIndex GetFaderOrKnobMessageFromController(int controller)
        {
            if (controller >= 0x00 && controller <= 0x07)
                return new ControlMessageAndIndex(DawControlMessage.FaderMsb, controller);
            if (controller >= 0x20 && controller <= 0x27)
                return new ControlMessageAndIndex(DawControlMessage.FaderLsb, controller - 0x20);
            if (controller >= 0x10 && controller <= 0x17)
                return new ControlMessageAndIndex(DawControlMessage.ChVPot, controller - 0x10);

            switch (controller)
            {
                case 0x18:
                    return new ControlMessageAndIndex(DawControlMessage.PluginVPot1, 0);
                case 0x19:
                    return new ControlMessageAndIndex(DawControlMessage.PluginVPot2, 0);
                case 0x1A:
                    return new ControlMessageAndIndex(DawControlMessage.PluginVPot3, 0);
                case 0x1B:
                    return new ControlMessageAndIndex(DawControlMessage.PluginVPot4, 0);
                case 0x1C:
                    return new ControlMessageAndIndex(DawControlMessage.PluginScrollVPot, 0);
                default:
                    return null;
            }
        }
    }
}
