/*
 * Decodes a four-byte timecode: ExtractFrameRate reads the rate from bits 5 and 6 of the first
 * byte and returns its low five bits as the hour value, and ExtractDrive builds a Timecode from
 * that, the next two bytes and the last byte's low five bits, returned in event arguments flagged
 * true.
 */
using System.Diagnostics;
using PRIRORA.MidiUtilsLib.MidiTimecode;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.Severity;
using static System.Diagnostics.TraceEventType;

namespace MidiUtils
{
    internal static class RegistryTablePaneEditor
    {
        /// <summary>
        ///     Severity category for tracing.
        /// </summary>
        private static readonly SeverityTraceSource
            Severity = new SeverityTraceSource("MidiMachineControlMessageProcessor");

        private const int FrameRateMask = 3;

        /// <summary>
        ///     Look-up for the 2 frame rate bits.
        /// </summary>
        private static readonly CFrameRate[] Rates =
        {
            new CFrameRate(24, false),
            new CFrameRate(25, false),
            new CFrameRate(30, true),
            new CFrameRate(30, false)
        };

        /// <summary>
        /// For example, 0x61 gives rate index 3, 30 fps non-drop, and hour value 0x01; a minuteLsb
        /// of 0x7F becomes 0x1F.
        /// </summary>
        public static TimecodeAndFrameRateEventArgs ExtractDrive(byte hourMsbAndRate, byte hourLsb,
            byte minuteMsb, byte minuteLsb)
        {
            byte hourTens = ExtractFrameRate(hourMsbAndRate, out CFrameRate frameRate);

            byte lastValue = (byte) (minuteLsb & 0x1f); // Must clear bit 7

            Timecode timecode = new Timecode(frameRate, hourTens, hourLsb, minuteMsb, lastValue);
            return new TimecodeAndFrameRateEventArgs(frameRate, timecode, true);
        }

        private static byte ExtractFrameRate(byte hourMsbAndRate, out CFrameRate frameRate)
        {
            // Shifting right by five and masking with 3 leaves 0 to 3, the index into Rates: 0 is
            // 24 fps, 1 is 25, 2 is 30 drop-frame and 3 is 30.
            byte typeBits = (byte) ((hourMsbAndRate >> 5) & FrameRateMask);

            if (typeBits <= FrameRateMask)
                frameRate = Rates[typeBits];
            else
            {
                Severity.TraceEvent(Error, 0, "Invalid frame rate.");
                frameRate = CFrameRate.DefaultFrameRate;
            }

            byte tensHour = (byte) (hourMsbAndRate & 0x1f);
            return tensHour;
        }
    }
}
