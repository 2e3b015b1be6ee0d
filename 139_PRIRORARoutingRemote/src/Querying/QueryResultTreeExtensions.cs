/*
 * Reconciles lists of routing query results with a newer set and picks the sibling results that a
 * routing selection spreads across. RemoveOrphans and AddAdoptees match results by Address: the
 * first drops entries whose address is absent from the permitted set, and the second inserts deep
 * clones of unseen results at their position in the source sequence.
 * PickExhaustiveRangeStartingFrom climbs from a chosen result to its parent and grandparent. It
 * then builds a candidate pool from the parent's nested arrangement and the spill option, and
 * keeps only results that are routable but not yet routed.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using IODevice = PRIRORA.IONet.Domains;
using PRIRORA.Routing.Remote.EnumerableExtensions;
using PRIRORA.UtilsLib;

namespace PRIRORA.Routing.Remote.Querying
{
   public static class QueryResultTreeExtensions
   {
      /// <summary>
      ///    Removes from the list the results whose address is not among the permitted results, and returns them. **This
      ///    method MODIFIES its
      ///    invocation target.**
      /// </summary>
      /// <param name="list">The list to be cleaned</param>
      /// <param name="permittedResults">The results whose addresses may stay in the list.</param>
      public static IEnumerable<RoutingQueryResult> RemoveOrphans(this List<RoutingQueryResult> list,
         IEnumerable<RoutingQueryResult> permittedResults)
      {
         var permissionSlip = new HashSet<Address>();
         foreach (var queryResult in permittedResults)
         {
            permissionSlip.Add(queryResult.Address);
         }
         var orphans = new List<RoutingQueryResult>(list.Count);
         foreach (var target in list)
         {
            if (!permissionSlip.Contains(target.Address))
            {
               orphans.Add(target);
            }
         }
         // Orphans are gathered first and removed afterwards, because changing a List while
         // enumerating it throws.
         if (orphans.Count > 0)
         {
            foreach (var orphan in orphans)
            {
               list.Remove(orphan);
            }
         }
         return orphans;
      }

      /// <summary>
      ///    Adds clones of the potential new results at their index in the list, if their address is not found in
      ///    list. **This method MODIFIES its invocation target.**
      /// </summary>
      /// <param name="list">The list to be cleaned.</param>
      /// <param name="potentialNewResults">The results that may be added to the list.</param>
      public static HashSet<RoutingQueryResult> AddAdoptees(this List<RoutingQueryResult> list,
         IEnumerable<RoutingQueryResult> potentialNewResults)
      {
         var permissionSlip = new HashSet<Address>();
         foreach (var queryResult in list)
         {
            permissionSlip.Add(queryResult.Address);
         }
         // Keys are positions in potentialNewResults, counting items that are already present; a
         // new result third in that sequence gets key 2.
         var adopt = new Dictionary<int, RoutingQueryResult>();
         var counter = 0;
         foreach (var target in potentialNewResults)
         {
            if (!permissionSlip.Contains(target.Address))
            {
               adopt[counter] = target;
            }
            counter++;
         }

         if (adopt.Count > 0)
         {
            foreach (var adoptee in adopt)
            {
               // The list receives a deep clone, while the returned set holds the original
               // objects.
               var clone = (RoutingQueryResult) adoptee.Value.DeepClone();
               // An index past the end appends instead, so key 5 on a list of 3 entries adds the
               // clone at the end.
               if (adoptee.Key >= list.Count)
               {
                  list.Add(clone);
               }
               else list.Insert(adoptee.Key, clone);
            }
         }
         var toReturn =
            new HashSet<RoutingQueryResult>(adopt.Count);
         foreach (var value in adopt.Values)
         {
            toReturn.Add(value);
         }
         return toReturn;
      }

      /// <summary>
      ///    Picks the family members that refer to the complete range of the disparate arrangement that spans this and all of its
      ///    siblings.
      /// </summary>
      public static IEnumerable<RoutingQueryResult> PickExhaustiveRangeStartingFrom(
         this IEnumerable<RoutingQueryResult> familyMembers, RoutingQueryResult firstChild)
      
      {
         PriroraAssert.Assert(firstChild != null, "firstChild != null");
         PriroraAssert.Assert(familyMembers != null, "familyMembers != null");
         PriroraAssert.Assert(PriroraAssert.ForAll(familyMembers, d => d != null), "PriroraAssert.ForAll(familyMembers, d => d != null)");
         // The sequence is materialised once, so the repeated parent searches below do not
         // enumerate it again.
         var asArray = familyMembers.ToArray();
         bool foundBaseAmongFamily = false;

         foreach (var parentInFamily in asArray)
         {
            var qrAddress = parentInFamily.Address;
            if (qrAddress.Equals(firstChild.Address))
            {
               foundBaseAmongFamily = true;
               break;
            }
         }
         if (!foundBaseAmongFamily)
         {
            // firstChild must match some family member by address, not by reference, or an
            // ArgumentException is thrown.
            throw new ArgumentException("Selections do not contain target", "familyMembers");
         }
         // cousin is the parent of firstChild and cousinParent is its parent, both found among the
         // same family members; without a parent the result is empty.
         var cousin = asArray.FindParentOf(firstChild);
         if (cousin == null)
         {
            return new RoutingQueryResult[0];
         }
         var cousinParent = asArray.FindParentOf(cousin);

         // A collapsible leaf in a contiguous parent under a striped grandparent, with spill
         // enabled, shifts every role up one level, so the parent becomes the chosen result.
         if (SelectedComponentForRoutingSpillAcrossDisparateArrangement(firstChild, cousin, cousinParent))
         {
            firstChild = cousin;
            cousin = cousinParent;
            cousinParent = asArray.FindParentOf(cousin);
         }

         IEnumerable<RoutingQueryResult> pickFrom; // children from which we will collect results for all of our siblings
         // With a contiguous arrangement, a collapsible result gathers the same-named child from
         // each visible sibling of its parent, starting at the parent; otherwise the pool is the
         // parent's children from firstChild onward.
         if (cousin.ArrangementOfNested == IODevice.Arrangement.Contiguous)
         {
            if (firstChild.IsCollapsible)
            {
               if (cousinParent == null)
               {
                  return new RoutingQueryResult[0];
               }
               var collapsingMembers = new List<RoutingQueryResult>();
               foreach (var aunt in cousinParent.TakeChildrenStartingFrom(cousin))
               {
                  if (aunt.IsHidden)
                  {
                     continue;
                  }
                  var enoughMembers = aunt.FindFirstChildWithName(firstChild.DisplayName);
                  if (enoughMembers != null)
                     collapsingMembers.Add(enoughMembers);
               }
               pickFrom = collapsingMembers;
            }
            else
            {
               pickFrom = cousin.TakeChildrenStartingFrom(firstChild);
            }
         }
         else if (Options.Options.HasRoutingSpillAcrossDisparateArrangement)
         {
            if (cousinParent == null)
            {
               return new RoutingQueryResult[0];
            }
            var collapsingMembers = new List<RoutingQueryResult>();
            string targetName = firstChild.DisplayName;
            foreach (var arrayForName in cousinParent.TakeChildrenStartingFrom(cousin))
            {
               var childComponet = arrayForName.FindFirstChildWithName(targetName);
               if (childComponet?.Nested != null)
               {
                  collapsingMembers.AddRange(childComponet.Nested);
               }
            }
            pickFrom = collapsingMembers;
         }
         else
         {
            // Otherwise the pool is firstChild's own children.
            pickFrom = firstChild.SafeEnumerableOfNested;
         }

         var filteredResults = new List<RoutingQueryResult>();
         foreach (var sibling in pickFrom)
         {
            // The filter drops hidden, unroutable and routed results, and results with any routed
            // descendant.
            if (sibling.SubjectIsRoutableButNotRouted())
            {
               filteredResults.Add(sibling);
            }
         }

         return filteredResults;
      }

      public static bool SelectedComponentForRoutingSpillAcrossDisparateArrangement(RoutingQueryResult child,
         RoutingQueryResult parent, RoutingQueryResult grandParent)
      {
         // All six conditions must hold, and a null grandparent fails first, so its arrangement is
         // never read when it is null.
         return grandParent != null && child.RepresentsAComponent() && child.IsCollapsible &&
                parent.ArrangementOfNested == IODevice.Arrangement.Contiguous &&
                grandParent.ArrangementOfNested == IODevice.Arrangement.Stripe &&
                Options.Options.HasRoutingSpillAcrossDisparateArrangement;
      }
   }
}
