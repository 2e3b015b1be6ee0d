/*
 * Supplies extra MCU MIDI code entries for Studio One by passing a static table of control
 * messages to the base McuMidiCodeDictionary constructor. Each entry pairs a message with a
 * DawMessageCodeInfo built from a code and a nullable flag. Three entries (AssignEQ, AssignInst,
 * TcScrub) use int.MaxValue with a null flag. The table is built with Add calls, so a key listed
 * twice would make type initialization throw.
 */
using System.Collections.Generic;

namespace PRIRORA.DawControl
{
    public class StudioOneMidiCodeDictionaryAdditions : McuMidiCodeDictionary
    {
        //These are additions that are valid on Studio One, but not on any other MCU DAW that we have seen create a MCU Midi map of.
        private static readonly Dictionary<DawControlMessage, DawMessageCodeInfo> additionsDictionary = new Dictionary<DawControlMessage, DawMessageCodeInfo>
        {
            { DawControlMessage.AssignEQ, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.AssignInsertBypass, new DawMessageCodeInfo(0x2C, true) },
            { DawControlMessage.AssignInst, new DawMessageCodeInfo(int.MaxValue, null) },
            { DawControlMessage.ViewAudioTracks, new DawMessageCodeInfo(0x40, false) },
            { DawControlMessage.ViewAudioInst, new DawMessageCodeInfo(0x41, false)},
            { DawControlMessage.ViewFxChannels, new DawMessageCodeInfo(0x42, false)},
            { DawControlMessage.ViewBusses, new DawMessageCodeInfo(0x43, false)},
            { DawControlMessage.ViewOutputs, new DawMessageCodeInfo(0x44, false)},
            { DawControlMessage.ViewRemoteBanks, new DawMessageCodeInfo(0x45, false)},
            { DawControlMessage.AutoPunch, new DawMessageCodeInfo(0x57, true) },
            { DawControlMessage.SoloClear, new DawMessageCodeInfo(0x5A, true) },
            { DawControlMessage.TcScrub, new DawMessageCodeInfo(int.MaxValue, null) }
        };


        /// <summary>
        /// Every instance passes the same static table to the base class.
        /// </summary>
        public StudioOneMidiCodeDictionaryAdditions()
            : base(additionsDictionary)
        {
        }
    }
}
