/*
 * Tracks a restore-attempt count per server name and raises ActiveRestoreChanged when the state
 * "some server has a count above zero" flips. Counts change only for names already registered with
 * AddServer. Increments and resets of unknown names are ignored, and GetRestoreCount returns 0 for
 * them.
 */
namespace Project
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;

    class ServerConnections
    {
        public const int MaxRestoreAttempts = 3;
        private readonly Dictionary<string, int> restoreCounts = new Dictionary<string, int>();
        private bool activeRestoreInProgress;
        public ServerConnections()
        {
        }

        public bool ActiveRestoreInProgress
        {
            get
            {
                return this.activeRestoreInProgress;
            }
            private set
            {
                this.activeRestoreInProgress = value;
            }
        }
        public event EventHandler ActiveRestoreChanged;
        public void AddServer(string serverName)
        {
            if (!this.restoreCounts.ContainsKey(serverName))
            {
                this.restoreCounts[serverName] = 0;
            }
            else
            {
                // Re-adding a known name resets its count through ResetRestoreCount, which can
                // raise the event. A new name starts at 0 without touching the flag.
                this.ResetRestoreCount(serverName);
            }
        }
        public bool HasServer(string serverName)
        {
            return this.restoreCounts.ContainsKey(serverName);
        }
        public void IncrementRestoreCount(string serverName)
        {
            if (this.restoreCounts.ContainsKey(serverName))
            {
                this.restoreCounts[serverName] += 1;
                this.UpdateActiveRestore();
            }
        }
        public void ResetRestoreCount(string serverName)
        {
            if (this.restoreCounts.ContainsKey(serverName))
            {
                this.restoreCounts[serverName] = 0;
                this.UpdateActiveRestore();
            }
        }
        public int GetRestoreCount(string serverName)
        {
            return this.restoreCounts.ContainsKey(serverName) ? this.restoreCounts[serverName] : 0;
        }
        private void UpdateActiveRestore()
        {
            // Example: counts {A:1, B:0} give true. Resetting A makes all counts zero, so the flag
            // flips to false and the event fires once. Further increments of A while it is already
            // above zero leave the flag true and raise nothing.
            var active = this.restoreCounts.Values.Any(i => i > 0);
            if (active != this.ActiveRestoreInProgress)
            {
                this.ActiveRestoreInProgress = active;
                this.ActiveRestoreChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
