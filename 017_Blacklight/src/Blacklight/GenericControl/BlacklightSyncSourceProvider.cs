/*
 * Exposes the Blacklight sync source to the composition container as one shared part. Its
 * availability is reported through a monitor built once over the primary port drivers. The
 * constructor filters all known port drivers down to the primary ones and hands that array, taken
 * at construction, to the monitor.
 */
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.Blacklight;
using PRIRORA.Blacklight.GenericControl;
using PRIRORA.BulkIO;
using PRIRORA.ConsoleIO;
using PRIRORA.NetworkTypes;

namespace Blacklight.GenericControl
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IProvidesSyncSourceAvailability))]
    internal sealed class BlacklightSyncSourceProvider : IProvidesSyncSourceAvailability
    {
        [ImportingConstructor]
        private BlacklightSyncSourceProvider(BlacklightPortDriversManager blacklightPortDrivers, GlobalBlacklightController globalBlacklightController)
        {
            // OfType drops every driver that is not a PrimaryBlacklightPortDriver, and ToArray
            // fixes the set passed to the monitor.
            var primaryBlacklightPortDrivers = blacklightPortDrivers.AllBlacklightPortDrivers.OfType<PrimaryBlacklightPortDriver>().ToArray();
            _blacklightPortDriversSyncSourcesMonitor = new BlacklightSyncSourcesMonitor(primaryBlacklightPortDrivers);
        }

        public SyncSource SyncSource
        {
            get
            {
                // Always the same value, whatever the port drivers are doing.
                return SyncSource.Blacklight;
            }
        }

        public IProvidesResourceAvailability<int> ResourceAvailability
        {
            get
            {
                return _blacklightPortDriversSyncSourcesMonitor;
            }
        }

        private readonly BlacklightSyncSourcesMonitor _blacklightPortDriversSyncSourcesMonitor;
    }
}
