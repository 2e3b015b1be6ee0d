/*
 * Turns a sequence of routes into numbered text lines for diagnostics, after asserting that the
 * sequence and every route in it are non-null.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.Diagnostics
{
	public static class RouteEnumerableExtensions
	{
		public static IEnumerable<string> BuildDiagnosticStrings(this IEnumerable<Route> routes)
		{
			PriroraAssert.Assert(routes != null);
			PriroraAssert.Assert(PriroraAssert.ForAll(routes, static route => route != null));

			// Numbering is zero-based, so the first route reads "0: ...". The Select calls are
			// deferred, so routes is enumerated again only when the result is consumed.
			return routes.Select(static route => route.ToDecoratedString()).Select(static (text, index) => $@"{index}: {text}");
		}
	}
}
