/*
 * Shows a compressor or de-esser level as a computed colour on one tile LED, with the mode chosen
 * by DeEsserMode, which the constructor clears. Each SendLevel switches the LED on, clamps the
 * level to the range -18 to 0, and writes a custom RGB value built from the named colours below.
 * In de-esser mode yellow is dimmed as the level rises toward 0. Otherwise the colour fades from
 * red to orange to green across -18 to -6, and then green dims toward black up to 0.
 * ApplyStandardLedColour does nothing, so a Default test colour leaves the LED's colour as it was.
 */
using System;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;

#nullable enable
namespace PRIRORA.USBTiles.Broadcast
{
    /// <summary>
    /// Class for driving the COMP LED.
    /// </summary>
    public sealed class CompLedMeterDriver : SingleLedTileMeterDriver
    {
        public CompLedMeterDriver(RgbLed rgbLed)
            : base(rgbLed)
        {
            DeEsserMode = false;
        }

        /// <summary>
        /// The named colours are converted to Rgb once, when the class loads, so that their
        /// channels can be scaled and blended.
        /// </summary>
        private static readonly Rgb deEsserLedColour = RgbLedColours.ToTileRgb(LedColourType.Yellow);

        private static readonly Rgb thresholdLedColour =
            RgbLedColours.ToTileRgb(LedColourType.Red);

        private static readonly Rgb flipLedColour = RgbLedColours.ToTileRgb(LedColourType.Green);

        private static readonly Rgb rangeLedColour = RgbLedColours.ToTileRgb(LedColourType.Orange);

        /// <summary>
        /// A mode change has no visible effect until the next SendLevel call.
        /// </summary>
        private bool m_deEsserMode;

        /// <summary>
        /// Gets or sets the flag for whether to act as a DeEsser meter
        /// </summary>
        internal bool DeEsserMode
        {
            get { return m_deEsserMode; }
            set { m_deEsserMode = value; }
        }

        protected override void ApplyStandardLedColour()
        {
        }

        public override void SendLevel(double level)
        {
            m_rgbLed.LedStatus = LedStatus.On;
            if (DeEsserMode)
            {
                // For example, -9 gives a numerator of 9 and a scale of 0.5, which halves each
                // yellow channel. A level of -18 or below gives full yellow, and 0 or above gives
                // black.
                double correctedLevel = Math.Max(-18.0, Math.Min(level, 0.0)); // clamp

                double numerator = correctedLevel - -18.0;
                double scale = 1.0 - (numerator / 18.0);

                Rgb scaledAmber = new Rgb(
                    (byte)(deEsserLedColour.Red * scale),
                    (byte)(deEsserLedColour.Green * scale),
                    (byte)(deEsserLedColour.Blue * scale));

                m_rgbLed.SetMainCustomRgb(scaledAmber);
            }
            else
            {
                double correctedLevel = Math.Max(-18.0, Math.Min(level, 0.0)); // clamp

                // After the clamp this branch is reached only at exactly -18, so any input at or
                // below -18 shows solid red.
                if (correctedLevel <= -18.0)
                {
                    m_rgbLed.SetMainCustomRgb(thresholdLedColour);
                }
                else if (correctedLevel < -12.0)
                {
                    // For example, -15 gives 3/6, so frac is 0.5 and each channel lies halfway
                    // from red to orange. The byte cast truncates the fraction.
                    double numerator = correctedLevel - -18.0;
                    double denominator = -12.0 - -18.0;
                    double frac = numerator / denominator;


                    Rgb blend = new Rgb(
                        (byte)(thresholdLedColour.Red + ((rangeLedColour.Red - thresholdLedColour.Red) * frac)),
                        (byte)(thresholdLedColour.Green + ((rangeLedColour.Green - thresholdLedColour.Green) * frac)),
                        (byte)(thresholdLedColour.Blue + ((rangeLedColour.Blue - thresholdLedColour.Blue) * frac)));

                    m_rgbLed.SetMainCustomRgb(blend);
                }
                else if (correctedLevel < -6.0)
                {
                    // A level of -12 gives frac 0, which is pure orange; levels near -6 approach
                    // green.
                    double numerator = correctedLevel - -12.0;
                    double denominator = -6.0 - -12.0;
                    double frac = numerator / denominator;

                    Rgb blend = new Rgb(
                        (byte)(rangeLedColour.Red + ((flipLedColour.Red - rangeLedColour.Red) * frac)),
                        (byte)(rangeLedColour.Green + ((flipLedColour.Green - rangeLedColour.Green) * frac)),
                        (byte)(rangeLedColour.Blue + ((flipLedColour.Blue - rangeLedColour.Blue) * frac)));

                    m_rgbLed.SetMainCustomRgb(blend);
                }
                else
                {
                    // For example, -3 gives a scale of 0.5, so green is at half brightness. At 0
                    // or above the LED stays on but shows black.
                    double numerator = correctedLevel - -6.0;
                    double scale = 1.0 - (numerator / 6.0);

                    Rgb scaledFlipColour = new Rgb(
                        (byte)(flipLedColour.Red * scale),
                        (byte)(flipLedColour.Green * scale),
                        (byte)(flipLedColour.Blue * scale));

                    m_rgbLed.SetMainCustomRgb(scaledFlipColour);
                }
            }
        }
    }
}
