/*
 * Status tracking for a device: the status can be invalidated or revalidated, query attempts are
 * counted, and StatusChanged is raised.
 */
using System;

namespace PRIRORA.DanteDotNet.Routing
{
    public interface IDeviceStatusHandler : IDisposable
    {
        void InvalidateStatus();

        void ValidateStatus();

        int StatusQueryAttempts { get; }

        bool HasReceivedStatus { get; }

        event EventHandler StatusChanged;
    }
}
