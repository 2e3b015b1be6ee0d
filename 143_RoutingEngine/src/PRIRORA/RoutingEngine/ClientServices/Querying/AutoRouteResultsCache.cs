using PRIRORA.Routing.Remote.Querying;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.RoutingEngine.ClientServices.Querying
{
	/// <summary>
	/// Enumeration of in-memory Auto-Routes.
	/// </summary>
	internal sealed class AutoRouteResultsCache : IEnumerable<AutoRoute>
	{
		private static ulong _nextId;

		private AutoRoute[] _autoRoutes;

		private readonly ulong _id;
		private readonly AutoRoutablesQuery _query;

		public AutoRouteResultsCache(AutoRoutablesQuery query)
		{
			PriroraAssert.Assert(query != null, "query != null");

			// Ids come from a static counter with no lock, so caches created at the same moment on
			// different threads may get the same id.
			_id = _nextId++;
			_query = query;
		}

		public void Run()
		{
			// Until Run completes, _autoRoutes is null and enumerating throws.
			_autoRoutes = Query.Run().ToArray();
		}

		public ulong Id { get { return _id; } }

		private AutoRoutablesQuery Query { get { return _query; } }

		public IEnumerator<AutoRoute> GetEnumerator()
		{
			// This makes a copy of _autoRoutes, therefore there is no danger that the enumerator
			// will start returning items from a new array if another thread accesses Run().
			foreach (AutoRoute autoRoute in _autoRoutes)
			{
				yield return autoRoute;
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
