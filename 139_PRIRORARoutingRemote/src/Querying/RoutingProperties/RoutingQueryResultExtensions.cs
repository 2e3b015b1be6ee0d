/*
 * Extension helpers that recognise a series-arranged result whose every child wraps exactly one
 * component, and that pull out those wrapped components. The make checks use them to treat such a
 * parent as a set of components.
 */
using PRIRORA.NetworkTypes;
using IODevice = PRIRORA.IONet.Domains;
using System.Collections.Generic;

namespace PRIRORA.Routing.Remote.Querying.RoutingProperties
{
    using PRIRORA.Routing.Remote.EnumerableExtensions;

    static class RoutingQueryResultExtensions
    {
        public static bool EffectiveComponentParent(this RoutingQueryResult result)
        {
            if (result.ArrangementOfNested != IODevice.Arrangement.Series)
                return false;

            if (!result.HasAnyNested)
                return false;

            // A single child that lacks exactly one nested component makes the whole result
            // non-qualifying.
            return result.Nested.All(child => child.HasAnyNested &&
                                              child.Nested.ToArray().Length == 1 &&
                                              child.Nested.First().RepresentsAComponent());
        }

        /// <summary>
        /// Unlike EffectiveComponentParent, this checks neither the arrangement nor that all
        /// children qualify. It returns the wrapped components of only the children that do, in
        /// child order.
        /// </summary>
        public static RoutingQueryResult[] GetEffectiveComponentParentComponents(this RoutingQueryResult result)
        {
            var components = new List<RoutingQueryResult>();

            foreach (var child in result.Nested)
            {
                if (child.HasAnyNested &&
                    child.Nested.ToArray().Length == 1 &&
                    child.Nested.First().RepresentsAComponent())
                {
                    components.Add(child.Nested.First());
                }
            }

            return components.ToArray();
        }
    }
}
