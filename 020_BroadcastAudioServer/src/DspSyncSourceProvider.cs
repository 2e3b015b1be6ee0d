using System.ComponentModel.Composition;
using PRIRORA.BulkIO;
using PRIRORA.ConsoleIO;
using PRIRORA.NetworkTypes;

namespace BroadcastAudioServer
{
    /// <summary>
    /// Provides any available DSP cores.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IProvidesSyncSourceAvailability))]
    internal sealed class DspSyncSourceProvider : IProvidesSyncSourceAvailability
    {
        /// <summary>
        /// The wrapper resource availability provider.
        /// </summary>
        private readonly DspCoreResourceProvider resourceProvider;

        /// <summary>
        /// MEF calls this private constructor because of the attribute; with a Shared policy one
        /// instance serves every importer.
        /// </summary>
        [ImportingConstructor]
        private DspSyncSourceProvider()
        {
            // The provider raises its availability event inside its constructor, before anyone can
            // subscribe, so no listener sees that first raise.
            resourceProvider = new DspCoreResourceProvider();
        }

        /// <summary>
        /// Gets which sources of sync this module provides.
        /// </summary>
        public SyncSource SyncSource
        {
            // This module only ever offers DSP as a sync source.
            get { return SyncSource.Dsp; }
        }

        /// <summary>
        /// Gets when resources required for this type of sync become available.
        /// </summary>
        public IProvidesResourceAvailability<int> ResourceAvailability
        {
            get { return resourceProvider; }
        }
    }
}
