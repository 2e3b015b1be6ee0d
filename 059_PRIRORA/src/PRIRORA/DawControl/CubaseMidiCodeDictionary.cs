/*
 * Builds a fixed table that maps DAW control messages to a numeric code and a nullable flag, and
 * passes it to McuMidiCodeDictionary through the constructor. The table is static and created
 * once, so every instance shares it. It uses the same layout as AbletonMidiCodeDictionaryAdditions
 * but lists a different set of messages and gives some shared messages other codes.
 */
using System.Collections.Generic;

namespace PRIRORA.DawControl
{
	using HifMidiCodeRemappingData = Dictionary<DawControlMessage, DawMessageCodeInfo>;

	public
		class
		CubaseMidiCodeDictionaryAdditions
		:
		McuMidiCodeDictionary
	{
		/// <summary>
		/// This is the same marker AbletonMidiCodeDictionaryAdditions uses: int.MaxValue cannot be
		/// a 0–127 MIDI data byte, and each entry that uses it passes null as the flag.
		/// </summary>
		const int MidiNeverSentOverNetworkControlCode = int.MaxValue;

		/// <summary>
		/// Because Dictionary.Add backs the initializer, a repeated message throws
		/// ArgumentException while the type initializes, so each key must appear once. The codes
		/// are distinct and run from 40 to 103. FaderBank1 to FaderBank8 take the consecutive run
		/// 62 to 69, so FaderBank n maps to 61 + n; for example, FaderBank3 gives 64. Compared with
		/// AbletonMidiCodeDictionaryAdditions, EdUndo is 70 here but 76 there, Redo is 71 against
		/// 79, and AddLocator is 89 with true against 82 with false. Most real codes here carry
		/// false, while most in that table carry true.
		/// </summary>
		static
			readonly
			HifMidiCodeRemappingData
				midiCodeRemapping =
				new
					HifMidiCodeRemappingData
					{
						{DawControlMessage.AssignTrack, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.AssignRouting, new DawMessageCodeInfo(40, true)},
						{DawControlMessage.AssignSend, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.AssignFxSends, new DawMessageCodeInfo(41, true)},
						{DawControlMessage.AssignPlugin, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.AssignIFxInserts, new DawMessageCodeInfo(43, true)},
						{DawControlMessage.AssignInst, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.AssignStrip, new DawMessageCodeInfo(45, true)},
						{DawControlMessage.BanksChanLeft, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.BanksChanRight, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.PageParameterGroupLeft, new DawMessageCodeInfo(48, false)},
						{DawControlMessage.PageParameterGroupRight, new DawMessageCodeInfo(49, false)},
						{DawControlMessage.GlobalView, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.WsEdit, new DawMessageCodeInfo(51, true)},
						{DawControlMessage.FaderBank1, new DawMessageCodeInfo(62, false)},
						{DawControlMessage.FaderBank2, new DawMessageCodeInfo(63, false)},
						{DawControlMessage.FaderBank3, new DawMessageCodeInfo(64, false)},
						{DawControlMessage.FaderBank4, new DawMessageCodeInfo(65, false)},
						{DawControlMessage.FaderBank5, new DawMessageCodeInfo(66, false)},
						{DawControlMessage.FaderBank6, new DawMessageCodeInfo(67, false)},
						{DawControlMessage.FaderBank7, new DawMessageCodeInfo(68, false)},
						{DawControlMessage.FaderBank8, new DawMessageCodeInfo(69, false)},
						{DawControlMessage.EdUndo, new DawMessageCodeInfo(70, false)},
						{DawControlMessage.EdOption, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.Redo, new DawMessageCodeInfo(71, false)},
						{DawControlMessage.EdCtrl, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.EdSave, new DawMessageCodeInfo(72, false)},
						{DawControlMessage.EdAlt, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.Revert, new DawMessageCodeInfo(73, false)},
						{DawControlMessage.AssignSendsFxIFx1stInsert, new DawMessageCodeInfo(76, true)},
						{DawControlMessage.AmTouch, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.ViewProject, new DawMessageCodeInfo(77, false)},
						{DawControlMessage.AmLatch, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.ViewMixer, new DawMessageCodeInfo(78, false)},
						{DawControlMessage.Motors, new DawMessageCodeInfo(79, true)},
						{DawControlMessage.AssignVstInstruments, new DawMessageCodeInfo(80, true)},
						{DawControlMessage.AssignMasterInsert, new DawMessageCodeInfo(81, true)},
						{DawControlMessage.Cancel, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.SoloDefeat, new DawMessageCodeInfo(82, false)},
						{DawControlMessage.Enter, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.EdShift, new DawMessageCodeInfo(83, false)},
						{DawControlMessage.Marker, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.LeftLocator, new DawMessageCodeInfo(84, false)},
						{DawControlMessage.RightLocator, new DawMessageCodeInfo(85, false)},
						{DawControlMessage.Punch, new DawMessageCodeInfo(87, true)},
						{DawControlMessage.Prev, new DawMessageCodeInfo(88, false)},
						{DawControlMessage.TcClick, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.AddLocator, new DawMessageCodeInfo(89, true)},
						{DawControlMessage.Next, new DawMessageCodeInfo(90, false)},
						{DawControlMessage.FootPlay, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.FootRec, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.FootUserA, new DawMessageCodeInfo(102, false)},
						{DawControlMessage.FootUserB, new DawMessageCodeInfo(103, false)},
					};

		/// <summary>
		/// Hands the shared table to the base constructor; no per-instance state is added.
		/// </summary>
		public
			CubaseMidiCodeDictionaryAdditions()
			:
			base(midiCodeRemapping) { }
	}
}
