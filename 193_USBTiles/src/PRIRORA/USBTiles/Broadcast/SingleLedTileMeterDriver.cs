/*
 * Base for meter drivers that light one RGB LED. It holds the LED, reports one segment to
 * segmented-meter callers, and implements the off, test and three-argument level calls on top of
 * subclass hooks. Peak and overload are dropped, and only the level reaches the subclass's
 * one-argument SendLevel. A Default test colour defers to the subclass's ApplyStandardLedColour.
 */
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;

#nullable enable
namespace PRIRORA.USBTiles.Broadcast
{
    public abstract class SingleLedTileMeterDriver
        : TileMeterDriver
        , IDrivesSegmentedMeter
    {
        protected readonly RgbLed m_rgbLed;
        protected abstract void ApplyStandardLedColour();

        protected SingleLedTileMeterDriver(
            RgbLed rgbLed)
        {
            m_rgbLed = rgbLed;
        }

        int IDrivesSegmentedMeter.NumSegments
            => 1;

        public override void TurnOff()
        {
            m_rgbLed.LedStatus = LedStatus.Off;
        }

        public override void DisplayTestModeFraction(double fractionLit)
        {
            // Only a fraction above one half lights the LED, so exactly 0.5 leaves it off.
            if (fractionLit > 0.5)
            {
                m_rgbLed.LedStatus = LedStatus.On;
            }
            else
            {
                m_rgbLed.LedStatus = LedStatus.Off;
            }
        }

        public override void DisplayTestColour(LedColourType ledColour)
        {
            if (ledColour != LedColourType.Default)
            {
                m_rgbLed.MainColour = ledColour;
            }
            else
            {
                ApplyStandardLedColour();
            }
        }

        public override void SendLevel(double level, double peakLevel, bool overload)
        {
            SendLevel(level);
        }
    }
}
