using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioServer.CentreSectionLib
{
    /// <summary>
    /// The audio server's centre section: the server-wide functions its start-up makes (the DSP engine's connection
    /// permission among them). It is fully created once the start-up has ended; what needs its functions waits until
    /// then.
    /// </summary>
    public static class CentreSection
    {
        private static readonly object s_lock = new object();
        private static EventHandler s_waitingHandlers;

        static CentreSection()
        {
            LifetimeManagement.OnEndInit += OnEndInit;
        }

        /// <summary>
        /// Calls the handler once the centre section is fully created: at the end of the start-up when called during
        /// it, else at once.
        /// </summary>
        public static void CallWhenCentreSectionFullyCreated(EventHandler handler)
        {
            lock (s_lock)
            {
                if (LifetimeManagement.ApplicationIsInitialising)
                {
                    s_waitingHandlers += handler;
                    return;
                }
            }
            handler(null, EventArgs.Empty);
        }

        private static void OnEndInit(object sender, EventArgs e)
        {
            EventHandler handlers;
            lock (s_lock)
            {
                handlers = s_waitingHandlers;
                s_waitingHandlers = null;
            }
            handlers?.Invoke(null, EventArgs.Empty);
        }
    }
}
