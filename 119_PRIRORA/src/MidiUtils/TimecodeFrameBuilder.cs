/*
 * Reassembles MIDI timecode from either one full-frame message or a run of eight quarter-frame
 * pieces, and raises TimecodeReceived with the timecode and its frame rate. ProcessQuarterFrame
 * writes each piece's nibble into the frames, seconds, minutes and hours fields and records which
 * piece type arrived. At a boundary piece, OnQuarterFrameReceived builds a timecode only if all
 * eight types were seen, then clears the partial frame. Between complete frames it infers playback
 * direction from the order of pieces, and halfway through a run it re-raises the last emitted
 * timecode moved one frame. ProcessFullFrame and Reset discard all of this state.
 */
using PRIRORA.MidiUtilsLib;
using PRIRORA.MidiUtilsLib.MidiTimecode;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace MidiUtils
{
    internal class TimecodeFrameBuilder
    {
        /// <summary>
        /// Held only while adding to receivedMessages.
        /// </summary>
        readonly object syncLock = new object();
        byte frames;
        byte seconds;
        byte minutes;
        byte hours;
        CFrameRate frameRate;
        /// <summary>
        /// Environment.TickCount when the last full set of eight pieces completed; UpdateDirection
        /// drops the direction once more than 100 ms have passed since then. Zero after a reset.
        /// </summary>
        long lastCompleteFrameTickCount;
        QuarterFrameMessages lastMessage;
        /// <summary>
        /// Piece types seen since the last clear; because it is a set, a repeated piece counts
        /// once.
        /// </summary>
        readonly HashSet<QuarterFrameMessages> receivedMessages;
        PlaybackDirection? direction;
        /// <summary>
        /// The last event raised, whether full or adjusted. SendAdjustedTimecode steps from it, so
        /// each adjustment builds on the previously emitted value.
        /// </summary>
        TimecodeAndFrameRateEventArgs lastTimecodeEventArgs;
        static readonly SeverityTraceSource Tracer =
            new SeverityTraceSource("TimecodeFrameBuilder");
        /// <summary>
        /// Eight, one per QuarterFrameMessages member; a frame is complete when receivedMessages
        /// holds this many.
        /// </summary>
        static readonly int MessageCount = Enum.GetValues(typeof(QuarterFrameMessages)).Length;
        static readonly HotThrottler Throttler =
            new HotThrottler(0.1, 1000, 0.5);
        /// <summary>
        /// Keys hold the two rate bits at bits 1-2, matching the 0b0110 mask in GetFrameRate. Only
        /// the 0b10 entry passes the extra true argument.
        /// </summary>
        static readonly Dictionary<byte, CFrameRate> FrameRates = new() {
            { 0b_00 << 1, new CFrameRate(24 		    ) },		//  0
            { 0b_01 << 1, new CFrameRate(25             ) },		//  2
            { 0b_10 << 1, new CFrameRate(30, true 	    ) },        //  4
            { 0b_11 << 1, new CFrameRate(30 		    ) },		//  6
        };

        public event EventHandler<TimecodeAndFrameRateEventArgs> TimecodeReceived; 

        private enum PlaybackDirection
        {
            Forward,
            Backward
        }
        public TimecodeFrameBuilder()
        {
            receivedMessages = new HashSet<QuarterFrameMessages>();
        }

        public void ProcessFullFrame(
            byte hoursAndRate,
            byte minutes,
            byte seconds,
            byte frames)
        {
            // Discards any partial quarter-frame run, the direction and the last event, so the
            // full frame starts a fresh sequence.
            ResetAll();

            // The low five bits are hours (0-31). GetFrameRate masks the shifted byte down to bits
            // 1-2, which are bits 5-6 of the original byte. Example: 0x61 gives hours 1 and key
            // 0b0110 = 6, which is 30.
            byte timecodeHours = (byte)(hoursAndRate & 0b_0001_1111);
            var rate = GetFrameRate(
                (byte)(hoursAndRate >> 4));

            BuildTimecode(
                rate,
                timecodeHours,
                minutes,
                seconds,
                frames);
        }

        public void ProcessQuarterFrame(byte[] data)
        {
            // A wrong length is only logged, subject to the throttler; the first byte is still
            // decoded.
            if (data.Length != 1 && !Throttler.ShouldThrottle())
            {
                ((TraceSource)Tracer).TraceEvent(TraceEventType.Error, 0,
                    "Quarter frame message has an incorrect number of bytes.");
            }

            var messageByte = data[0];
            var messageType = GetMessageType(messageByte);
            var value = GetLowNibble(messageByte);

            switch (messageType)
            {
                case 0:
                    // Each field keeps its other nibble, so the two halves can arrive in any
                    // order. Example: FrameNumberLsb with value 0xA and FrameNumberMsb with value
                    // 0x1 give frames 0x1A = 26.
                    frames = (byte)((frames & 0b_1111_0000) | value);

                    OnQuarterFrameReceived(QuarterFrameMessages.FrameNumberLsb);
                    break;
                case 1:
                    {
                        var b = ToHighNibble(value);
                        frames = (byte)((frames & 0b_0000_1111) | b);

                        OnQuarterFrameReceived(QuarterFrameMessages.FrameNumberMsb);
                        break;
                    }

                case 2:
                    seconds = (byte)((seconds & 0b_1111_0000) | value);

                    OnQuarterFrameReceived(QuarterFrameMessages.SecondLsb);
                    break;
                case 3:
                    {
                        var b = ToHighNibble(value);
                        seconds = (byte)((seconds & 0b_0000_1111) | b);

                        OnQuarterFrameReceived(QuarterFrameMessages.SecondMsb);
                        break;
                    }

                case 4:
                    minutes = (byte)((minutes & 0b_1111_0000) | value);

                    OnQuarterFrameReceived(QuarterFrameMessages.MinuteLsb);
                    break;
                case 5:
                    {
                        var b = ToHighNibble(value);
                        minutes = (byte)((minutes & 0b_0000_1111) | b);

                        OnQuarterFrameReceived(QuarterFrameMessages.MinuteMsb);
                        break;
                    }

                case 6:
                    hours = (byte)((hours & 0b_1111_0000) | value);

                    OnQuarterFrameReceived(QuarterFrameMessages.HourLsb);
                    break;
                case 7:
                    {
                        // Only bit 0 of this piece belongs to hours, as bit 4; bits 1-2 carry the
                        // rate code. Example: value 0b0111 adds 16 to hours and selects key 6.
                        byte b = (byte)(value & 1);
                        hours = (byte)((hours & 0b_0000_1111) | (b << 4));

                        frameRate = GetFrameRate(value);

                        OnQuarterFrameReceived(QuarterFrameMessages.RateAndHourMsb);
                        break;
                    }

                // A high nibble of 8-15 is not a quarter-frame type, so it is logged and nothing
                // is recorded.
                default:
                    ((TraceSource)Tracer).TraceEvent(TraceEventType.Error, 0,
                        "Invalid quarter frame message");
                    break;
            }
        }

        public void Reset()
        {
            ResetAll();
        }

        static CFrameRate GetFrameRate(byte data)
        {
            // Bits outside 1-2 are dropped, so the masked key is always 0, 2, 4 or 6.
            byte frameRateData = (byte)(data & 0b_0000_0110);

            if (!FrameRates.TryGetValue(
                    frameRateData, out CFrameRate frameRate))
            {
                ((TraceSource)Tracer).TraceEvent(TraceEventType.Error, 0,
                    "Invalid frame rate data received.");

                return CFrameRate.DefaultFrameRate;
            }

            return frameRate;
        }

        void BuildTimecode(
            CFrameRate frameRate,
            byte hours,
            byte minutes,
            byte seconds,
            byte frames)
        {
            var timecode = new Timecode(
                frameRate,
                hours,
                minutes,
                seconds,
                frames);

            RaiseTimecodeReceived(frameRate, timecode);
        }

        void RaiseTimecodeReceived(CFrameRate frameRate, Timecode timecode)
        {
            PriroraAssert.Assert(timecode != null);
            PriroraAssert.Assert(frameRate != null);

            var e = new TimecodeAndFrameRateEventArgs(frameRate, timecode);
            TimecodeReceived?.Invoke(this, e);

            // Stored after the handlers run, so SendAdjustedTimecode later steps from this value.
            lastTimecodeEventArgs = e;
        }

        static byte ToHighNibble(byte value)
        {
            return (byte)(value << 4);
        }

        static byte GetMessageType(byte data)
        {
            return (byte)(data >> 4);
        }

        static byte GetLowNibble(byte data)
        {
            return (byte)(data & 0b_0000_1111);
        }

        void OnQuarterFrameReceived(QuarterFrameMessages message)
        {
            lock (syncLock)
            {
                receivedMessages.Add(message);
            }

            // Direction and correction are evaluated before lastMessage is overwritten, because
            // both compare the new piece with the previous one.
            UpdateDirection(message);
            ApplyFrameCorrection(message);

            lastMessage = message;

            if (!IsBoundaryMessage(message))
            {
                return;
            }

            // A boundary piece that is the only one seen opens a new run (FrameNumberLsb when
            // forward, RateAndHourMsb when backward), so accumulation continues without clearing.
            if (receivedMessages.Count == 1)
            {
                return;
            }
            
            // All eight seen. A forward run closes on RateAndHourMsb and a backward run closes on
            // FrameNumberLsb.
            if (receivedMessages.Count == MessageCount)
            {
                lastCompleteFrameTickCount = Environment.TickCount;

                BuildTimecode(frameRate, hours, minutes, seconds, frames);
            }
            else if (!Throttler.ShouldThrottle())
            {
                ((TraceSource)Tracer).TraceEvent(TraceEventType.Warning, 0,
                    "Dropping timecode frame as some quarter frame messages were not received.");
            }

            // Runs at every boundary past the first piece, whether the frame was complete or not,
            // so the next run starts empty; lastTimecodeEventArgs is kept.
            ClearFrame();
        }

        void UpdateDirection(QuarterFrameMessages message)
        {
            const int framingTimeoutMs = 100;
            // Without a complete frame in the last 100 ms the direction is unknown, so no adjusted
            // timecode is sent.
            if (Environment.TickCount - lastCompleteFrameTickCount > framingTimeoutMs)
            {
                direction = null;

                return;
            }

            // FrameNumberLsb is handled apart from the enum-order test. It counts as Forward only
            // when the previous piece was also FrameNumberLsb.
            if (message == QuarterFrameMessages.FrameNumberLsb)
            {
                direction = lastMessage == QuarterFrameMessages.FrameNumberLsb
                    ? PlaybackDirection.Forward
                    : PlaybackDirection.Backward;

                return;
            }

            // Otherwise enum order decides: SecondMsb (3) after SecondLsb (2) is Forward, and
            // MinuteLsb (4) after MinuteMsb (5) is Backward.
            var newDirection =
                    message > lastMessage
                        ? PlaybackDirection.Forward
                        : PlaybackDirection.Backward;

            direction = newDirection;
        }

        void ApplyFrameCorrection(QuarterFrameMessages message)
        {
            if (direction is not {} currentDirection)
            {
                return;
            }

            switch (currentDirection)
            {
                // MessageCount / 2 - 1 = 3 is SecondMsb, the midpoint of a forward run 0..7. The
                // backward case uses 4, MinuteLsb, the midpoint of 7..0.
                case PlaybackDirection.Forward when (int)message == MessageCount / 2 - 1:
                    SendAdjustedTimecode();
                    break;

                case PlaybackDirection.Backward:
                    {
                        if ((int)message == MessageCount / 2)
                        {
                            SendAdjustedTimecode();
                        }

                        break;
                    }
                default:
                    {
                        return;
                    }
            }
        }

        void SendAdjustedTimecode()
        {
            // Nothing has been emitted since the last reset, so there is no base to step from.
            if (lastTimecodeEventArgs == null)
            {
                return;
            }

            var adjustedTimecode = (Timecode)lastTimecodeEventArgs.Timecode.Clone();
            if (direction == PlaybackDirection.Forward)
            {
                adjustedTimecode.ForwardOneFrame();
            }
            else
            {
                adjustedTimecode.BackOneFrame();
            }

            // Keeps the rate of the last event and stores the adjusted event as the new base.
            RaiseTimecodeReceived(lastTimecodeEventArgs.FrameRate, adjustedTimecode);
        }

        bool IsBoundaryMessage(QuarterFrameMessages message)
        {
            return message == QuarterFrameMessages.FrameNumberLsb
                || message == QuarterFrameMessages.RateAndHourMsb;
        }

        void ResetAll()
        {
            ClearFrame();

            lastCompleteFrameTickCount = 0;
            direction = null;
            lastTimecodeEventArgs = null;
        }

        void ClearFrame()
        {
            // frameRate returns to null. Any complete run includes RateAndHourMsb, which sets the
            // rate again before a timecode is built.
            frames = seconds = minutes = hours = 0;

            frameRate = null;
            receivedMessages.Clear();
        }
    }
}
