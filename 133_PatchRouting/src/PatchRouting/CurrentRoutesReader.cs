using System;
using System.Collections.Generic;
using System.Linq;
namespace PatchRouting
{
	/// <summary>
	/// Object that generates a list of Patch Loaders based on the output parameters
	/// of the given Routing Engine
	/// </summary>
	internal class CurrentRoutesReader
	{
		#region Fields
		private readonly PatchRouteTranslator m_importer;
		#endregion
		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public CurrentRoutesReader(PatchRouteTranslator importer)
		{
			m_importer = importer;
		}
		#endregion
		#region Method
		/// <summary>
		/// Builds the list of Patch Loader objects based on the routing patches
		/// </summary>
		/// <returns>The list of PatchLoader objects</returns>
		public IEnumerable<PatchLoader> BuildPatchLoaders()
		{
			// Each domain is paired with its first route, or null when it has none, before being
			// handed to the translator.
			return m_importer.ToPatchLoaders(RoutingDomains.GetIoDomains().ToDictionary(d => d, GetFirstRoute));
		}
		#endregion
		private PRIRORA.RoutingEngine.Route GetFirstRoute(PRIRORA.IONet.Domains.Domain domain)
		{
			// Only the first route to or from the domain is exported; any further routes are
			// ignored.
			return PRIRORA.RoutingEngine.RouteDatabase.Instance.GetRoutesToOrFrom(domain.Address).FirstOrDefault();
		}

		#region Constants
		/// <summary>
		/// File Name of the Connections .csv File
		/// </summary>
		public const string PatchImportFileName = "Patching.csv";
		#endregion
	}
}
