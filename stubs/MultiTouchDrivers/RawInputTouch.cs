// Stand-in for the multi-touch driver that reads the console screens' touch digitizers through raw input (a device
// driver; no touch hardware exists here). It keeps the inactivity reset its owner hands in, and no digitizer ever
// reports a touch, so the reset is never called.
using System;

namespace PRIRORA.MultiTouchDrivers
{
    public class RawInputTouch : IDisposable
    {
        private Action m_onTouch;

        /// <param name="onTouch">Called on each touch (the hibernation inactivity reset); may be null.</param>
        public RawInputTouch(Action onTouch)
        {
            m_onTouch = onTouch;
        }

        public void Dispose()
        {
            m_onTouch = null;
        }
    }
}
