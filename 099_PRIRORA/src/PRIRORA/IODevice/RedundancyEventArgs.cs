/*
 * Event arguments carrying one Redundancy value, set in the constructor and read-only to callers.
 */
using System;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.IODevice
{
    public class RedundancyEventArgs : EventArgs
    {
        private Redundancy m_redundancy;

        public RedundancyEventArgs(Redundancy redundancy)
        {
            Redundancy = redundancy;
        }

        public Redundancy Redundancy { get => m_redundancy; private set => m_redundancy = value; }
    }
}
