/*
 * Runs one background thread that raises Event with two blink states taken from the system tick
 * count, so every subscriber blinks in step. The thread starts in the constructor and runs until
 * shutdown begins.
 */
using System;
using System.Threading;

using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.DisplayUtils
{
    public class FlashDataEventArgs : EventArgs
    {
        public bool FastFlashOn { get; set; }
        public bool FlashOn { get; set; }
    }

    public class FlashThread : Singleton<FlashThread>
    {
        public FlashThread()
        {
            var thread = new Thread(NavigateConfig)
            {
                IsBackground = true,
                Name = "LEDFlashThread"
            };
            thread.Start();
            ThreadManager.Add(thread);
        }

        public event EventHandler<FlashDataEventArgs> Event;

        static readonly SeverityTraceSource traceSource = new SeverityTraceSource("FlashThread");

        /// <summary>
        /// A single args object is reused and overwritten on every tick.
        /// </summary>
        readonly FlashDataEventArgs eventArg = new FlashDataEventArgs();

        void NavigateConfig()
        {
            // Register with thread manager
            ThreadManager.Add();

            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                // The mask clears the sign bit once TickCount wraps, which yields a 0–7 step that
                // advances every 150 ms. Bit 0 gives the fast blink with a 300 ms period, and bit
                // 2 gives the slow blink with a 1200 ms period. For example, 1000 ms gives step 6:
                // fast off, slow on.
                var flashState = ((Environment.TickCount & int.MaxValue) / 150) % 8;
                // Copied to a local so an unsubscribe between the null check and the call cannot
                // leave a null delegate.
                var eH = Event;
                if (eH != null)
                {
                    eventArg.FastFlashOn = (flashState & 1) != 0;
                    eventArg.FlashOn = (flashState & 4) != 0;
                    eH.Invoke(this, eventArg);
                }

                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Flashing {0}", flashState);

                var tick = (Environment.TickCount & int.MaxValue) % 150;
                // Wakes 75 ms into the next 150 ms slot; for example, tick 100 sleeps 125 ms.
                Thread.Sleep(150 - tick + 75);
            }
        }
    }
}
