/*
 * Builds a fixed table that maps DAW control messages to a numeric code and a nullable flag, and
 * hands it to McuMidiCodeDictionary through the constructor. The table is a static field created
 * once per process, so every instance passes the same dictionary object to the base class.
 * Messages given int.MaxValue with a null flag are kept apart from those given a real code. What
 * each pairing leads to is decided by the base class.
 */
using System.Collections.Generic;

namespace PRIRORA.DawControl
{
	using HifMidiCodeRemappingData = Dictionary<DawControlMessage, DawMessageCodeInfo>;

	public
		class
		AbletonMidiCodeDictionaryAdditions
		:
		McuMidiCodeDictionary
	{
		/// <summary>
		/// int.MaxValue lies far outside the 0–127 range of a MIDI data byte, so it can never
		/// collide with a real control-change number and serves only as a marker. Every entry that
		/// uses it also passes null, rather than true or false, as its second argument.
		/// </summary>
		const int MidiNeverSentOverNetworkControlCode = int.MaxValue;

		/// <summary>
		/// The collection initializer calls Dictionary.Add for each pair, so listing the same
		/// message twice would throw ArgumentException during type initialization and make the
		/// class unusable; each message must appear once. The real codes here are all distinct,
		/// running from 40 to 101 with gaps, and only AddLocator (82), Follow (83) and LaunchScene
		/// (101) carry false. The same message can get a different code depending on which subclass
		/// is built: Prev is 84 and Next is 85 here, while CubaseMidiCodeDictionaryAdditions gives
		/// them 88 and 90.
		/// </summary>
		static
			readonly
			HifMidiCodeRemappingData
				midiCodeRemapping =
				new
					HifMidiCodeRemappingData
					{
						{DawControlMessage.AssignTrack, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.AssignIO, new DawMessageCodeInfo(40, true)},
						{DawControlMessage.AssignPlugin, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.AssignDevice, new DawMessageCodeInfo(43, true)},
						{DawControlMessage.AssignEQ, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.PageParameterGroupLeft, new DawMessageCodeInfo(44, true)},
						{DawControlMessage.AssignInst, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.PageParameterGroupRight, new DawMessageCodeInfo(45, true)},

						{DawControlMessage.F1, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.F2, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.F3, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.F4, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.F5, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.F6, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.F7, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.F8, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.GlobalView, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.ReturnTracks, new DawMessageCodeInfo(51, true)},
						{DawControlMessage.NameVal, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.SmpteBeats, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.AmRead, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.ViewArrSs, new DawMessageCodeInfo(74, true)},
						{DawControlMessage.AmWrite, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.ViewTrackClip, new DawMessageCodeInfo(75, true)},
						{DawControlMessage.EdUndo, new DawMessageCodeInfo(76, true)},
						{DawControlMessage.AmTouch, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.ViewBrowser, new DawMessageCodeInfo(77, true)},
						{DawControlMessage.AmLatch, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.ViewDetail, new DawMessageCodeInfo(78, true)},
						{DawControlMessage.Redo, new DawMessageCodeInfo(79, true)},
						{DawControlMessage.EdSave, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.Bta, new DawMessageCodeInfo(80, true)},
						{DawControlMessage.Draw, new DawMessageCodeInfo(81, true)},
						{DawControlMessage.Cancel, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.AddLocator, new DawMessageCodeInfo(82, false)},
						{DawControlMessage.Enter, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.Follow, new DawMessageCodeInfo(83, false)},
						{DawControlMessage.Marker, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.Prev, new DawMessageCodeInfo(84, true)},
						{DawControlMessage.Next, new DawMessageCodeInfo(85, true)},
						{DawControlMessage.PunchIn, new DawMessageCodeInfo(87, true)},
						{DawControlMessage.PunchOut, new DawMessageCodeInfo(88, true)},
						{DawControlMessage.TcClick, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.ToStart, new DawMessageCodeInfo(89, true)},
						{DawControlMessage.ToEnd, new DawMessageCodeInfo(90, true)},
						{DawControlMessage.CursorMode, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.LaunchClip, new DawMessageCodeInfo(100, true)},
						{DawControlMessage.TcScrub, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.LaunchScene, new DawMessageCodeInfo(101, false)},
						{DawControlMessage.FootPlay, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
						{DawControlMessage.FootRec, new DawMessageCodeInfo(MidiNeverSentOverNetworkControlCode, null)},
					};

		/// <summary>
		/// Passes the shared static table straight to the base constructor; the instance keeps no
		/// state of its own.
		/// </summary>
		public
			AbletonMidiCodeDictionaryAdditions()
			:
			base(midiCodeRemapping) { }
	}
}
