/*
 * Helpers that treat only Result.Ok as success, so failures can be filtered out of a sequence of
 * results.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.RoutingEngine
{
	public static class ResultExtensions
	{
		public static bool IsOk(this Result result) { return result == Result.Ok; }

		public static IEnumerable<Result> WhereNotOk(this IEnumerable<Result> results) => results.Where(result => !result.IsOk());
	}
}
