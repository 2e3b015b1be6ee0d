namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     The process's mouse and touch settings: how long a press must be held, in milliseconds, to count as a
    ///     press and hold. The GUI programs set it from the "PressHoldDuration" assigner function.
    /// </summary>
    public static class MouseTouchSettings
    {
        private static volatile int s_pressHoldDuration = 500;

        public static int PressHoldDuration => s_pressHoldDuration;

        public static void SetPressHoldDuration(int milliseconds)
        {
            s_pressHoldDuration = milliseconds;
        }
    }
}
