using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.MidiUtilsLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// Decodes HUI traffic from the DAW: note messages give active sense, aftertouch gives meters,
    /// controllers go to HuiControllerMessageProcessor, and SysEx gives strip names, centre labels
    /// and timecode.
    /// </summary>
    public class HuiProtocolHandler : DawProtocolHandler
    {
        #region Fields

        private const int MaxCentreLabelLength = 40; //hui stipulates max 10 chars in centre strip label
        private const int HuiSpecificCount = 4; // HUI specific.
        private const byte ScribbleResponseCode = 16;     // HUI specific.
        private const byte TimecodeResponseCode = 17;     // HUI specific.
        private const byte CentreLabelResponseCode = 18;     // HUI specific.
        private const byte DeviceResponseCode = 5;      // This can and should be specified in the xml rather than being hard coded.
        private const byte HostId = 0;      // we only address a single HUI.

        /// <summary>
        /// Keys 0 to NumPortChannels - 1 are filled with empty strings up front, so reading a
        /// stored label never misses a key.
        /// </summary>
        private readonly Dictionary<int, string> channelNames = Enumerable.Range(0, DawProtocolHandler.NumPortChannels).ToDictionary(index => index, index => String.Empty);
        private readonly Dictionary<int, string> centreLabels = Enumerable.Range(0, DawProtocolHandler.NumPortChannels).ToDictionary(index => index, index => String.Empty);
        private readonly HuiControllerMessageProcessor controllerMessageProcessor;
        private readonly HuiMetersHandler metersHandler;
        private readonly HuiTimecodeStringGenerator timecodeGenerator;
        private readonly HuiMidiSequenceBuilder midiSequenceBuilder = new HuiMidiSequenceBuilder();

        private string centreScribbleName = string.Empty;
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("HuiProtocolHandler");

        #endregion

        #region Construction
        public HuiProtocolHandler(IDawControlInterface controller, bool isMaster)
        {
            Controller = controller;
            IsMaster = isMaster;
            controllerMessageProcessor = new HuiControllerMessageProcessor(this);
            timecodeGenerator = new HuiTimecodeStringGenerator();
            metersHandler = new HuiMetersHandler(this);
        }
        #endregion

        #region Implementation

        internal HuiTimecodeStringGenerator TimecodeGenerator => timecodeGenerator;

        /// <summary>
        /// Transport messages originating from the controller must be blocked if it is not
        /// registered as master.
        /// Transport messages originating from hardware controls on the DAE must always be passed through
        /// to the HUI controller, of course!
        /// </summary>
        internal bool IsTransportMaster => IsMaster;

        protected override void SendMessage(int channel, DawControlMessage msg, DawControlValue value, out Boolean? tallyExpected, out DawControlValue valueForTally)
        {
            valueForTally = null;
            try
            {
                MidiSequence midiSequence = midiSequenceBuilder.BuildSendMessageMidiSequence(channel, msg, value, out tallyExpected);
                if (midiSequence != null) { SendMidiSequenceToPort(midiSequence); }
            }
            catch (Exception exception)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"SendMessage threw: {exception}");
                if (ProcessUtil.UnhandledExceptionsTerminateProcess) { throw; }// goto typical error return below if we haven't terminated the process.
                // An out parameter must be assigned on every return path. Here null means no tally
                // is known.
                tallyExpected = null;
            }
        }

        public override OutgoingMessagePortBehaviour GetOutgoingMessagePortBehaviour(DawControlMessage msg)
        {
            return global::DawControl.HuiMessagePortBehaviour.UncheckDockingPane(msg);
        }

        public override IncomingMessagePortBehaviour GetIncomingMessagePortBehaviour(DawControlMessage msg)
        {
            return global::DawControl.HuiMessagePortBehaviour.DeleteImage(msg);
        }

        /// <summary>
        /// The channel param is not used.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="note"></param>
        /// <param name="velocity"></param>
        public override void ReceiveNoteOn(int channel, int note, int velocity)
        {
            HandleNoteTankSenseMessage(note, velocity);
        }

        public override void ReceiveNoteOff(int channel, int note, int velocity)
        {
            HandleNoteTankSenseMessage(note, velocity);
        }

        /// <remarks>
        /// why do we need to special case zero velocities?
        /// </remarks>
        /// <param name="note"></param>
        /// <param name="velocity"></param>
        private void HandleNoteTankSenseMessage(int note, int velocity)
        {
            // Only note 0 with velocity 0, sent as either note on or note off, is passed on as
            // active sense. Any other note is ignored.
            if (velocity == 0 && note == 0)
            {
                Controller.DawControlProtocolConnectionManager.ReceivedActiveSense();
            }
        }

        public override void ReceiveAfterTouch(int channel, int note, int pressure) { metersHandler.HandleMeteringMessageFromAfterTouch(note, pressure); }

        public override void ReceiveController(int channel, int controller, int value)
        {
            controllerMessageProcessor.ProcessControllerMessage(controller, value);
        }

        /// <summary>
        /// HUI sends nothing on these paths, so the messages are dropped.
        /// </summary>
        public override void ReceiveQuarterFrame(byte[] data) { }
        public override void ReceiveRealtimeSystemExclusive(byte[] data) { }

        /// <summary>
        /// HUI responses
        /// F0 00 00 66 05 hh ss ff (byte) F7
        /// where:
        /// F0 = MIDI SysEx start
        /// 00 00 66 = HUI manufacturer code
        /// 05 = HUI message code for SysEx device response
        /// hh = Host ID. Reserved, and always 0
        /// ss = HUI message code for response type
        ///     0:  Response to error query - char display is ignored
        ///         ID 00
        ///     0x10: Channel name response
        ///         ID 10
        ///     0x11: Small meter and timecode feedback
        ///         ID 11
        ///     0x12: Centre label strip
        ///         ID 12
        /// ff = Version specific payload
        /// F7 = MIDI SysEx end   ///
        /// </summary>
        /// <param name="data"></param>
        public override void ReceiveDawSystemExclusive(byte[] data)
        {
            if (data == null)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "ReceiveDawSystemExclusive: null data.");
                return;
            }
            int dataLength = data.Length;
            // The offsets show that data doesn't include the leading F0. data[3] is the 05 device
            // response code, data[4] the host id and data[5] the response type. That is why at
            // least 6 bytes are required before data[5] is read.
            if (dataLength >= 6
                && data[2] == global::DawControl.McuSysExMessage.SysExHeaderBytes[3]
                && data[3] == DeviceResponseCode
                && data[4] == HostId)
            {
                if (data[5] == ScribbleResponseCode)
                {
                    //channel or centre scribble rubrics.
                    byte[] rubricBytes = new byte[5];
                    // data[6] is the strip number and the text starts at data[7]. A message of 7
                    // bytes or fewer carries no text and is logged as invalid.
                    if (dataLength > 7)
                    {
                        // For example, a length of 9 copies 2 characters and a length of 13 copies
                        // only data[7] to data[10].
                        Array.Copy(data, 7, rubricBytes, 0, Math.Min(4, dataLength - 7)); // Don't write more than 4 bytes.
                        rubricBytes[4] = 0;                                                             // Enforce 0 termination.
                        // Non-printable bytes are replaced with '_' so the strip still shows a
                        // placeholder.
                        AsciiStringUtils.ReplaceNonChars(rubricBytes, (byte)'_', out Boolean invalidCharacterFound);
                        if (invalidCharacterFound)
                        {
                            traceSource.TraceEvent(TraceEventType.Error, 0, "SysEx chan name contained invalid chars. Converted to: {0}", rubricBytes.AsString(false, false, " ", null, null));
                        }
                        byte scribbleChannel = data[6];
                        // Strip numbers above 8 are ignored without logging.
                        if (scribbleChannel < 8)        // 0-7 chan scribbles
                        {
                            channelNames[scribbleChannel] = AsciiStringUtils.ByteArrayToString(rubricBytes);
                            InvokeActionHandler(DawControlMessage.ChName, scribbleChannel, new StringDawControlValue(channelNames[scribbleChannel]));
                        }
                        else if (scribbleChannel == 8)  //console master scribble strip
                        {
                            centreScribbleName = AsciiStringUtils.ByteArrayToString(rubricBytes);
                            InvokeActionHandler(DawControlMessage.CentreScribble, 0, new StringDawControlValue(centreScribbleName));
                        }
                    }
                    else { traceSource.TraceEvent(TraceEventType.Error, 0, "Received invalid chan/centre scrib DAW SysEx with length {0}", dataLength); }
                }
                else if (data[5] == CentreLabelResponseCode)
                {
                    HandleCentreLabels(data, 6, dataLength);
                }
                else if (data[5] == TimecodeResponseCode
                         && IsTransportMaster)
                {
                    TimecodeGenerator.UpdateTimecodeStringFromSysExData(data);
                    InvokeActionHandler(DawControlMessage.Timecode, 0, new StringDawControlValue(TimecodeGenerator.GetCurrentTimecodeString()));
                }
            }
        }

        /// <summary>
        /// Buffer contains 8 character strings as ASCII separated by invalid chars ,like this: '*fromtimestart_time4_time1*'.
        /// Which'll get written to the lcds as:
        /// 
        /// fromtime|start|_time4|_time1
        ///
        /// Oddly, there seem to be invalid chars in there at Cv5T4, T1T2 A3T1, T1T2 B3T1, T1T2 C3T1, T1T2 D3T1
        /// Do we need to correct that to _?
        /// </summary>
        /// <param name="data"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        private void HandleCentreLabels(byte[] data, int startIndex, int endIndex)
        {
            // In the centre label buffer, each byte outside ' '..0x7f ends the current label, and
            // its value becomes the index of the next one. Text before the first such byte is
            // discarded. For example, 0x00 "start" 0x01 "stop" gives label 0 "start" and label 1
            // "stop". Reaching endIndex also completes the label in progress.
            byte[] labelBytes = new byte[MaxCentreLabelLength];
            int labelLength = 0;
            int readIndex = startIndex;
            int labelIndex = -1;
            while (readIndex < endIndex)
            {
                Boolean isScribbleComplete;
                byte characterRead = data[readIndex++];
                if (characterRead >= ' ' && characterRead <= '\x7f') //printable char
                {
                    if (labelLength < MaxCentreLabelLength) { labelBytes[labelLength++] = characterRead; }
                    else
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "HandleCentreLabels: label length too long.");
                        // A label over 40 characters aborts the rest of the message. Labels
                        // already sent before it stay as they were.
                        return;
                    }
                    isScribbleComplete = (readIndex == endIndex);
                }
                else { isScribbleComplete = true; }

                if (isScribbleComplete)
                {
                    // Indices outside 0-7 are parsed so scanning can continue, but their text is
                    // dropped.
                    if (labelIndex >= 0 && labelIndex <= 7)    //only 8 strips
                    {
                        // At exactly 40 characters there is no room for a terminator, so the whole
                        // buffer is converted.
                        if (labelLength < MaxCentreLabelLength) { labelBytes[labelLength] = 0; }    //null-terminate
                        centreLabels[labelIndex] = AsciiStringUtils.ByteArrayToString(labelBytes);
                        switch (labelIndex)
                        {
                            case 0:
                                InvokeActionHandler(DawControlMessage.CsLabel1, 0, new StringDawControlValue(centreLabels[0]));
                                break;
                            case 1:
                                InvokeActionHandler(DawControlMessage.CsLabel2, 0, new StringDawControlValue(centreLabels[1]));
                                break;
                            case 2:
                                InvokeActionHandler(DawControlMessage.CsLabel3, 0, new StringDawControlValue(centreLabels[2]));
                                break;
                            case 3:
                                InvokeActionHandler(DawControlMessage.CsLabel4, 0, new StringDawControlValue(centreLabels[3]));
                                break;
                            case 4:
                                InvokeActionHandler(DawControlMessage.CsLabel5, 0, new StringDawControlValue(centreLabels[4]));
                                break;
                            case 5:
                                InvokeActionHandler(DawControlMessage.CsLabel6, 0, new StringDawControlValue(centreLabels[5]));
                                break;
                            case 6:
                                InvokeActionHandler(DawControlMessage.CsLabel7, 0, new StringDawControlValue(centreLabels[6]));
                                break;
                            case 7:
                                InvokeActionHandler(DawControlMessage.CsLabel8, 0, new StringDawControlValue(centreLabels[7]));
                                break;
                        }
                    }
                    labelIndex = characterRead;
                    labelLength = 0;
                }
            }
        }

        #endregion

    }
}
