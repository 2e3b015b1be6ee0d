/*
 * Immutable event data carrying one timeout in milliseconds, set at construction.
 */
using System;

namespace PRIRORA.DanteDotNet
{
    public class RuntimeRequestEventArgs : EventArgs
    {
        private readonly uint timeoutMs;

        public RuntimeRequestEventArgs(uint timeoutMs)
        {
            this.timeoutMs = timeoutMs;
        }

        public uint TimeoutMs => timeoutMs;
    }
}
