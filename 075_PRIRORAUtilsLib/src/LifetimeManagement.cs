using System;

namespace PRIRORA.UtilsLib
{
    public enum ShutdownSource
    {
        Sss,
        MicrosoftWindowsOS
    }

    /// <summary>
    ///     The process's lifetime state: initialising, then running, then shutting down; the program's start and
    ///     stop inform it, and the rest of the process reads it or listens to its events.
    /// </summary>
    public static class LifetimeManagement
    {
        public static event EventHandler OnEndInit;

        public static event EventHandler OnBeginShutDown;

        public static event EventHandler OnShutDown;

        public static ProgressCombiner OnBeginShutDownProgressCombiner { get; } = new ProgressCombiner();

        public static bool ApplicationIsInitialising { get; private set; }

        public static bool ApplicationHasBegunShuttingDown { get; private set; }

        public static bool ApplicationIsShuttingDown { get; private set; }

        public static void InformBeginInit() => ApplicationIsInitialising = true;

        public static void InformEndInit()
        {
            ApplicationIsInitialising = false;
            OnEndInit?.Invoke(null, EventArgs.Empty);
        }

        public static void InformBeginShuttingDown(ShutdownSource source)
        {
            if (ApplicationHasBegunShuttingDown)
                return;
            ApplicationHasBegunShuttingDown = true;
            OnBeginShutDown?.Invoke(null, EventArgs.Empty);
        }

        public static void InformShuttingDown(ShutdownSource source)
        {
            if (ApplicationIsShuttingDown)
                return;
            ApplicationHasBegunShuttingDown = true;
            ApplicationIsShuttingDown = true;
            OnShutDown?.Invoke(null, EventArgs.Empty);
        }
    }
}
