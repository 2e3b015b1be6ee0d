/*
 * Translates DAW control messages into HUI-style MIDI sequences that imitate presses, turns and
 * fader moves on a control surface. BuildSendMessageMidiSequence is the entry point. Its switch
 * maps each simple message to a controller code through DawControlMessageHuiEx and hands that code
 * to one of the Make* helpers, which build ControlChangeMessage objects. A message the switch
 * cannot build falls through to BuildCompositeMidiSequence, which scripts multi-button gestures by
 * calling back into the entry point. The only mutable instance state is the marker counter used by
 * Prev, Next and GotoMarker1, while the active-sense sequence is cached in a static field shared
 * by every instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.MidiUtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// Each instance keeps its own marker counter, so Prev/Next positions are not shared between
    /// builders; everything else here is static.
    /// </summary>
    public class HuiMidiSequenceBuilder {
		// current marker number for Prev / Next / GotoMarker1. defaults to 1 for initial location
		private int markerNumber;

		public HuiMidiSequenceBuilder()
		{
			// Starting at 1 means the first Next press goes to marker 2 and the first Prev press
			// stays on 1.
			markerNumber = 1;
		}

		#region Private members
		private static readonly SeverityTraceSource trace = new SeverityTraceSource("HuiMidiSequenceBuilder");
		/// <summary>
		/// Lazily filled by MakeActiveSenseMsg and then reused for every active-sensing request.
		/// </summary>
		private static MidiSequence activeSenseSequence;
		/// <summary>
		/// Converts a dB gain into the fader position that the Fader case splits into MSB and LSB
		/// bytes.
		/// </summary>
		private static readonly DawFaderGainLaw faderGainLaw = new DawFaderGainLaw(DawType.HUI);
		#endregion // Private members

		/// <summary>
		/// Returns the MIDI message code that would be sent to the controller to
		/// simulate the button being pressed.
		/// </summary>
		public MidiSequence BuildSendMessageMidiSequence(int channel, DawControlMessage msg, DawControlValue value) {
			// The tally flag is computed by the full overload and dropped here.
			bool? tallyExpected;
			return BuildSendMessageMidiSequence(channel, msg, value, out tallyExpected);
		}

		/// <summary>
		/// tallyExpected reports what the controller-code lookup said about the message: null when
		/// nothing could be built, false for composite gestures, otherwise the value returned by
		/// DawControlMessageHuiEx.ControllerCodeFromMessage. The result is null when the message is
		/// unknown or when the value has the wrong type for the chosen helper, and an error is
		/// traced in both cases.
		/// </summary>
		public MidiSequence BuildSendMessageMidiSequence(int channel, DawControlMessage msg, DawControlValue value, out bool? tallyExpected) {
			MidiSequence sequence = null;
			tallyExpected = null;

			switch (msg)
			{
			case DawControlMessage.ActiveSensing:
				sequence = MakeActiveSenseMsg();
				break;

			case DawControlMessage.Solo:
			case DawControlMessage.Cut:
			case DawControlMessage.RecReady:
			case DawControlMessage.Insert:
			case DawControlMessage.ChVSel:
			case DawControlMessage.AutoSw:
			case DawControlMessage.Select:
				// Per-channel switches carry the channel in the high byte of the code: adding
				// 256*channel raises the zone that MakeSwitchMsg extracts by one per channel,
				// while the port in the low byte stays unchanged.
				sequence = MakeSwitchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected) + 256*channel, value);
				break;

			case DawControlMessage.Fader:
				// A value that is not a DoubleDawControlValue leaves sequence null, so the message
				// drops into BuildCompositeMidiSequence, which has no Fader case, and the final
				// error branch logs it and returns null.
				if (value is DoubleDawControlValue) {
					var gain = (DoubleDawControlValue)value;
					var nrpnVal = faderGainLaw.DbToDawFaderPos(gain.Value);
					trace.TraceEvent(TraceEventType.Verbose, "GetFaderPositionMidiMessage building MidiSequence with position value {0}", nrpnVal);
					int msb, lsb;
					// The fader position goes out as two CC messages, MSB first and then LSB. Each
					// CC number is the FaderMsb or FaderLsb code plus the channel, because
					// MakeCcMsg adds its third argument to the code.
					TenBitValueToSevenBitMsbLsb(nrpnVal, out msb, out lsb);
					bool? tx;
					// The flag from the MSB lookup is discarded into tx, so the LSB lookup decides
					// tallyExpected.
					sequence = new MidiSequence(MakeCcMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(DawControlMessage.FaderMsb, out tx), new IntDawControlValue(msb), channel),
						MakeCcMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(DawControlMessage.FaderLsb, out tallyExpected), new IntDawControlValue(lsb), channel));
				}
				break;

			case DawControlMessage.Touched:
                // The channel is added to the touch code to form the zone that MakeTouchMsg sends
                // on CC 15.
                sequence = MakeTouchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value, channel);
                break;

			case DawControlMessage.ChVPot:
				tallyExpected = true;
				// The lookup's out argument replaces the true assigned just above, so the reported
				// flag always comes from ControllerCodeFromMessage.
				sequence = MakeKnobMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value, channel);
				break;

			case DawControlMessage.TcRw:
			case DawControlMessage.TcFw:
			case DawControlMessage.TcStop:
			case DawControlMessage.TcPlay:
			case DawControlMessage.TcRec:
			case DawControlMessage.TcNudgeRight:
			case DawControlMessage.TcNudgeLeft:
			case DawControlMessage.FootPlay:
			case DawControlMessage.FootRec:
				// Transport and foot switches are global, so the channel is not folded into the
				// code.
				sequence = MakeSwitchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value);
				break;

			case DawControlMessage.JogWheel:
				// No offset is passed, so the jog wheel uses the MakeKnobMsg default offset of 0
				// and the CC number is the bare code.
				sequence = MakeKnobMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value);
				break;

			case DawControlMessage.TcScrub:
			case DawControlMessage.TcShuttle:

			case DawControlMessage.CursorMode:
			case DawControlMessage.CursorUp:
			case DawControlMessage.CursorDown:
			case DawControlMessage.CursorLeft:
			case DawControlMessage.CursorRight:

			case DawControlMessage.KpEnter:
			case DawControlMessage.KpClr:
			case DawControlMessage.KpEquals:
			case DawControlMessage.KpSlash:
			case DawControlMessage.KpAsterisk:
			case DawControlMessage.KpMinus:
			case DawControlMessage.KpPlus:
			case DawControlMessage.KpPoint:
			case DawControlMessage.Kp0:
			case DawControlMessage.Kp1:
			case DawControlMessage.Kp2:
			case DawControlMessage.Kp3:
			case DawControlMessage.Kp4:
			case DawControlMessage.Kp5:
			case DawControlMessage.Kp6:
			case DawControlMessage.Kp7:
			case DawControlMessage.Kp8:
			case DawControlMessage.Kp9:
				sequence = MakeSwitchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value);
				break;

			case DawControlMessage.TcAud:
			case DawControlMessage.TcPre:
			case DawControlMessage.TcIn:
			case DawControlMessage.TcOut:
			case DawControlMessage.TcPost:
			case DawControlMessage.TcRtz:
			case DawControlMessage.TcEnd:
			case DawControlMessage.TcLoop:
			case DawControlMessage.TcPunch:
			case DawControlMessage.TcOnLine:
			case DawControlMessage.WsEdit:
			case DawControlMessage.WsMix:
			case DawControlMessage.WsMem:
			case DawControlMessage.WsTrans:
			case DawControlMessage.WsStatus:
			case DawControlMessage.WsAlt:
			case DawControlMessage.BanksBankLeft:
			case DawControlMessage.BanksBankRight:
			case DawControlMessage.BanksChanLeft:
			case DawControlMessage.BanksChanRight:
			case DawControlMessage.F1:
			case DawControlMessage.F2:
			case DawControlMessage.F3:
			case DawControlMessage.F4:
			case DawControlMessage.F5:
			case DawControlMessage.F6:
			case DawControlMessage.F7:
			case DawControlMessage.F8:
			case DawControlMessage.CsRdyAll:
			case DawControlMessage.CsSuspend:
			case DawControlMessage.CsDefault:
			case DawControlMessage.CsBypass:
			case DawControlMessage.CsMute:
			case DawControlMessage.CsAssign:
			case DawControlMessage.CsOutput:
			case DawControlMessage.CsInput:
			case DawControlMessage.CsPan:
			case DawControlMessage.CsSendA:
			case DawControlMessage.CsSendB:
			case DawControlMessage.CsSendC:
			case DawControlMessage.CsSendD:
			case DawControlMessage.CsSendE:
			case DawControlMessage.PluginInsertParam:
			case DawControlMessage.PluginSel1:
			case DawControlMessage.PluginSel2:
			case DawControlMessage.PluginSel3:
			case DawControlMessage.PluginSel4:
			case DawControlMessage.PluginCompare:
			case DawControlMessage.PluginBypass:
			case DawControlMessage.PluginAssign:
			case DawControlMessage.EdCtrl:
			case DawControlMessage.EdShift:
			case DawControlMessage.EdMode:
			case DawControlMessage.EdUndo:
			case DawControlMessage.EdAlt:
			case DawControlMessage.EdOption:
			case DawControlMessage.EdTool:
			case DawControlMessage.EdSave:
			case DawControlMessage.EdPaste:
			case DawControlMessage.EdCut:
			case DawControlMessage.EdCapture:
			case DawControlMessage.EdDelete:
			case DawControlMessage.EdCopy:
			case DawControlMessage.EdSeparate:
			case DawControlMessage.StPhase:
			case DawControlMessage.StMonitor:
			case DawControlMessage.StAuto:
			case DawControlMessage.StSuspend:
			case DawControlMessage.StCreate:
			case DawControlMessage.StGroup:
			case DawControlMessage.AmTrim:
			case DawControlMessage.AmLatch:
			case DawControlMessage.AmRead:
			case DawControlMessage.AmOff:
			case DawControlMessage.AmWrite:
			case DawControlMessage.AmTouch:
			case DawControlMessage.AePlugin:
			case DawControlMessage.AePan:
			case DawControlMessage.AeFader:
			case DawControlMessage.AeSendMute:
			case DawControlMessage.AeSend:
			case DawControlMessage.AeMute:
			case DawControlMessage.CsFlip:
				sequence = MakeSwitchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value);
				break;

			case DawControlMessage.PluginVPot1:
			case DawControlMessage.PluginVPot2:
			case DawControlMessage.PluginVPot3:
			case DawControlMessage.PluginVPot4:
			case DawControlMessage.PluginScrollVPot:
				// Unlike the jog wheel, these knobs add the channel to the code, so the CC number
				// moves with the channel.
				sequence = MakeKnobMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value, channel);
				break;

			case DawControlMessage.PluginUnknown1:
			case DawControlMessage.PluginUnknown2:
			case DawControlMessage.PluginUnknown3:
			case DawControlMessage.PluginUnknown4:
				sequence = MakeSwitchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value);
				break;
			}

			// Reached both for messages the switch does not list and for listed ones whose helper
			// rejected the value type.
			if (sequence == null) {
				sequence = BuildCompositeMidiSequence(channel, msg, value, out tallyExpected);
			}

			if (sequence == null) {
				// Composite building has failed as well, so tallyExpected is reset to null
				// whatever the fallback set.
				trace.TraceEvent(TraceEventType.Error, 0, "Error: can't build unknown HUI message: {0}", msg.ToDescription());
				tallyExpected = null;
			}
			return sequence;
		}

		private MidiSequence BuildCompositeMidiSequence(int channel, DawControlMessage msg, DawControlValue value, out bool? expectTally) {
			// Only an explicit Press starts a gesture. A Release, or any non-switch value, makes
			// every case below return an empty sequence instead of null, so the caller sees it as
			// handled and no error is logged.
			var isPress = value is SwitchDawControlValue && ((SwitchDawControlValue)value).Value == SwitchDawControlValue.SwitchAction.Press;
			MidiSequence sequence = null;
			switch (msg) {
			case DawControlMessage.ToStart:
				// Every gesture follows the same order: modifier keys are pressed first, then the
				// 20 delay message is inserted, then the target button is pressed and released,
				// and finally the modifiers are released in reverse order. Modifiers are built
				// with channel 0 because their switch codes do not take the channel.
				sequence = !isPress
					? new MidiSequence()
					: new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdCtrl, SwitchDawControlValue.Press),
						new MidiSequence(new PriroraMidiTxDelayMessage(20)),
						BuildSendMessageMidiSequence(channel, DawControlMessage.TcRtz, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.TcRtz, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdCtrl, SwitchDawControlValue.Release));
				break;

			case DawControlMessage.ToEnd:
				sequence = !isPress
					? new MidiSequence()
					: new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdCtrl, SwitchDawControlValue.Press),
						new MidiSequence(new PriroraMidiTxDelayMessage(20)),
						BuildSendMessageMidiSequence(channel, DawControlMessage.TcEnd, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.TcEnd, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdCtrl, SwitchDawControlValue.Release));
				break;

			case DawControlMessage.Fill:
				// Two modifiers are involved here. Shift is pressed before Ctrl, and Ctrl is
				// released before Shift, so the releases mirror the presses.
				sequence = !isPress
					? new MidiSequence()
					: new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdCtrl, SwitchDawControlValue.Press),
						new MidiSequence(new PriroraMidiTxDelayMessage(20)),
						BuildSendMessageMidiSequence(channel, DawControlMessage.TcEnd, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.TcEnd, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdCtrl, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Release));
				break;

			case DawControlMessage.FaderToZero:
				// This gesture and VSelectSetDefault send no delay message between pressing the
				// modifier and pressing the target.
				sequence = !isPress
					? new MidiSequence()
					: new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.CsDefault, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.CsDefault, SwitchDawControlValue.Release));
				break;

			case DawControlMessage.ClearSolos:
				sequence = !isPress
					? new MidiSequence()
					: new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
						new MidiSequence(new PriroraMidiTxDelayMessage(20)),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Solo, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Solo, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release));
				break;

			case DawControlMessage.ClearMutes:
				sequence = !isPress
					? new MidiSequence()
					: new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
						new MidiSequence(new PriroraMidiTxDelayMessage(20)),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Cut, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Cut, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release));
				break;

			case DawControlMessage.RecRdyAll:
				sequence = !isPress
					? new MidiSequence()
					: new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
						new MidiSequence(new PriroraMidiTxDelayMessage(20)),
						BuildSendMessageMidiSequence(channel, DawControlMessage.RecReady, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.RecReady, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release));
				break;

			case DawControlMessage.SelectAll:
				sequence = !isPress
					? new MidiSequence()
					: new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
						new MidiSequence(new PriroraMidiTxDelayMessage(20)),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release));
				break;

			case DawControlMessage.AllFaderToZero:
				// This is FaderToZero with Option held around the whole gesture and a delay added
				// after the Option press.
				sequence = !isPress
					? new MidiSequence()
					: new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
						new MidiSequence(new PriroraMidiTxDelayMessage(20)),
						BuildSendMessageMidiSequence(0, DawControlMessage.CsDefault, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.CsDefault, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release));
				break;

			case DawControlMessage.SelFadersToZero:
				sequence = !isPress
					? new MidiSequence()
					: new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),// EDIT must be pressed (for some reason), instead of SHIFT - PRIRORA_MIDICTL764
						BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Press),				// SHIFT must also be pressed (for some reason) to get PRIRORA_MIDICTL981
						new MidiSequence(new PriroraMidiTxDelayMessage(20)),
						BuildSendMessageMidiSequence(0, DawControlMessage.CsDefault, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.CsDefault, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release));
				break;

			case DawControlMessage.VSelectSetDefault:
				sequence = !isPress
					? new MidiSequence()
					: new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.CsDefault, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.ChVSel, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.ChVSel, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.CsDefault, SwitchDawControlValue.Release));
				break;

			case DawControlMessage.Prev:
			case DawControlMessage.Next:
			case DawControlMessage.GotoMarker1:
				if (isPress) {
					// The marker changes only on press. GotoMarker1 resets it to 1 and Next adds
					// one with no upper limit. Prev subtracts one but never goes below 1, so from
					// 3 it gives 2, and from 1 it stays at 1.
					markerNumber = msg == DawControlMessage.GotoMarker1
						? 1 // always return to 1
						: msg == DawControlMessage.Next
							? markerNumber + 1 // add one
							: Math.Max(markerNumber - 1, 1); // subtract one with mimumum of 1
					// The new marker number is typed on the keypad by BuildGotoMarkerSequence.
					sequence = BuildGotoMarkerSequence(markerNumber);
				}
				else sequence = new MidiSequence();
				break;
			}

			// null tells the caller that the message is not a composite gesture. Composite
			// gestures always report false, including the empty release sequences.
			expectTally = sequence == null ? (bool?)null : false;
			return sequence;
		}

		/// <summary>
		/// Types a marker number on the keypad: the point key, then each decimal digit, then the
		/// point key again, with every key sent as a press followed by a release. For marker 12
		/// this gives point, 1, 2, point, each as a press/release pair. It relies on marker being
		/// at least 1, which the marker logic guarantees. For 0 the digit loop would not run and
		/// only the two point keys would be sent.
		/// </summary>
		private MidiSequence BuildGotoMarkerSequence(int marker) {
			var seq = new MidiSequence();
			var nums = new List<int>();
			// Digits are peeled off least significant first and inserted at the front, so the list
			// reads in typing order. For 12 the list is [2] after the first pass and [1,2] after
			// the second, and the loop stops when i reaches 0.
			for (var i = marker; i > 0; i /= 10) nums.Insert(0, i%10);
			seq.Add(BuildSendMessageMidiSequence(0, DawControlMessage.KpPoint, SwitchDawControlValue.Press));
			seq.Add(BuildSendMessageMidiSequence(0, DawControlMessage.KpPoint, SwitchDawControlValue.Release));
			foreach (var num in nums) {
				// Each digit 0–9 is mapped to its keypad message and then built through the entry
				// point like any other switch.
				seq.Add(BuildSendMessageMidiSequence(0, DawControlMessageHelpers.GetKeypadNumDawControlMessage(num), SwitchDawControlValue.Press));
				seq.Add(BuildSendMessageMidiSequence(0, DawControlMessageHelpers.GetKeypadNumDawControlMessage(num), SwitchDawControlValue.Release));
			}
			seq.Add(BuildSendMessageMidiSequence(0, DawControlMessage.KpPoint, SwitchDawControlValue.Press));
			seq.Add(BuildSendMessageMidiSequence(0, DawControlMessage.KpPoint, SwitchDawControlValue.Release));
			return seq;
		}


		#region Simple utility functions
		/// <summary>
		/// Creates the single note-on sequence on first use and hands the same instance to every
		/// later caller, so callers share one object rather than getting copies.
		/// </summary>
		public static MidiSequence MakeActiveSenseMsg() {
			if (activeSenseSequence == null)
				activeSenseSequence = new MidiSequence(new NoteOnMessage(0, 0, 127));
			return activeSenseSequence;
		}

		/// <summary>
		/// The code carries a zone in bits 8–15 and a port in the low byte. The switch is sent as
		/// CC 15 carrying the zone, followed by CC 47 carrying the port. Press sets bit 0x40 on the
		/// port value and release clears it, so port 3 is sent as 67 on press and as 3 on release.
		/// </summary>
		private static MidiSequence MakeSwitchMsg(int code, bool value)
		{
			int byteTally = code;
			int zone = (byteTally & 0xff00) >> 8;
			int port = byteTally & 0xff;
			return new MidiSequence(
				new ControlChangeMessage(0, 15, zone),
				new ControlChangeMessage(0, 47, value ? port | 0x40 : port)
			);
		}

		/// <summary>
		/// Accepts only SwitchDawControlValue. Any other type is traced and yields null, which
		/// makes the entry point try the composite path.
		/// </summary>
		private static MidiSequence MakeSwitchMsg(int code, DawControlValue value)
		{
			MidiSequence sequence = null;
			var switchVal = value as SwitchDawControlValue;
			if (switchVal == null)
				trace.TraceEvent(TraceEventType.Error,0,"MakeSwitchMsg: passed invalid value {0} for code {1}.",value, code);
			else
			{
				var val = switchVal.Value == SwitchDawControlValue.SwitchAction.Press;
				sequence = MakeSwitchMsg(code, val);
			}
			return sequence;
		}

		/// <summary>
		/// Encodes a relative turn in one CC whose number is the code plus the offset. The
		/// magnitude is divided by 4 with integer division and capped at 31. Bit 0x40 marks a
		/// non-negative turn, and a negative turn is sent with that bit clear. For example, 200
		/// becomes 50, is capped to 31 and is sent as 95, while -50 becomes 12 and is sent as 12.
		/// Turns with a magnitude of 0–3 send 64, or 0 when negative.
		/// </summary>
		private static MidiSequence MakeKnobMsg(int controlChannel, int knobValue, int channelOffset = 1)
		{
			int channel = controlChannel + channelOffset;
			bool CCW = knobValue < 0;
			if (CCW)
				knobValue = Math.Abs(knobValue);
			knobValue /= 4;
			if (knobValue > 31)
				knobValue = 31;
			var seq = new MidiSequence(
				new ControlChangeMessage(0, channel, (!CCW ? knobValue | 0x40 : knobValue))
			);
			return seq;
		}

		/// <summary>
		/// The default offset here is 0, unlike the int overload's default of 1. This overload
		/// always passes its own offset on, so callers that give no offset get 0.
		/// </summary>
		private static MidiSequence MakeKnobMsg(int controlChannel, DawControlValue value, int channelOffset = 0)
		{
			MidiSequence sequence = null;
			var intVal = value as IntDawControlValue;
			if (intVal == null)
				trace.TraceEvent(TraceEventType.Error,0,"MakeKnobMsg: passed invalid value {0} for code {1}.", value, controlChannel);
			else
			{
				var val = intVal.Value;
				sequence = MakeKnobMsg(controlChannel, val, channelOffset);
			}
			return sequence;
		}

		/// <summary>
		/// Sends a single CC whose number is the code plus the offset, with the value passed
		/// through unchanged and not masked to seven bits.
		/// </summary>
		private static MidiSequence MakeCcMsg(int controlChannel, int value, int channelOffset = 1)
		{
			int channel = controlChannel + channelOffset;
			return new MidiSequence(
				new ControlChangeMessage(0, channel, value)
			);
		}

		/// <summary>
		/// The third parameter is the offset added to the code, and the Fader case passes the
		/// channel number in it.
		/// </summary>
		private static MidiSequence MakeCcMsg(int code, DawControlValue value, int channel = 1)
		{
			MidiSequence sequence = null;
			var intVal = value as IntDawControlValue;
			if (intVal == null)
				trace.TraceEvent(TraceEventType.Error,0,"MakeCcMsg: passed invalid value {0} for code {1}.", value, code);
			else
			{
				var val = intVal.Value;
				sequence = MakeCcMsg(code, val, channel);
			}
			return sequence;
		}

		/// <summary>
		/// Touch uses the same zone/port pair as a switch: CC 15 carries code plus offset as the
		/// zone, and CC 47 carries 0x40 for touched or 0 for released, so the port is always 0.
		/// </summary>
		private static MidiSequence MakeTouchMsg(int controlChannel, bool touched, int channelOffset = 1)
		{
			int channel = controlChannel + channelOffset;
			var seq = new MidiSequence(
				new ControlChangeMessage(0, 15, channel),
				new ControlChangeMessage(0, 47, (touched ? 0x40 : 0))
			);
			return seq;
		}

		/// <summary>
		/// Only BoolDawControlValue is accepted. Any other type is traced and gives null.
		/// </summary>
		private static MidiSequence MakeTouchMsg(int controlChannel, DawControlValue value, int channelOffset = 1)
		{
			MidiSequence sequence = null;
			var boolVal = value as BoolDawControlValue;
			if (boolVal == null)
				trace.TraceEvent(TraceEventType.Error,0,"MakeTouchMsg: passed invalid value {0} for code {1}.", value, controlChannel);
			else
			{
				var val = boolVal.Value;
				sequence = MakeTouchMsg(controlChannel, val, channelOffset);
			}
			return sequence;
		}

		/// <summary>
		///	Takes two 7-bit bytes containing the MSB and LSB of a 10-bit value and converts them to a 10-bit value
		///	from 0 to 1023.
		/// </summary>
		public static int CombineLsbMsbToTenBitValue(int msb, int lsb)
		{
			// This is the inverse of TenBitValueToSevenBitMsbLsb. The MSB supplies bits 3–9, and
			// the LSB's bits 4–6 supply bits 0–2. For msb 127 and lsb 112, 127<<3 = 1016 and
			// 112>>4 = 7, so the result is 1023.
			return (msb << 3) + (lsb >> 4);
		}

		/// <summary>
		///	Takes a 10-bit value from 0 to 1023 and converts it into two 7-bit bytes containing the MSB
		///	and LSB of the 10-bit value. The lower byte is held in the upper 4-bits of the LSB byte, since
		///	the PRIRORA requires that the LSB be aligned to bit 7.
		/// </summary>
		public static void TenBitValueToSevenBitMsbLsb(int val, out int msb, out int lsb, bool bodgeMaxValTo14Bit = false)
		{
			// Bits 3–9 of the value become the seven-bit MSB, and bits 0–2 move up into bits 4–6
			// of the LSB. For 1000 this gives msb 125 and lsb 0, and for 1023 it gives msb 127 and
			// lsb 112.
			msb = (val & 0x03f8) >> 3;
			lsb = (val & 0x07) << 4;

			if (bodgeMaxValTo14Bit)
			{
				// The PRIRORA doesn't send the last LSB bit for max value (probably because the receiving PC
				// starts counting from 0), so add it in to make sure it's constant with 14-bit values
				if (val == 1023)
				{
					// ORing in 0xF only touches the LSB's bits 0–3, which
					// CombineLsbMsbToTenBitValue shifts away, so 1023 still round-trips to 1023
					// (127>>4 = 7).
					lsb |= 0xF;
				}
			}
		}
		#endregion // Simple utility functions
	}
}
