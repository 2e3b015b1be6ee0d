/*
 * Derives routing facts from routing query results: whether a result or any descendant is routed,
 * whether a result still awaits routing, and which results are leaf components. It also picks the
 * first or last routable entry, collects addresses and joins results into text. A component is a
 * result with no nested children, the test that the component filters rely on.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using PRIRORA.Routing.Remote.EnumerableExtensions;
using PRIRORA.UtilsLib;

namespace PRIRORA.Routing.Remote.Querying
{
   /// <summary>
   /// Extensions for querying routing related properties from routing query results.
   /// </summary>
   public static class QueryResultRoutingExtensions
   {
      public static bool SubjectIsRoutedToAnyDescendants(this RoutingQueryResult ancestor)
      {
         // The walk starts from the children, so the ancestor's own SubjectIsRouted flag does not
         // count.
         return ancestor.SafeEnumerableOfNested.DeepTraverseParentToChild(result => result.SafeEnumerableOfNested)
            .Any(descendant => descendant.SubjectIsRouted);
      }

      public static bool SubjectIsRoutableButNotRouted(this RoutingQueryResult queryResult)
      {
         // The descendant walk runs last, and only after the cheaper flag checks have all passed.
         return queryResult.SubjectIsRoutable && !queryResult.SubjectIsRouted && !queryResult.IsHidden
                && !queryResult.SubjectIsRoutedToAnyDescendants();
      }

      public static RoutingQueryResult GetLastIfRoutableToSubject(this IList<RoutingQueryResult> queryResults)
      {
         if (queryResults.Count == 0)
         {
            return null;
         }
         var result = queryResults[queryResults.Count - 1];
         // Only the last entry is checked; an earlier routable entry is not searched for.
         return result.SubjectIsRoutable ? result : null;
      }

      public static RoutingQueryResult GetFirstIfRoutableToSubject(this IList<RoutingQueryResult> queryResults)
      {
         if (queryResults.Count == 0)
         {
            return null;
         }
         var result = queryResults[0];
         return result.SubjectIsRoutable ? result : null;
      }

      public static bool RepresentsAComponent(this RoutingQueryResult queryResult)
      {
         return queryResult.Nested == null || queryResult.Nested.Count == 0;
      }

      public static List<RoutingQueryResult> GetComponentResults(this IList<RoutingQueryResult> routingQueryResults)
      {
         var componentsResults = new List<RoutingQueryResult>(routingQueryResults.Count);
         foreach (var queryResult in routingQueryResults)
         {
            if (queryResult.RepresentsAComponent())
            {
               componentsResults.Add(queryResult);
            }
         }
         return componentsResults;
      }

      public static IEnumerable<Address> GetAddresses(this IEnumerable<RoutingQueryResult> queryResults)
      {
         var addresses = new List<Address>();
         foreach (var queryResult in queryResults)
         {
            var subj = queryResult.Address;
            // Fully masked addresses are dropped, so the output can be shorter than the input.
            if (subj.IsFullyMasked)
            {
               continue;
            }
            addresses.Add(subj);
         }
         return addresses;
      }

      public static string RoutingQueryResultsToString(this System.Collections.IEnumerable results)
      {
         var sb = new System.Text.StringBuilder();
         var firstTime = true;
         foreach (var result in results)
         {
            // A comma and space go between results and none before the first, so two results give
            // "a, b" and an empty sequence gives an empty string.
            if (firstTime)
            {
               firstTime = false;
               sb.Append(result);
            }
            else
               sb.Append(", " + result);
         }
         return sb.ToString();
      }
   }
}
