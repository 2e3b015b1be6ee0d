using System.Diagnostics;
using PRIRORA.SystemStartSequencerClientLib;

namespace PRIRORA.FrontPanel.Shared
{
    /// <summary>
    /// Ends a console application so that it starts again (the setup menu's surface page, 151, restarts the
    /// applications it lists): an application that the system start sequencer runs is restarted by it under its
    /// sequencer id; any other is ended by its process name.
    /// </summary>
    public static class ProcessKiller
    {
        public static void KillProcess(string sssId, string processName)
        {
            if (SystemStartSequencerClient.IsStartedUsingSss)
            {
                SystemStartSequencerClient.Instance.RequestRestart(sssId, "Restarted from the setup menu");
                return;
            }

            foreach (Process process in Process.GetProcessesByName(processName))
            {
                using (process)
                {
                    process.Kill();
                }
            }
        }
    }
}
