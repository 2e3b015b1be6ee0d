using System.ComponentModel.Composition;
using PRIRORA.ConsoleIO;
using PRIRORA.NetworkTypes;
using PRIRORA.BulkIO;


namespace BroadcastAudioServer
{
    /// <summary>
    /// Provides console sync source availability from the end station ports installed. Tagged as an
    /// export and in a shared part creation policy so that this MEF instance serves as the chosen
    /// export (<see cref="IProvidesSyncSourceAvailability"/>) for the program (even if modules add their own
    /// exports that provide the same contracts).
    /// </summary>
    [Export(typeof(IProvidesSyncSourceAvailability))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ConsoleSyncSourceProvider : IProvidesSyncSourceAvailability
    {
        /// <summary>
        /// Created once per instance; the shared creation policy means the program holds one of
        /// these.
        /// </summary>
        private readonly ConsoleSyncResourceAvailability provisionSyncResources;

        [ImportingConstructor]
        private ConsoleSyncSourceProvider()
        {                        
            provisionSyncResources = new ConsoleSyncResourceAvailability();
        }

        /// <summary>
        /// The sync source that the console can provide.
        /// </summary>
        public SyncSource SyncSource
        {
            // Only network audio is offered as a sync source.
            get { return SyncSource.Dante; }
        }

        /// <summary>
        /// The sync source's available resources.
        /// </summary>
        public IProvidesResourceAvailability<int> ResourceAvailability
        {
            get
            {
                // The same object is returned on every call, so subscribers to its events stay
                // attached.
                return provisionSyncResources;
            }
        }
    }
}
