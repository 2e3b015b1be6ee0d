using System;
using System.Collections.Generic;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// Maps messages to MCU note codes with their LED-on value. Cut sits at 0x10, where the
    /// Additions table lists Mute. RecReady, Solo, Cut, Select and ChVSel are spaced 8 apart from 0
    /// to 0x20. The codes 0x3E-0x45, 0x4C, 0x4F, 0x55, 0x57, 0x58 and 0x5A are absent here and are
    /// supplied by LogicProMidiCodeDictionaryAdditions, so no code appears in both tables. Entries
    /// from Touched (0x68) onward have a null LED value. They describe codes this program sends
    /// rather than LED-driven buttons. The casts to Boolean? keep true, false and null as one
    /// parameter type.
    /// </summary>
    public class LogicProMcuSharedMidiCodeDictionary : McuMidiCodeDictionary
    {
        #region Fields

        /// <summary>
        /// Button MIDI note numbers
        /// There's no documentation I could find over the 128 code range,
        /// which is stated to have 120 button ids, so I figured the 8 missing
        /// value were something else, which I've labeled Unknown.
        /// 
        /// valueTurnsLedOn is the value that'll turn the led on
        /// </summary>
        private static readonly Dictionary<DawControlMessage, DawMessageCodeInfo> messageCodes = new Dictionary<DawControlMessage, DawMessageCodeInfo>
        {
        { DawControlMessage.RecReady, new DawMessageCodeInfo(0, (Boolean?)true)},
        { DawControlMessage.Solo, new DawMessageCodeInfo(0x8, (Boolean?)true)},
        { DawControlMessage.Cut, new DawMessageCodeInfo(0x10, (Boolean?)true)},
        { DawControlMessage.Select, new DawMessageCodeInfo(0x18, (Boolean?)true)},
        { DawControlMessage.ChVSel, new DawMessageCodeInfo(0x20, (Boolean?)true)},
        { DawControlMessage.AssignTrack, new DawMessageCodeInfo(0x28, (Boolean?)true)},
        { DawControlMessage.AssignSend, new DawMessageCodeInfo(0x29, (Boolean?)true)},
        { DawControlMessage.AssignPanSur, new DawMessageCodeInfo(0x2A, (Boolean?)true)},
        { DawControlMessage.AssignPlugin, new DawMessageCodeInfo(0x2B, (Boolean?)true)},
        { DawControlMessage.AssignEQ, new DawMessageCodeInfo(0x2C, (Boolean?)true)},
        { DawControlMessage.AssignInst, new DawMessageCodeInfo(0x2D, (Boolean?)true)},
        { DawControlMessage.BanksBankLeft, new DawMessageCodeInfo(0x2E, (Boolean?)false)},
        { DawControlMessage.BanksBankRight, new DawMessageCodeInfo(0x2F, (Boolean?)false)},
        { DawControlMessage.BanksChanLeft, new DawMessageCodeInfo(0x30, (Boolean?)false)},
        { DawControlMessage.BanksChanRight, new DawMessageCodeInfo(0x31, (Boolean?)false)},
        { DawControlMessage.CsFlip, new DawMessageCodeInfo(0x32, (Boolean?)true)},
        { DawControlMessage.GlobalView, new DawMessageCodeInfo(0x33, (Boolean?)true)},
        { DawControlMessage.NameVal, new DawMessageCodeInfo(0x34, (Boolean?)false)},
        { DawControlMessage.SmpteBeats, new DawMessageCodeInfo(0x35, (Boolean?)false)},
        { DawControlMessage.F1, new DawMessageCodeInfo(0x36, (Boolean?)false)},
        { DawControlMessage.F2, new DawMessageCodeInfo(0x37, (Boolean?)false)},
        { DawControlMessage.F3, new DawMessageCodeInfo(0x38, (Boolean?)false)},
        { DawControlMessage.F4, new DawMessageCodeInfo(0x39, (Boolean?)false)},
        { DawControlMessage.F5, new DawMessageCodeInfo(0x3A, (Boolean?)false)},
        { DawControlMessage.F6, new DawMessageCodeInfo(0x3B, (Boolean?)false)},
        { DawControlMessage.F7, new DawMessageCodeInfo(0x3C, (Boolean?)false)},
        { DawControlMessage.F8, new DawMessageCodeInfo(0x3D, (Boolean?)false)},
        { DawControlMessage.EdShift, new DawMessageCodeInfo(0x46, (Boolean?)false)},
        { DawControlMessage.EdOption, new DawMessageCodeInfo(0x47, (Boolean?)false)},
        { DawControlMessage.EdCtrl, new DawMessageCodeInfo(0x48, (Boolean?)false)},
        { DawControlMessage.EdAlt, new DawMessageCodeInfo(0x49, (Boolean?)false)},
        { DawControlMessage.AmRead, new DawMessageCodeInfo(0x4A, (Boolean?)true)},
        { DawControlMessage.AmWrite, new DawMessageCodeInfo(0x4B, (Boolean?)true)},
        { DawControlMessage.AmTouch, new DawMessageCodeInfo(0x4D, (Boolean?)true)},
        { DawControlMessage.AmLatch, new DawMessageCodeInfo(0x4E, (Boolean?)true)},
        { DawControlMessage.EdSave, new DawMessageCodeInfo(0x50, (Boolean?)true)},
        { DawControlMessage.EdUndo, new DawMessageCodeInfo(0x51, (Boolean?)true)},
        { DawControlMessage.Cancel, new DawMessageCodeInfo(0x52, (Boolean?)false)},
        { DawControlMessage.Enter, new DawMessageCodeInfo(0x53, (Boolean?)false)},
        { DawControlMessage.Marker, new DawMessageCodeInfo(0x54, (Boolean?)true)},
        { DawControlMessage.TcCycle, new DawMessageCodeInfo(0x56, (Boolean?)true)},
        { DawControlMessage.TcClick, new DawMessageCodeInfo(0x59, (Boolean?)true)},
        { DawControlMessage.TcRw, new DawMessageCodeInfo(0x5B, (Boolean?)true)},
        { DawControlMessage.TcFw, new DawMessageCodeInfo(0x5C, (Boolean?)true)},
        { DawControlMessage.TcStop, new DawMessageCodeInfo(0x5D, (Boolean?)true)},
        { DawControlMessage.TcPlay, new DawMessageCodeInfo(0x5E, (Boolean?)true)},
        { DawControlMessage.TcRec, new DawMessageCodeInfo(0x5F, (Boolean?)true)},
        { DawControlMessage.CursorUp, new DawMessageCodeInfo(0x60, (Boolean?)false)},
        { DawControlMessage.CursorDown, new DawMessageCodeInfo(0x61, (Boolean?)false)},
        { DawControlMessage.CursorLeft, new DawMessageCodeInfo(0x62, (Boolean?)false)},
        { DawControlMessage.CursorRight, new DawMessageCodeInfo(0x63, (Boolean?)false)},
        { DawControlMessage.CursorMode, new DawMessageCodeInfo(0x64, (Boolean?)true)},
        { DawControlMessage.TcScrub, new DawMessageCodeInfo(0x65, (Boolean?)true)},
        // footswitchPlay is (mis?)labeled ZOOM on the hardware, presumably as Logic's default
        { DawControlMessage.FootPlay, new DawMessageCodeInfo(0x66, (Boolean?)false)},
        // footswitchRec is (mis?)labeled BYPASS on the hardware, presumably as Logic's default
        { DawControlMessage.FootRec, new DawMessageCodeInfo(0x67, (Boolean?)false)},
        // The following values are for info only. Message codes which are output by us to map to the logic command codes
        // shown above.
        { DawControlMessage.Touched, new DawMessageCodeInfo(0x68, null)},
        { DawControlMessage.MasterFaderTouched, new DawMessageCodeInfo(0x70, null)}, // master fader in special case.
        { DawControlMessage.SiTimecode, new DawMessageCodeInfo(0x71, null)},
        { DawControlMessage.SiBarBeats, new DawMessageCodeInfo(0x72, null)},
        { DawControlMessage.SiRudeSolo, new DawMessageCodeInfo(0x73, null)},
        { DawControlMessage.RelayClick, new DawMessageCodeInfo(0x76, null)},
        { DawControlMessage.McuUnknown1, new DawMessageCodeInfo(0x78, null)}
        };

        #endregion

        #region Construction
        /// <summary>
        /// The single static table is handed to the base class, which keeps the reference. Every
        /// instance therefore shares one dictionary, and changing it would affect them all.
        /// </summary>
        public LogicProMcuSharedMidiCodeDictionary() : base(messageCodes) { }
        #endregion

    }
}
