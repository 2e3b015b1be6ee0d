/*
 * Pairs a sync source with a provider of its int resource availability.
 */
using PRIRORA.BulkIO;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ConsoleIO {
    public interface IProvidesSyncSourceAvailability {
        SyncSource SyncSource { get; }
        IProvidesResourceAvailability<int> ResourceAvailability { get; }
    }
}
