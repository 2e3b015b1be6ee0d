/*
 * Drives a meter built from tile LEDs, one LED per segment, on top of the bitfield segmented meter
 * base. The base turns levels into an on/off bitfield and per-segment brightness, and the
 * overrides here copy those onto the LEDs. Colour is handled separately by UpdateColours, which
 * takes the colour breaks or a test colour and runs again whenever either changes. Two sealed
 * variants fix the LED type to RGB or mono LEDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement
{
    public abstract class SegmentedMeterTileLed<T> : BitfieldSegmentedMeterDriver where T : TileLed
    {
        private const LedColourType DefaultColour = LedColourType.Red;

        private readonly List<T> tileLeds;
        /// <summary>
        /// Pairs of a level and the colour that starts at that level's segment. Null means no
        /// breaks, so the whole meter keeps the starting red.
        /// </summary>
        private List<Tuple<double, LedColourType>> colourBreaks;
        // Off until a test colour is set: LedColourType's default value is NotSet, no longer Off.
        private LedColourType testColour = LedColourType.Off;

        protected SegmentedMeterTileLed(double[] segmentLevels, List<T> tileLeds, bool reversedDisplay, double[] variableLedIntensities, double? assumedPreviousSegmentLevel = null, double? assumedNextSegmentLevel = null)
            : base(segmentLevels, reversedDisplay, variableLedIntensities, assumedPreviousSegmentLevel, assumedNextSegmentLevel)
        {
            // The list index is the segment number minus one, so every segment needs exactly one
            // LED.
            PriroraAssert.Assert(segmentLevels.Length == tileLeds.Count, "Segments and LED list differ in length.");
            this.tileLeds = tileLeds;

            // The meter starts dark. With no breaks set yet, UpdateColours makes every LED red.
            foreach (T led in this.tileLeds)
                led.LedStatus = LedStatus.Off;

            this.UpdateColours();
        }

        public void SetColourBreaks(List<Tuple<double, LedColourType>> colourBreaks)
        {
            this.colourBreaks = colourBreaks;
            this.UpdateColours();
        }

        private void UpdateColours()
        {
            // Any test colour other than Off overrides the breaks on every LED. Setting Off again
            // brings back the break colours.
            if (this.testColour != LedColourType.Off)
            {
                foreach (T led in this.tileLeds)
                    led.MainColour = this.testColour;
            }
            else
            {
                var currentColour = LedColourType.Red;
                var brim = 1;

                if (this.colourBreaks != null)
                {
                    // Each break paints the segments from the previous break up to just below its
                    // own segment with the colour already in force, then switches colour. With
                    // eight LEDs and breaks mapping to segments 3 (Green) and 7 (Yellow), segments
                    // 1–2 are red, 3–6 green and 7–8 yellow. A break whose segment is not above
                    // the previous one paints no segments itself.
                    foreach (var pair in this.colourBreaks)
                    {
                        var num = this.LevelToSegmentNum(pair.Item1, false);
                        for (int i = brim; i < num; ++i)
                            this.tileLeds[i - 1].MainColour = currentColour;
                        currentColour = pair.Item2;
                        brim = num;
                    }
                }

                // The last colour runs from the final break up to and including the top segment.
                for (int i = brim; i <= this.tileLeds.Count; ++i)
                    this.tileLeds[i - 1].MainColour = currentColour;
            }
        }

        public override void TurnOff()
        {
            foreach (T led in this.tileLeds)
                led.LedStatus = LedStatus.Off;
        }

        public void SetMeterBrightnessPercentage(float percentage)
        {
            foreach (T led in this.tileLeds)
            {
                led.MainBrightnessPercentage = percentage;
            }
        }

        public override void DisplayTestColour(LedColourType ledColour)
        {
            // An unchanged colour is skipped, so repeated calls don't rewrite every LED.
            if (this.testColour != ledColour)
            {
                this.testColour = ledColour;
                this.UpdateColours();
            }
        }

        protected override void SendLevelBitfield(ushort levelBitfield)
        {
            foreach (T led in this.tileLeds)
            {
                // Bit 0 drives the first LED in the list, bit 1 the second, and so on. The
                // bitfield holds only 16 bits, so any LED past the sixteenth reads zero and stays
                // off.
                led.LedStatus = ((levelBitfield & 0x1) == 0) ? LedStatus.Off : LedStatus.On;
                levelBitfield >>= 1;
            }
        }

        protected override void SetSegmentBrightness(int segmentNum, double segmentBrightness)
        {
            // Segment numbers are 1-based, and numbers outside 1..Count are ignored.
            if (segmentNum > 0 && segmentNum <= this.tileLeds.Count)
            {
                T led = this.tileLeds[segmentNum - 1];
                // On dimmable LEDs a 0–1 fraction becomes a percentage, so 0.4 gives 40. Fixed
                // LEDs are all or nothing: 0.99 gives 0, and only 1.0 or more gives 100.
                double scaledBrightness =
                    led.SupportsVariableBrightness ? segmentBrightness * 100.0 :
                    segmentBrightness < 1.0 ? 0.0 : 100.0;
                led.MainBrightnessPercentage = (float)(scaledBrightness);
            }
        }
    }

    public sealed class SegmentedMeterRgbLed : SegmentedMeterTileLed<RgbLed>
    {
        /// <summary>
        /// RGB LEDs get no variable intensity table and no assumed neighbour levels.
        /// </summary>
        public SegmentedMeterRgbLed(double[] segmentLevels, List<RgbLed> rgbLeds, bool reversedDisplay = false)
            : base(segmentLevels, rgbLeds, reversedDisplay, null)
        {
        }
    }

    public sealed class SegmentedMeterMonoLed : SegmentedMeterTileLed<MonoLed>
    {
        public SegmentedMeterMonoLed(double[] segmentLevels, List<MonoLed> monoLeds, bool reversedDisplay = false, double[] variableLedIntensities = null, double? assumedPreviousSegmentLevel = null, double? assumedNextSegmentLevel = null)
            : base(segmentLevels, monoLeds, reversedDisplay, variableLedIntensities, assumedPreviousSegmentLevel, assumedNextSegmentLevel)
        {
        }
    }
}
