/*
 * Abstract contract for tile meter drivers: turning off, sending a level with optional peak and
 * overload, lighting a test fraction, and an optional test colour that does nothing unless
 * overridden.
 */
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.DeviceManagement
{
    public abstract class TileMeterDriver
    {
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(TileMeterDriver));
        public abstract void TurnOff();
        public abstract void SendLevel(double level);
        public abstract void SendLevel(double level, double peakLevel, bool overload);
        public abstract void DisplayTestModeFraction(double fractionLit);
        public virtual void DisplayTestColour(LedColourType ledColour) { }
    }
}
