/*
 * MEF part exported as IProvidesSyncSourceAvailability for the Blacklight sync source. The
 * container creates a single shared instance through the private importing constructor and
 * supplies the driver manager and global controller. Availability is answered by a sync-sources
 * monitor built over the primary port drivers.
 */
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.Blacklight;
using PRIRORA.Blacklight.GenericControl;
using PRIRORA.CmdInterp;
using PRIRORA.ConsoleIO;
using PRIRORA.NetworkTypes;

namespace Blacklight.GenericControl
{
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof(IProvidesSyncSourceAvailability))]
	internal sealed class BlacklightSyncSourceAvailabilityProvider : IProvidesSyncSourceAvailability
	{
		private readonly BlacklightSyncSourcesMonitor syncSourcesMonitor;

		[ImportingConstructor]
		private BlacklightSyncSourceAvailabilityProvider(BlacklightPortDriversManager blacklightPortDriversManager,
			GlobalBlacklightController globalBlacklightController)
		{
			// OfType keeps only primary drivers, so secondary ports never feed the monitor.
			var primaryBlacklightPortModesProviders = blacklightPortDriversManager.AllBlacklightPortDrivers
				.OfType<PrimaryBlacklightPortDriver>()
				.ToArray();
			syncSourcesMonitor = new BlacklightSyncSourcesMonitor(primaryBlacklightPortModesProviders);
		}

		public SyncSource SyncSource => SyncSource.Blacklight;

		/// <summary>
		/// The monitor object itself serves as the resource availability.
		/// </summary>
		public PRIRORA.BulkIO.IProvidesResourceAvailability<int> ResourceAvailability => syncSourcesMonitor;
	}
}
