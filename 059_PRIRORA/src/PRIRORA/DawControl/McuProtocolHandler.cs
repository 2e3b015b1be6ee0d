using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DawControl;
using PRIRORA.MidiUtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// Bridges one Mackie Control MIDI port to the console. The master handler also owns the
    /// two-character mode display; extender handlers ignore mode-display messages.
    /// </summary>
    public class McuProtocolHandler : DawProtocolHandler, IDisposable
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource(typeof(McuProtocolHandler).Name, SourceLevels.Error);

        private readonly McuMetersHandler metersHandler;
        private readonly McuNoteOnMessageProcessor noteOnProcessor;
        private readonly McuMidiSequenceBuilder midiSequenceBuilder;
        private readonly DawFaderGainLaw dawFaderGainLaw;

        /// <summary>
        /// The buffer splits into 16 chunks of 7 characters. Chunks 0 to 7 become channel names and
        /// chunks 8 to 15 become scribble strips.
        /// </summary>
        private const int nameCount = 112; //14 chars for 8 channels = 112
        private readonly char[] channelNameChars = Enumerable.Repeat(' ', nameCount).ToArray();
        private const int faderChannelCount = 8;
        private const int nameChunkLength = 7;
        private const int scribbleStripOffset = 56;

        private byte modeDisplayRight = 0x00;
        private byte modeDisplayLeft = 0x00;

        private readonly DawType dawType;

        private readonly DeltaAccumulatorAndDelayedSender[] vPotDelayedSenders;

        public DawType DawType => dawType;

        /// <summary>
        /// Falls back to 1 when no MIDI handler is attached, so trace messages can still be
        /// formatted.
        /// </summary>
        internal int PortIndex => MidiHandler?.MidiPort.Index ?? 1;

        public McuProtocolHandler(IDawControlInterface controller, McuNoteOnMidiCodeLookup midiCodeLookup, DawType dawType, bool isMaster)
        {
            this.Controller = controller;
            this.dawType = dawType;
            this.dawFaderGainLaw = new DawFaderGainLaw(dawType);
            this.metersHandler = new McuMetersHandler(this, true);
            this.noteOnProcessor = new McuNoteOnMessageProcessor(this, midiCodeLookup);
            this.midiSequenceBuilder = new McuMidiSequenceBuilder(this, midiCodeLookup, dawType, this.dawFaderGainLaw);

            IsMaster = isMaster;
            // Only Logic Pro spaces out V-Pot sends. For other DAWs the array stays null and V-Pot
            // messages go straight to the sequence builder.
            if (dawType == DawType.LogicPro)
            {
                this.vPotDelayedSenders = new DeltaAccumulatorAndDelayedSender[NumPortChannels];
                for (int i = 0; i < NumPortChannels; i++)
                {
                    // Each channel holds V-Pot deltas arriving within 35 ms of its last send and
                    // sends them later as one summed delta.
                    this.vPotDelayedSenders[i] = new DeltaAccumulatorAndDelayedSender(i, 35, SendVPotDelta);
                }
            }
        }


        /// <summary>
        /// Sends the method to the DAW to process, use Daw control messages defined in DawControlMessageAll.cs as argument parameters.
        /// </summary>
        /// <param name="channel">The channel to identify the command was sent on.</param>
        /// <param name="msg">The message to send to the DAW.</param>
        /// <param name="value">The value of the message to send to the DAW.</param>
        /// <param name="tallyExpected">If these are transport controls send a de facto tally after sending the message. Use this value to tell the DAW whether the 
        /// tally is expected back as it is preferable to just send the tally yourself and not require the DAW to do it. /param>
        /// <param name="valueForTally">Use this to pass the value for the tally, optional</param>
        protected override void SendMessage(int channel, DawControlMessage msg, DawControlValue value, out bool? tallyExpected, out DawControlValue valueForTally)
        {
            try
            {
                // The channel indexes the sender array directly, so it must be below
                // NumPortChannels.
                if (msg == DawControlMessage.ChVPot && this.vPotDelayedSenders != null)
                {
                    this.vPotDelayedSenders[channel].DelayedSendIfRequired(value);
                    // The tally is reported as expected at once, even when the delta is only
                    // queued.
                    tallyExpected = true;
                    valueForTally = null;
                }
                else
                {
                    MidiSequence midiSequence = this.midiSequenceBuilder.BuildSendMessageMidiSequence(channel, msg, value, out tallyExpected, out valueForTally);
                    if (midiSequence != null)
                        SendMidiSequenceToPort(midiSequence);
                }
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, $"SendMessage threw: {ex}");
                // Both out values must be assigned on every path that returns normally, so this
                // path clears them after logging.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
                tallyExpected = null;
                valueForTally = null;
            }
        }
        /// <summary>
        /// Timer callback target for Logic Pro V-Pots. The tally results are discarded because
        /// SendMessage already reported them when the delta was queued.
        /// </summary>
        private void SendVPotDelta(int channel, IntDawControlValue value)
        {
            MidiSequence midiSequence = this.midiSequenceBuilder.BuildSendMessageMidiSequence(channel, DawControlMessage.ChVPot, (DawControlValue)value, out var _, out var _);
            SendMidiSequenceToPort(midiSequence);
        }

        public override OutgoingMessagePortBehaviour GetOutgoingMessagePortBehaviour(DawControlMessage msg)
        {
            return McuMessagePortBehaviour.GetOutgoingMessagePortBehaviour(DawType, msg);
        }


        public override IncomingMessagePortBehaviour GetIncomingMessagePortBehaviour(DawControlMessage msg)
        {
            return McuMessagePortBehaviour.GetIncomingMessagePortBehaviour(DawType, msg);
        }


        /// <summary>
        /// This method handles received note on messages.
        /// </summary>
        /// <param name="channel">The received channel</param>
        /// <param name="note">The received note ID</param>
        /// <param name="velocity">The received velocity</param>
        public override void ReceiveNoteOn(int channel, int note, int velocity)
        {
            // The MIDI channel is not used; the note number alone identifies the control.
            this.noteOnProcessor.ProcessNoteOn(note, velocity);
        }


        /// <summary>
        /// This method handles received note off messages.
        /// </summary>
        /// <param name="channel">The received channel</param>
        /// <param name="note">The received note ID</param>
        /// <param name="velocity">The received velocity</param>
        public override void ReceiveNoteOff(int channel, int note, int velocity)
        {
            //MCU seems to use NoteOn with velocity of zero to indicate note off on this channel
            trace.TraceEvent(TraceEventType.Information, 0, $"Port {PortIndex} ReceiveNoteOff called with ch={channel:x} note={note:x} vel={velocity:x}");
        }


        /// <summary>
        /// This method handles received pitch wheel messages.
        /// </summary>
        /// <param name="channel">The received channel</param>
        /// <param name="lsb">The received LSB value</param>
        /// <param name="msb">The received MSB value</param>
        public override void ReceivePitchWheel(int channel, int controller, int value)
        {
            int dawPos = HuiMidiSequenceBuilder.CombineLsbMsbToTenBitValue(value, controller);
            double dB = dawFaderGainLaw.DawFaderPosToDb(dawPos);

            if (trace.Switch.ShouldTrace(TraceEventType.Information))
                trace.TraceEvent(TraceEventType.Information, 0, $"Port {PortIndex} ReceivePitchWheel called with ch={channel:x} pos={dawPos} dB={dB}");

            // Channels 0 to 7 are strip faders and channel 8 is the master fader. Any other
            // channel is only logged.
            if (channel < faderChannelCount)
            {
                InvokeActionHandler(DawControlMessage.Fader, channel, new DoubleDawControlValue(dB));
                return;
            }

            if (channel == faderChannelCount)
            {
                InvokeActionHandler(DawControlMessage.MasterFader, 0, new DoubleDawControlValue(dB));
                return;
            }

            trace.TraceEvent(TraceEventType.Information, 0, $"ReceivePitchWheel got unknown channel ID of {channel} and with dB={dB}");
        }


        /// <summary>
        /// This method handles received channel pressure messages
        /// </summary>
        /// <param name="channel">The received channel</param>
        /// <param name="value">The received pressure value</param>
        public override void ReceiveChannelPressure(int channel, int value)
        {
            // Meter levels arrive as channel pressure; the MIDI channel is not used.
            metersHandler.McuChannelPressureChange(value);
        }


        /// <summary>
        /// This method handles received controller messages.
        /// </summary>
        /// <param name="channel">The received channel</param>
        /// <param name="controller">The received controller ID</param>
        /// <param name="value">The received value</param>
        public override void ReceiveController(int channel, int controller, int value)
        {
            trace.TraceEvent(TraceEventType.Information, 0, $"Port {PortIndex} ReceiveController called with ch={channel:x} controller={controller:x} val={value:x}");

            // PRIRORA MCU mode has the LED rings as independent controllers 
            // MCU itself uses Pan controller on channels with the same values as common MCU rotary pots
            // These pan pots need their values mapping in the range 0x30 - 0x3b with 40 off and 7f displaying all 11 segments.
            if ((controller & 0x30) != 0)
            {
                int ch = controller & 0xf;
                UpdateVPotLeds(ch, (byte)value, DawControlMessage.ChVPot, DawControlMessage.ChVPotLed);
            }

            if (IsMaster)
            {
                // Display strings for Logic Pro
                if (controller == 74)
                {
                    modeDisplayRight = (byte)value;
                }
                if (controller == 75)
                {
                    modeDisplayLeft = (byte)value;
                }

                // On the master this runs for every controller message, not only 74 and 75. The
                // display is resent with the stored characters.
                UpdateModeDisplay();
            }
        }


        /// <summary>
        /// Receives a quarter frame message
        /// </summary>
        /// <param name="data"></param>
        public override void ReceiveQuarterFrame(byte[] data)
        {

        }


        /// <summary>
        /// Receives real-time SysEx messages, such as MMC
        /// </summary>
        /// <param name="data">The data from the message</param>
        public override void ReceiveRealtimeSystemExclusive(byte[] data)
        {
        }


        /// <summary>
        /// Receives SysEx messages.
        /// </summary>
        /// <param name="data">The data from the message</param>
        public override void ReceiveDawSystemExclusive(byte[] data)
        {
            try
            {
                if (data == null)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "ReceiveDawSystemExclusive got null data.");
                    return;
                }

                if (trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    var dump = HexDump.Dump(data, 16);
                    trace.TraceEvent(TraceEventType.Verbose, 0, $"Port {PortIndex} ReceiveDawSystemExclusive got data bytes: {dump}");
                }

                // IsMessageForDevice guarantees more than five bytes, so data[4] (the message ID)
                // is in range.
                if (McuSysExMessage.IsMessageForDevice(data, IsMaster, DawType))
                {
                    switch (data[4])
                    {
                        case McuSysExMessage.ChannelMetersMessageId:
                            HandleChannelMetersMessage(data);
                            break;
                        case McuSysExMessage.LcdMetersMessageId:
                            HandleLcdMetersMessage(data);
                            break;
                        case McuSysExMessage.ChannelNamesMessageId:
                            HandleChannelNamesMessage(data);
                            break;
                        case McuSysExMessage.LcdStringsMessageId:
                            HandleLcdStringsMessage(data);
                            break;
                        case McuSysExMessage.TimecodeAndBarBeatsMessageId:
                            HandleTimecodeAndBarBeatsMessage(data);
                            break;
                        case McuSysExMessage.ConnectionQueryId:
                        case McuSysExMessage.ConnectionReplyId:
                            Controller.DawControlProtocolConnectionManager.ReceivedSysExConnectionMessage(data);
                            break;
                        case McuSysExMessage.OfflineMessageId:
                            ReplyWithFirmwareVersion();
                            break;
                        default:
                            // Every message ID not listed above is passed here, and this handler
                            // only logs it.
                            HandleConfigurationMessage(data);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                string dump = HexDump.Dump(data, 16);
                trace.TraceEvent(TraceEventType.Error, 0, $"Exception when processing System Exclusive message: {ex} \n {dump}");
                // Otherwise the exception is swallowed after logging, so one bad message does not
                // stop later ones.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
        }


        /// <summary>
        /// Handles a channel meters message
        /// </summary>
        /// <param name="data">The message data</param>
        private void HandleChannelMetersMessage(byte[] data)
        {
            trace.TraceEvent(TraceEventType.Information, 0, $"HandleChannelMetersMessage called with data length {data.Length}.");
        }


        /// <summary>
        /// Handles an LCD meters message
        /// </summary>
        /// <param name="data">The message data</param>
        private void HandleLcdMetersMessage(byte[] data)
        {
            trace.TraceEvent(TraceEventType.Information, 0, $"HandleLcdMetersMessage called with data length {data.Length}.");
        }


        /// <summary>
        /// Handles the channel names message
        /// </summary>
        /// <param name="data">The message data</param>
        private void HandleChannelNamesMessage(byte[] data)
        {
            // The first payload byte is the start position in the 112-character buffer. The
            // remaining bytes are written from there on, and anything past the end of the buffer
            // is dropped.
            var chars = McuSysExMessage.GetPayload(data);

            int position = chars[0];
            int i = 1;
            int channel = position;
            while (position < nameCount && i < chars.Length)
            {
                channelNameChars[position++] = (char)chars[i++];
            }
            int position2 = position - 1;

            // Only the 7-character chunks touched are refreshed. For example, position 7 with 7
            // characters writes 7 to 13, so only chunk 1 (channel name 1) is sent.
            UpdateNameStrings(channel, position2);
        }


        /// <summary>
        /// Handles the timebase and bar/beats message.
        /// </summary>
        /// <param name="data">The message data</param>
        private void HandleTimecodeAndBarBeatsMessage(byte[] data)
        {
            trace.TraceEvent(TraceEventType.Information, 0, "HandleTimecodeAndBarBeatsMessage called with data length {0}.", data.Length);
        }

        /// <summary>
        /// Handles the LCD strings message.
        /// </summary>
        /// <param name="data">The message data</param>
        private void HandleLcdStringsMessage(byte[] data)
        {
            if (IsMaster)
            {
                // Display strings for Logic Pro (?)
                if (data.Length > 5)
                {
                    // Bytes 5 and 6 are read independently, so a 6-byte message updates only the
                    // right character.
                    modeDisplayRight = data[5];
                }

                if (data.Length > 6)
                {
                    modeDisplayLeft = data[6];
                }

                UpdateModeDisplay();
            }
        }


        /// <summary>
        /// Replies to the DAW with the firmware version.
        /// </summary>
        private void ReplyWithFirmwareVersion()
        {
            Controller.DawProtocolHandler.SendMessageToDaw(0, DawControlMessage.FirmwareVersionReply, null);
        }


        /// <summary>
        /// Interprets a configuration message and stores the result
        /// </summary>
        /// <param name="data">The message data</param>
        private void HandleConfigurationMessage(byte[] data)
        {
            trace.TraceEvent(TraceEventType.Information, 0, "HandleConfigurationMessage got ID of 0x{0}", data[4]);
        }


        /// <summary>
        /// Updates the character strings for channels and displays.
        /// </summary>
        /// <param name="startIndex">The starting index of the string</param>
        /// <param name="endIndex">The ending index of the string</param>
        private void UpdateNameStrings(int startIndex = 0, int endIndex = (nameCount - 1))
        {
            var chunk = new char[7];
            // Character indexes map to chunk numbers by integer division. For example, 20 / 7 = 2,
            // so index 20 falls in chunk 2.
            int startIndex7 = startIndex / 7;
            int endIndex7 = endIndex / 7;

            for (int i = startIndex7; i <= endIndex7; i++)
            {
                int index = i * 7;
                Array.Copy(channelNameChars, index, chunk, 0, 7);
                // Chunks 8 and above belong to the scribble strips and are renumbered from 0.
                if (i < 8)
                    InvokeActionHandler(DawControlMessage.ChName, i, new StringDawControlValue(new string(chunk)));
                else
                    InvokeActionHandler(DawControlMessage.ChScrib, i - 8, new StringDawControlValue(new string(chunk)));
            }
        }


        /// <summary>
        /// Builds the left then right character, each followed by '.' when flagged, and pads to 4.
        /// For example, "A0" becomes "A0  " and "A.0." stays as it is.
        /// </summary>
        private void UpdateModeDisplay()
        {
            var list = new List<char>();
            bool status;
            char c1 = ToModeDisplayChar(this.modeDisplayLeft, out status);
            list.Add(c1);
            if (status)
            {
                list.Add('.');
            }

            char c0 = ToModeDisplayChar(this.modeDisplayRight, out status);
            list.Add(c0);
            if (status)
            {
                list.Add('.');
            }

            var modeString = new string(list.ToArray());
            var str = modeString.PadRight(4);
            trace.TraceEvent(TraceEventType.Information, 0, $"Port {PortIndex} UpdateModeDisplay sending mode string \"{str}\"");
            InvokeActionHandler(DawControlMessage.CsAuxDisp, 0, new StringDawControlValue(str));
        }


        /// <summary>
        /// A value above 63 has 64 removed and sets the dot. Below 32, 64 is added. For example,
        /// 0x41 gives 1, which becomes 'A' with a dot, and 0x30 gives '0' with no dot.
        /// </summary>
        private static char ToModeDisplayChar(byte value, out bool hasDot)
        {
            // Values greater than 63 carry a dot
            if (value > 63)
            {
                value = (byte)(value - 64);
                hasDot = true;
            }
            else
            {
                hasDot = false;
            }

            char chActual;

            // Values over 32 fit into ASCII 
            if (value >= 32)
            {
                chActual = (char)value;
            }
            // Values less than 32 need converting
            else
            {
                chActual = (char)(value + 64);
            }

            return chActual;
        }


        #region IDisposable Members

        public bool Disposed { get; set; }


        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }


        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            // Disposing the V-Pot senders releases their timers; the senders exist only for Logic
            // Pro.
            metersHandler?.Dispose();

            if (this.vPotDelayedSenders != null)
            {
                foreach (var deltaAccumulatorAndDelayedSender in this.vPotDelayedSenders)
                {
                    deltaAccumulatorAndDelayedSender.Dispose();
                }
            }

            this.Disposed = true;
        }


        #endregion
    }
}
