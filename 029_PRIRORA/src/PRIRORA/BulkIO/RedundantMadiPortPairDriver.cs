namespace PRIRORA.BulkIO
{
    using System;
    using System.Linq;
    using IODevice;
    using NetworkTypes.IODevice;
    using NetworkTypes.Redundancy;

    /// <summary>
    /// A main MADI port and the backup port next to it on the same card. While their redundancy is
    /// enabled the pair reports how many of its two ports still have signal lock.
    /// </summary>
    public sealed class RedundantMadiPortPairDriver
    {
        private readonly int index;
        private readonly MainDspCorePrimaryMadiPortDriver mainPort;
        private readonly MainDspCorePrimaryMadiPortDriver backupPort;
        private RedundantResourcesStatus status;

        private RedundantMadiPortPairDriver(int index, MainDspCorePrimaryMadiPortDriver mainPort, MainDspCorePrimaryMadiPortDriver backupPort)
        {
            this.index = index;
            this.mainPort = mainPort;
            this.backupPort = backupPort;
            this.status = this.DetermineStatus();

            foreach (var port in new[] { mainPort, backupPort })
            {
                port.LockStatusChanged += this.HandlePortChanged;
                port.RedundancyChanged += this.HandlePortChanged;
            }

            // The main port's devices take the pair's status into their network status.
            mainPort.DevicesHost.RedundantMadiPortPairDriver = this;
        }

        /// <summary>
        /// Zero-based index of the pair on its card.
        /// </summary>
        public int Index
        {
            get { return this.index; }
        }

        public RedundantResourcesStatus Status
        {
            get { return this.status; }
        }

        /// <summary>
        /// Whether the hardware reports the pair's redundancy as active.
        /// </summary>
        public bool RedundancyIsActive
        {
            get { return this.mainPort.Redundancy.RedundancyStatus.IsActive(); }
        }

        /// <summary>
        /// Raised when the status, or the redundancy of either port, changes.
        /// </summary>
        public event EventHandler StatusChanged;

        /// <summary>
        /// Pairs the ports in order: the first with the second, the third with the fourth, and so on.
        /// </summary>
        public static RedundantMadiPortPairDriver[] Build(MainDspCorePrimaryMadiPortDriver[] ports)
        {
            return Enumerable.Range(0, ports.Length / 2)
                .Select(pairIndex => new RedundantMadiPortPairDriver(pairIndex, ports[2 * pairIndex], ports[(2 * pairIndex) + 1]))
                .ToArray();
        }

        /// <summary>
        /// Without redundancy the main port works alone and the pair counts as Ok; with it, the
        /// pair is degraded when one port has lost lock and faulty when both have.
        /// </summary>
        private RedundantResourcesStatus DetermineStatus()
        {
            if (!this.mainPort.Redundancy.IsEnabled)
            {
                return RedundantResourcesStatus.Ok;
            }

            var lockedPorts = new[] { this.mainPort, this.backupPort }.Count(port => port.LockStatus == PortLock.Locked);
            switch (lockedPorts)
            {
                case 2:
                    return RedundantResourcesStatus.Ok;
                case 1:
                    return RedundantResourcesStatus.Degraded;
                default:
                    return RedundantResourcesStatus.Faulty;
            }
        }

        private void HandlePortChanged(object sender, EventArgs args)
        {
            this.status = this.DetermineStatus();

            this.mainPort.UpdateRedundancyResourcesStatus(this.status);
            this.backupPort.UpdateRedundancyResourcesStatus(this.status);

            this.StatusChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
