/*
 * Shows a gate level on one LED as red, rose or green, with the rule chosen by the Style passed to
 * the constructor. Drawmer clamps the level to the range -80 to 0 and splits it by fraction.
 * CSeries compares the raw, unclamped level against two thresholds that are computed once. Both
 * styles switch the LED on; ApplyStandardLedColour does nothing.
 */
using System;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;

#nullable enable
namespace PRIRORA.USBTiles.Broadcast
{
    /// <summary>
    /// Class for driving the single Gate LED.
    /// </summary>
    public sealed class GateLedMeterDriver : SingleLedTileMeterDriver
    {
        public enum Style
        {
            /// <summary>
            /// Three colours spread across 80 dB of range.
            /// </summary>
            Drawmer,

            /// <summary>
            /// Three colours split at two fixed level thresholds.
            /// </summary>
            CSeries
        }

        private readonly Style m_style;

        public GateLedMeterDriver(
            RgbLed rgbLed,
            Style style)
            : base(rgbLed)
        {
            m_style = style;
        }

        /// <summary>
        /// This works out to 10·log10(2), about 3.01. The upper threshold works out to
        /// 10·log10(12), about 10.79.
        /// </summary>
        private static readonly double lowerThreshold = 10.0 * (Math.Log10(1.0) + Math.Log10(2.0));

        private static readonly double upperThreshold = 10.0 * (Math.Log10(3.0) + Math.Log10(4.0));

        private static readonly LedColourType highLevelColour = LedColourType.Green;

        private static readonly LedColourType midLevelColour = LedColourType.Rose;

        private static readonly LedColourType lowLevelColour = LedColourType.Red;

        protected override void ApplyStandardLedColour()
        {
        }

        public override void SendLevel(double level)
        {
            // A Style value that is neither member leaves the LED unchanged.
            if (m_style == Style.Drawmer)
            {
                m_rgbLed.LedStatus = LedStatus.On;

                // For example, -50 shifts to 30 and gives a frac of 0.375, which is rose. The
                // splits at 0.28 and 0.71 correspond to levels of -57.6 and -23.2.
                double grn = Math.Max(-80D, Math.Min(level, 0.0));
                double levelShifted = grn - -80D;
                double frac = levelShifted / 80.0;

                if (frac < 0.28)
                {
                    m_rgbLed.MainColour = lowLevelColour;
                }
                else if (frac < 0.71)
                {
                    m_rgbLed.MainColour = midLevelColour;
                }
                else
                {
                    m_rgbLed.MainColour = highLevelColour;
                }
            }
            else if (m_style == Style.CSeries)
            {
                m_rgbLed.LedStatus = LedStatus.On;

                // A level exactly equal to a threshold takes that threshold's colour: the lower
                // one gives red and the upper one gives green.
                if (level <= lowerThreshold)
                {
                    m_rgbLed.MainColour = lowLevelColour;
                }
                else if (level >= upperThreshold)
                {
                    m_rgbLed.MainColour = highLevelColour;
                }
                else
                {
                    m_rgbLed.MainColour = midLevelColour;
                }
            }
        }
    }
}
