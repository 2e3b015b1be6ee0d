/*
 * Abstract base that implements the local host environment interface explicitly. Both members can
 * only be reached through that interface, and reading either one throws NotSupportedException.
 */
using System;
using PRIRORA.IONet;

namespace IODevice
{
    internal abstract class UnsupportedLocalHostEnvironment :
        PRIRORA.IODevice.ISpecifiesLocalHostEnvironment
    {
        protected UnsupportedLocalHostEnvironment()
        {
        }
        HostID PRIRORA.IODevice.ISpecifiesLocalHostEnvironment.LocalHostId { get { throw new NotSupportedException(); } }

        PRIRORA.IODevice.SampleRateStatus PRIRORA.IODevice.ISpecifiesLocalHostEnvironment.SampleRateStatus
        {
            get { throw new NotSupportedException(); }
        }
    }
}
