/*
 * Navigates parent and child links among routing query results through their Nested lists: testing
 * and finding a parent, finding a child by display name, taking children from a given one onward,
 * and flattening trees into leaf components. A null Nested list counts as no children, so the
 * result is false, null or an empty sequence instead of an exception.
 */
using System.Collections.Generic;
using PRIRORA.UtilsLib;
using PRIRORA.Routing.Remote.EnumerableExtensions;
using System;

namespace PRIRORA.Routing.Remote.Querying
{
   public static class QueryResultAncestryExtensions
   {
      public static bool IsParentOf(this RoutingQueryResult prospectiveParent, RoutingQueryResult child)
      {
         PriroraAssert.Assert(child != null);
         return prospectiveParent.Nested?.Contains(child) ?? false;
      }

      public static RoutingQueryResult FindParentOf(this IEnumerable<RoutingQueryResult> prospectiveParents,
         RoutingQueryResult child)
      {
         PriroraAssert.Assert(child != null, "child != null");
         // Null candidates are skipped, and the first candidate holding child wins.
         return prospectiveParents.WhereNotNull().FirstOrDefault(prospectiveParent => prospectiveParent.IsParentOf(child));
      }

      public static RoutingQueryResult FindFirstChildWithName(this RoutingQueryResult parent, string childName)
      {
         PriroraAssert.Assert(childName != null, "childName != null");
         return parent.Nested?.FirstOrDefault(child => child.DisplayName == childName);
      }

      public static IEnumerable<RoutingQueryResult> TakeChildrenStartingFrom(this RoutingQueryResult parent,
         RoutingQueryResult child)
      {
         PriroraAssert.Assert(child != null, "child != null");
         return parent.Nested?.From(child) ?? new RoutingQueryResult[0];
      }

      public static IEnumerable<RoutingQueryResult> ExtractComponents(this IEnumerable<RoutingQueryResult> queryResults)
      {
         var components = new List<RoutingQueryResult>();
         // Every depth is visited, parents before children; results with children are descended
         // into but not kept.
         foreach (var result in queryResults.DeepTraverseParentToChild(result => result.SafeEnumerableOfNested))
         {
            if (!result.RepresentsAComponent())
            {
               continue;
            }
            components.Add(result);
         }
         return components;
      }
   }
}
