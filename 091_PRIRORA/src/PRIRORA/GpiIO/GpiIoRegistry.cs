/*
 * Holds the process-wide registries of GPI sources and GPI destinations used for routing. They are
 * exposed through a lazily created shared instance. The constructor tags the base with the GPI
 * signal kind and builds both registries on the one domains manager from CoreComponentsImporter.
 */
using System;
using PRIRORA.IONet;
using PRIRORA.IONet.CoreComponents;
using PRIRORA.IONet.Domains;
using PRIRORA.RoutingEngine.IO;

namespace PRIRORA.GpiIO
{
	public class GpiIoRegistry: RoutableIORegistry<IGpiSource, IGpiDest>
	{
		public GpiIoRegistry()
            : base(Signals.Gpi)
		{
			var domainsManager = CoreComponentsImporter.DomainsManager;
			_globalIOGpiToGpiSources = new Registry<IGpiSource>(domainsManager);
			_globalIOGpiToGpiDestinations = new Registry<IGpiDest>(domainsManager);
		}

		/// <summary>
		/// Lazy in its default mode runs the factory once, even if several threads read Instance at
		/// the same time.
		/// </summary>
		private static readonly Lazy<GpiIoRegistry> _instance = new Lazy<GpiIoRegistry>(() => new GpiIoRegistry());

        public static GpiIoRegistry Instance => _instance.Value;

        public override Registry<IGpiSource> Sources => _globalIOGpiToGpiSources;

	    public override Registry<IGpiDest> Dests => _globalIOGpiToGpiDestinations;

	    readonly Registry<IGpiSource> _globalIOGpiToGpiSources;
		readonly Registry<IGpiDest> _globalIOGpiToGpiDestinations;
	}
}
