using System;
using System.Collections.Generic;

namespace PRIRORA.DawControl
{

    /// <summary>
    /// Lower level message dispatch table goes in here.
    /// </summary>
    public class LogicProMidiCodeDictionaryAdditions : McuMidiCodeDictionary
    {
        #region Fields

        /// <summary>
        /// These are the codes added to LogicProMcuSharedMidiCodeDictionary to match ProTools Ctrl values.
        /// Button MIDI note numbers
        /// There's no documentation I could find over the 128 code range,
        /// which is stated to have 120 button ids, so I figured the 8 missing
        /// value were something else, which I've labeled Unknown.
        /// 
        /// valueTurnsLedOn is the value that'll turn the led on
        /// 
        /// This is the table, inlined minus the invalid codes:
        ///
        /// DawControlMessage.RecReady = 0x0000
        /// DawControlMessage.Solo = 0x0008
        /// DawControlMessage.Mute = 0x0010
        /// DawControlMessage.Select = 0x0018
        /// DawControlMessage.ChVSel = 0x0020
        /// DawControlMessage.AssignTrack = 0x0028
        /// DawControlMessage.AssignSend = 0x0029
        /// DawControlMessage.AssignPanSur = 0x002A
        /// DawControlMessage.AssignPlugin = 0x002B
        /// DawControlMessage.AssignEQ = 0x002C
        /// DawControlMessage.AssignInst = 0x002D
        /// DawControlMessage.BanksBankLeft = 0x002E
        /// DawControlMessage.BanksBankRight = 0x002F
        /// DawControlMessage.BanksChanLeft = 0x0030
        /// DawControlMessage.BanksChanRight = 0x0031
        /// DawControlMessage.CsFlip = 0x0032
        /// DawControlMessage.GlobalView = 0x0033
        /// DawControlMessage.NameVal = 0x0034
        /// DawControlMessage.SmpteBeats = 0x0035
        /// DawControlMessage.F1 = 0x0036
        /// DawControlMessage.F2 = 0x0037
        /// DawControlMessage.F3 = 0x0038
        /// DawControlMessage.F4 = 0x0039
        /// DawControlMessage.F5 = 0x003A
        /// DawControlMessage.F6 = 0x003B
        /// DawControlMessage.F7 = 0x003C
        /// DawControlMessage.F8 = 0x003D
        /// DawControlMessage.ViewMidiTracks = 0x003E
        /// DawControlMessage.ViewInputs = 0x003F
        /// DawControlMessage.ViewAudioTracks = 0x0040
        /// DawControlMessage.ViewAudioInst = 0x0041
        /// DawControlMessage.ViewAux = 0x0042
        /// DawControlMessage.ViewBusses = 0x0043
        /// DawControlMessage.ViewOutputs = 0x0044
        /// DawControlMessage.ViewUser = 0x0045
        /// DawControlMessage.EdShift = 0x0046
        /// DawControlMessage.EdOption = 0x0047
        /// DawControlMessage.EdCtrl = 0x0048
        /// DawControlMessage.EdAlt = 0x0049
        /// DawControlMessage.AmRead = 0x004A
        /// DawControlMessage.AmWrite = 0x004B
        /// DawControlMessage.AmTrim = 0x004C
        /// DawControlMessage.AmTouch = 0x004D
        /// DawControlMessage.AmLatch=  0x004E
        /// DawControlMessage.Group = 0x004F
        /// DawControlMessage.EdSave = 0x0050
        /// DawControlMessage.EdUndo = 0x0051
        /// DawControlMessage.Cancel = 0x0052
        /// DawControlMessage.Enter = 0x0053
        /// DawControlMessage.Marker = 0x0054
        /// DawControlMessage.Nudge = 0x0055
        /// DawControlMessage.TcCycle = 0x0056
        /// DawControlMessage.TcDrop = 0x0057
        /// DawControlMessage.TcReplace = 0x0058
        /// DawControlMessage.TcClick = 0x0059
        /// DawControlMessage.TcSolo = 0x005A
        /// DawControlMessage.TcRw = 0x005B
        /// DawControlMessage.TcFw = 0x005C
        /// DawControlMessage.TcStop = 0x005D
        /// DawControlMessage.TcPlay = 0x005E
        /// DawControlMessage.TcRec = 0x005F
        /// DawControlMessage.CursorUp = 0x0060
        /// DawControlMessage.CursorDown = 0x0061
        /// DawControlMessage.CursorLeft = 0x0062
        /// DawControlMessage.CursorRight = 0x0063
        /// DawControlMessage.CursorMode = 0x0064
        /// DawControlMessage.TcScrub = 0x0065
        /// DawControlMessage.FootPlay = 0x0066 // footswitchPlay is (mis?)labeled ZOOM on the hardware, presumably as Logic's default
        /// DawControlMessage.FootRec = 0x0067  // footswitchRec is (mis?)labeled BYPASS on the hardware, presumably as Logic's default
        /// //The following values are for info only. Message codes which are output by us to map to the logic command codes
        /// //shown above.
        /// DawControlMessage.MCU_TOUCHED_Faders = 0x0068
        /// DawControlMessage.MCU_TOUCHED_MASTER_FADER = 0x0070 // master fader in special case.
        /// DawControlMessage.SI_TIMECODE = 0x0071
        /// DawControlMessage.SI_BAR_BEATS = 0x0072
        /// DawControlMessage.SI_RUDE_SOLO = 0x0073
        /// DawControlMessage.RELAY_CLICK = 0x0076
        /// DawControlMessage.MCU_UNKNOWN_1 = 0x0078
        /// </summary>
        private static readonly Dictionary<DawControlMessage, DawMessageCodeInfo> messageCodes = new Dictionary<DawControlMessage, DawMessageCodeInfo>
        {
            // new values for protools unique ctrl
            { DawControlMessage.ViewMidiTracks, new DawMessageCodeInfo(0x3E, (Boolean?)false)},
            { DawControlMessage.ViewInputs, new DawMessageCodeInfo(0x3F,     (Boolean?)false)},
            { DawControlMessage.ViewAudioTracks, new DawMessageCodeInfo(0x40,(Boolean?)false)},
            { DawControlMessage.ViewAudioInst, new DawMessageCodeInfo(0x41,  (Boolean?)false)},
            { DawControlMessage.ViewAux, new DawMessageCodeInfo(0x42,        (Boolean?)false)},
            { DawControlMessage.ViewBusses, new DawMessageCodeInfo(0x43,     (Boolean?)false)},
            { DawControlMessage.ViewOutputs, new DawMessageCodeInfo(0x44,    (Boolean?)false)},
            { DawControlMessage.ViewUser, new DawMessageCodeInfo(0x45,       (Boolean?)false)},
            { DawControlMessage.AmTrim,  new DawMessageCodeInfo(0x4C,        (Boolean?)true)},
            { DawControlMessage.Group,   new DawMessageCodeInfo(0x4F,        (Boolean?)true)},
            { DawControlMessage.Nudge, new DawMessageCodeInfo(0x055,         (Boolean?)true) },
            { DawControlMessage.TcDrop, new DawMessageCodeInfo(0x057,        (Boolean?)true) },
            { DawControlMessage.TcReplace,  new DawMessageCodeInfo(0x058,    (Boolean?)true)},
            { DawControlMessage.TcSolo,  new DawMessageCodeInfo(0x005A,      (Boolean?)true)}
        };
        #endregion

        #region Construction
        /// <summary>
        /// Fills exactly the gaps left in LogicProMcuSharedMidiCodeDictionary: view buttons at
        /// 0x3E-0x45 with LED value false, and AmTrim 0x4C, Group 0x4F, Nudge 0x55, TcDrop 0x57,
        /// TcReplace 0x58 and TcSolo 0x5A with true. 0x055, 0x057, 0x058 and 0x005A are the same
        /// numbers as 0x55, 0x57, 0x58 and 0x5A, since leading zeros don't change a hex literal. An
        /// instance of this class knows only these fourteen messages. McuMidiNoteOnCode returns
        /// null for anything that exists only in the shared table. The static table is passed by
        /// reference and shared by all instances.
        /// </summary>
        public LogicProMidiCodeDictionaryAdditions() : base(messageCodes) { }
        #endregion

    }
}
