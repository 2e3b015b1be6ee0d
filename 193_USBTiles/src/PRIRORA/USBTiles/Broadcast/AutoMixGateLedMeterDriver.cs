/*
 * Drives one tile LED as an on/off automix gate indicator: the constructor sets its main colour to
 * green once, and each level update only switches the LED on or off.
 */
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;

#nullable enable
namespace PRIRORA.USBTiles.Broadcast
{
    /// <summary>
    /// Class for driving the single Automix Gate LED.
    /// </summary>
    public sealed class AutoMixGateLedMeterDriver : SingleLedTileMeterDriver
    {
        public AutoMixGateLedMeterDriver(RgbLed rgbLed)
            : base(rgbLed)
        {
            ApplyStandardLedColour();
        }

        private static readonly LedColourType gateLedColour = LedColourType.Green;

        protected override void ApplyStandardLedColour()
        {
            m_rgbLed.MainColour = gateLedColour;
        }

        public override void SendLevel(double level)
        {
            // Zero counts as open, so 0.0 lights the LED while -0.1 turns it off.
            if (level >= 0.0)
            {
                m_rgbLed.LedStatus = LedStatus.On;
            }
            else
            {
                m_rgbLed.LedStatus = LedStatus.Off;
            }
        }
    }
}
