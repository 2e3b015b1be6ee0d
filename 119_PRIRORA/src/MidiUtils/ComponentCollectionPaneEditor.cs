/*
 * Assembles a timecode from quarter-frame messages. GenerateDevice splits each byte into a type
 * nibble and a value nibble, writes the value into one half of the frames, seconds, minutes or
 * hours field, and passes the type to OnQuarterFrame. When a boundary type arrives and every type
 * has been seen since the last clear, the fields and rate are raised through
 * TimecodeAndFrameRateReceived and then cleared. Within 100 ms of a completed timecode, the order
 * of types sets a playback direction, and the middle type raises the last timecode stepped one
 * frame that way. AddSymbol raises a timecode from four bytes at once, and CheckLine discards all
 * gathered state.
 */
using System;
using System.Collections.Generic;
using PRIRORA.MidiUtilsLib.MidiTimecode;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using static System.Diagnostics.TraceEventType;

namespace MidiUtils
{
    /// <summary>
    ///     Waits for all 8 quarter frame messages and builds a timecode with them.
    /// </summary>
    internal class ComponentCollectionPaneEditor
    {
        private static readonly SeverityTraceSource
            Severity = new SeverityTraceSource("TimecodeFrameBuilder");

        /// <summary>
        ///     Number of QuarterFrameMessages messages.
        /// </summary>
        private static readonly int MessageCount = Enum.GetValues(typeof(QuarterFrameMessages)).Length;

        /// <summary>
        /// Limits how often the length and missing-message traces are written; a trace is skipped
        /// whenever ShouldThrottle returns true.
        /// </summary>
        private static readonly HotThrottler Throttler = new HotThrottler(0.1, 1000u, 0.5);

        /// <summary>
        ///     Frame rate bits to frame rate.
        /// </summary>
        private static readonly Dictionary<byte, CFrameRate> FrameRates = new Dictionary<byte, CFrameRate>
        {
            {0, new CFrameRate(24, false)},
            {2, new CFrameRate(25, false)},
            {4, new CFrameRate(30, true)},
            {6, new CFrameRate(30, false)}
        };

        /// <summary>
        /// A boundary type that is the only type seen so far opens a new sequence rather than
        /// closing an incomplete one.
        /// </summary>
        private const int SingleMessage = 1;

        /// <summary>
        /// Each of these four fields is built from two quarter-frame values: the even type writes
        /// the low nibble and the odd type the high nibble, keeping the other half.
        /// </summary>
        private byte frames;

        private byte seconds;

        private byte minutes;

        private byte hours;

        /// <summary>
        /// Set only by the rate-and-hour message and reset to null by ClearTimecodeFields.
        /// </summary>
        private CFrameRate frameRate;

        /// <summary>
        /// Tick count in milliseconds when the last complete timecode was raised; zero after a
        /// reset.
        /// </summary>
        private long lastMessage;

        private QuarterFrameMessages lastMessageType;

        /// <summary>
        /// Direction inferred from message order, or null when the last complete timecode is more
        /// than 100 ms old.
        /// </summary>
        private Direction? lastOffset;

        /// <summary>
        /// Last raised event arguments; GenerateTC steps a clone of their timecode.
        /// </summary>
        private TimecodeAndFrameRateEventArgs timecodeAndFrameRate;

        private readonly object syncLock = new object();

        /// <summary>
        /// Types received since the last clear; its count decides whether a boundary completes,
        /// opens or drops a timecode.
        /// </summary>
        private readonly HashSet<QuarterFrameMessages> messageReceived;

        public ComponentCollectionPaneEditor()
        {
            messageReceived = new HashSet<QuarterFrameMessages>();
        }

        public event EventHandler<TimecodeAndFrameRateEventArgs> TimecodeAndFrameRateReceived;

        /// <summary>
        /// Resets all state, then raises a timecode from four bytes: the low five bits of the first
        /// byte form the hour value and bits 5 and 6 give the rate. For 0x61 the hour value is
        /// 0x01, and 0x61 &gt;&gt; 4 is 6, which masked with 6 stays 6, 30 fps non-drop.
        /// </summary>
        public void AddSymbol(byte hourMsbAndRate, byte hourLsb, byte minuteMsb, byte minuteLsb)
        {
            ResetInternal();
            byte hourTens = (byte) (hourMsbAndRate & 0x1F);

            CFrameRate frameRate = Parse((byte) (hourMsbAndRate >> 4));

            SetTimecode(frameRate, hourTens, hourLsb, minuteMsb, minuteLsb);
        }

        /// <summary>
        /// Handles one quarter-frame byte; a high nibble above 7 is only traced as invalid. For
        /// 0x25, type 2 writes 5 into the low nibble of seconds.
        /// </summary>
        public void GenerateDevice(byte[] data)
        {
            if (data.Length != 1)
                if (!Throttler.ShouldThrottle())
                    Severity.TraceEvent(Error, 0, "Quarter frame message has an incorrect number of bytes.");

            byte data0 = data[0];

            byte type = MshBits(data0);
            byte valueBits = LshBits(data0);

            switch (type)
            {
                case 0:
                    frames = (byte) ((frames & 0xF0) | valueBits);
                    OnQuarterFrame(QuarterFrameMessages.FrameNumberLsb);
                    break;
                case 1:
                    byte bits = ShiftToMsh(valueBits);
                    frames = (byte) ((frames & 0xF) | bits);
                    OnQuarterFrame(QuarterFrameMessages.FrameNumberMsb);
                    break;
                case 2:
                    seconds = (byte) ((seconds & 0xF0) | valueBits);
                    OnQuarterFrame(QuarterFrameMessages.SecondLsb);
                    break;
                case 3:
                    byte temp = ShiftToMsh(valueBits);
                    seconds = (byte) ((seconds & 0xF) | temp);
                    OnQuarterFrame(QuarterFrameMessages.SecondMsb);
                    break;
                case 4:
                    minutes = (byte) ((minutes & 0xF0) | valueBits);
                    OnQuarterFrame(QuarterFrameMessages.MinuteLsb);
                    break;
                case 5:
                    byte temp2 = ShiftToMsh(valueBits);
                    minutes = (byte) ((minutes & 0xF) | temp2);
                    OnQuarterFrame(QuarterFrameMessages.MinuteMsb);
                    break;
                case 6:
                    hours = (byte) ((hours & 0xF0) | valueBits);
                    OnQuarterFrame(QuarterFrameMessages.HourLsb);
                    break;
                case 7:
                    // Only bit 0 of the value belongs to the hour; bits 1 and 2 carry the rate,
                    // which Parse reads from the same nibble. Value 0b0111 sets hours bit 4 and
                    // selects key 6, 30 fps non-drop.
                    byte rateBits = (byte) (valueBits & 0x1);
                    hours = (byte) ((hours & 0xF) | (byte) (rateBits << 4));

                    frameRate = Parse(valueBits);
                    OnQuarterFrame(QuarterFrameMessages.RateAndHourMsb);
                    break;
                default:
                    Severity.TraceEvent(Error, 0, "Invalid quarter frame message");
                    break;
            }
        }

        public void CheckLine()
        {
            ResetInternal();
        }

        /// <summary>
        ///     Parses the frame rate bits from quarter frame messages.
        /// </summary>
        /// <param name="rateBits">
        ///     Frame rate bit from <see cref="QuarterFrameMessages.RateAndHourMsb" /> message.
        /// </param>
        private static CFrameRate Parse(byte rateBits)
        {
            // Masking with 6 keeps bits 1 and 2, giving one of the four keys 0, 2, 4 or 6.
            byte temp = (byte) (rateBits & 6);
            if (!FrameRates.TryGetValue(temp, out CFrameRate frameRate))
            {
                Severity.TraceEvent(Error, 0, "Invalid frame rate data received.");
                return CFrameRate.DefaultFrameRate;
            }

            return frameRate;
        }

        /// <summary>
        ///     Build the timecode with given frame rate and first 4 bytes.
        /// </summary>
        private void SetTimecode(CFrameRate frameRate, byte hourOnes, byte minuteOnes, byte minuteTens, byte tenminTens)
        {
            // The call from OnQuarterFrame passes hours, minutes, seconds and frames to these four
            // parameters in that order.
            Timecode timecode = new Timecode(frameRate, hourOnes, minuteOnes, minuteTens, tenminTens);
            OnTimecodeReceived(frameRate, timecode);
        }

        private void OnTimecodeReceived(CFrameRate frameRate, Timecode timecode)
        {
            PriroraAssert.Assert(timecode != null);
            PriroraAssert.Assert(frameRate != null);
            // The false flag sets these arguments apart from those built by
            // RegistryTablePaneEditor.ExtractDrive, which passes true.
            TimecodeAndFrameRateEventArgs args =
                new TimecodeAndFrameRateEventArgs(frameRate, timecode, false);
            this.TimecodeAndFrameRateReceived?.Invoke(this, args);
            // Every raised timecode, including one stepped by GenerateTC, becomes the base for the
            // next step.
            timecodeAndFrameRate = args;
        }

        private static byte ShiftToMsh(byte data)
        {
            return (byte) (data << 4);
        }

        private static byte MshBits(byte data)
        {
            return (byte) (data >> 4);
        }

        private static byte LshBits(byte data)
        {
            return (byte) (data & 0xF);
        }

        /// <summary>
        /// Direction and interpolation are checked before lastMessageType changes, so both compare
        /// against the previous type. Only the two boundary types go past this point.
        /// </summary>
        private void OnQuarterFrame(QuarterFrameMessages messageType)
        {
            lock (syncLock)
            {
                messageReceived.Add(messageType);
            }

            ObtainDirection(messageType);

            CheckTimeContinuity(messageType);

            lastMessageType = messageType;

            if (!IsBoundaryMessage(messageType))
                return;

            // Forward playback clears after RateAndHourMsb, so the next FrameNumberLsb is alone in
            // the set and the sequence continues; backward playback opens from RateAndHourMsb the
            // same way.
            if (messageReceived.Count == SingleMessage) // Waiting for all 8 messages
                return;
            // Only a full set raises a timecode; any other count at a boundary means some types
            // were lost, and the partial fields are dropped.
            if (messageReceived.Count == MessageCount)
            {
                // Stamping the tick here opens the 100 ms window in which ObtainDirection tracks
                // direction.
                lastMessage = Environment.TickCount;
                SetTimecode(frameRate, hours, minutes, seconds, frames);
            }
            else
            {
                if (!Throttler.ShouldThrottle())
                    Severity.TraceEvent(Warning, 0,
                        "Dropping timecode frame as some quarter frame messages were not received.");
            }

            // Clearing after every closing boundary, full or not, starts a fresh sequence.
            ClearTimecodeFields();
        }

        private void ObtainDirection(QuarterFrameMessages messageType)
        {
            long elapsed = Environment.TickCount - lastMessage;
            // More than 100 ms since the last complete timecode leaves direction unknown, which
            // turns off interpolation in CheckTimeContinuity.
            if (elapsed > 100)
            {
                lastOffset = null;
                return;
            }

            switch (messageType)
            {
                case QuarterFrameMessages.FrameNumberLsb:
                    lastOffset = lastMessageType == QuarterFrameMessages.FrameNumberLsb
                        ? Direction.Forward
                        : Direction.Backward;
                    break;
                default:
                    // Other types count as forward when their enum value exceeds the previous
                    // type's.
                    lastOffset = messageType > lastMessageType ? Direction.Forward : Direction.Backward;
                    break;
            }
        }

        /// <summary>
        /// With a known direction, reaching the middle type raises one stepped timecode: with eight
        /// enum members that is value 3 when forward and 4 when backward.
        /// </summary>
        private void CheckTimeContinuity(QuarterFrameMessages messageType)
        {
            if (!lastOffset.HasValue)
                return;
            switch (lastOffset.Value)
            {
                case Direction.Forward:
                    if ((int) messageType == MessageCount / 2 - 1)
                        GenerateTC();
                    break;
                case Direction.Backward:
                    if ((int) messageType == MessageCount / 2)
                        GenerateTC();
                    break;
            }
        }

        /// <summary>
        /// Does nothing until a timecode has been raised since the last reset, and steps a clone
        /// rather than the stored timecode.
        /// </summary>
        private void GenerateTC()
        {
            if (timecodeAndFrameRate == null)
                return;
            Timecode timecode = (Timecode) timecodeAndFrameRate.Timecode.Clone();

            if (lastOffset == Direction.Forward) // Add or subtract one frame
                timecode.ForwardOneFrame();
            else
                timecode.BackOneFrame();
            OnTimecodeReceived(timecodeAndFrameRate.FrameRate, timecode);
        }

        private bool IsBoundaryMessage(QuarterFrameMessages messageType)
        {
            return messageType == QuarterFrameMessages.FrameNumberLsb ||
                   messageType == QuarterFrameMessages.RateAndHourMsb;
        }

        /// <summary>
        /// Unlike ClearTimecodeFields, also forgets the tick, direction and last raised timecode,
        /// so no stepping happens until a new complete timecode.
        /// </summary>
        private void ResetInternal()
        {
            ClearTimecodeFields();
            lastMessage = 0L;
            lastOffset = null;
            timecodeAndFrameRate = null;
        }

        /// <summary>
        /// Leaves direction and the last raised timecode intact, so stepping continues across
        /// sequences.
        /// </summary>
        private void ClearTimecodeFields()
        {
            frames = seconds = minutes = hours = 0;
            frameRate = null;
            messageReceived.Clear();
        }

        private enum Direction
        {
            Forward,
            Backward
        }
    }
}
