using PRIRORA.IONet;
using PRIRORA.IONet.CoreComponents;
using PRIRORA.IONet.Domains;
using PRIRORA.RoutingEngine.IO;
using System;

namespace PRIRORA.MidiIO
{
    /// <summary>
    ///     Singleton class for all related MIDI inputs and outputs
    /// </summary>
    public class MidiIoRegistry : RoutableIORegistry<IMidiSource, IMidiDest>
    {
        /// <summary>
        /// Lazy makes sure only one registry is ever built, even when first accessed from several
        /// threads at once.
        /// </summary>
        private static readonly Lazy<MidiIoRegistry> CmInstance = new Lazy<MidiIoRegistry>(() => new MidiIoRegistry());

        private readonly Registry<IMidiSource> m_sources;

        private readonly Registry<IMidiDest> m_outputs;

        
        /// <summary>
        /// Both registries share the domains manager taken from CoreComponentsImporter at
        /// construction time.
        /// </summary>
        internal MidiIoRegistry() : base(Signals.Midi)
        {
            DomainsManager domainsManager = CoreComponentsImporter.DomainsManager;
            m_sources = new Registry<IMidiSource>(domainsManager);
            m_outputs = new Registry<IMidiDest>(domainsManager);
        }

        /// <summary>
        ///     Access and create if necessary the instance of this singleton class
        /// </summary>
        public static MidiIoRegistry Instance => CmInstance.Value;

        /// <inheritdoc />
        public override Registry<IMidiSource> Sources => m_sources;

        /// <summary>
        /// Destinations for MIDI, held in the registry of outputs.
        /// </summary>
        public override Registry<IMidiDest> Dests => m_outputs;
    }
}
