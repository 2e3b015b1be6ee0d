using System;
using System.Threading;
using PRIRORA.UtilsLib;

namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// Waits, for a limited time, while the console configuration is in progress
    /// </summary>
    public class ConsoleConfigWaitWorkElement : WorkElement
    {
        private int maxWaitSeconds = 300;

        public ConsoleConfigWaitWorkElement(int jobId, string description, ThreadPriority? priority = null)
            : base(jobId, description, priority)
        {
        }

        protected override void DoTheWork()
        {
            // Polls once a second and stops when configuration finishes or after maxWaitSeconds
            // polls (about 300 seconds); a timeout is not reported.
            for (int seconds = 0; Singleton<Project>.Instance.Server.ConfigMonitor.ConsoleConfigInProgress && seconds < this.maxWaitSeconds; seconds++)
            {
                Thread.Sleep(TimeSpan.FromSeconds(1));
            }
        }
    }
}
