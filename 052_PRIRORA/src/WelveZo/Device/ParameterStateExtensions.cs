using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Ownership;
using Ownership = PRIRORA.WelveZo.Ownership;

namespace WelveZo.Device
{
    /// <summary>
    /// <see cref="ParameterStateCollection"/> extensions.
    /// </summary>
    static class ParameterStateExtensions
    {
        /// <summary>
        /// Bit zero set, so the value is 1; nothing in this file reads it.
        /// </summary>
        public const uint FirstFlag = (1U << 0);

        /// <summary>
        /// Flatten a collection of <see cref="ParameterStateCollection"/>
        /// into a collection of ({ComponentId, ParameterData}) tuples
        /// that can be easily grouped by <see cref="ParameterId"/> and rendered into a tree.
        /// </summary>
        public static IEnumerable<KeyValuePair<ComponentId, ParameterData>> Flatten(this ICollection<ParameterStateCollection> states)
        {
            // A fully materialized list, so every BuildComponentId call runs once here and not
            // again each time the result is enumerated.
            List<KeyValuePair<ComponentId, ParameterData>> flat = new List<KeyValuePair<ComponentId, ParameterData>>();

            foreach (ParameterStateCollection parameter in states)
            {
                ParameterId id = parameter.ParameterId;
                foreach (ParameterData data in parameter.States)
                {
                    // The component id is built from the parent parameter id, so every flattened
                    // entry carries the ParameterId that later grouping keys on.
                    ComponentId component = data.BuildComponentId(id);

                    flat.Add(new KeyValuePair<ComponentId, ParameterData>(component, data));
                }
            }

            return flat;
        }

        /// <summary>
        /// Resolves a list of component states into tree nodes.
        /// </summary>
        /// <param name="states">The list of component states to process.</param>
        /// <returns>A collection of denormalized component states in tree node display order.</returns>
        public static IEnumerable<KeyValuePair<ComponentId, ParameterData>> OrderForTree(this ICollection<ParameterStateCollection> states)
        {
            GroupedStates args = new GroupedStates();
            // Each parameter group is sorted by channel ascending; OrderBy is stable, so entries
            // with equal channels keep their flattened order.
            args.groups = states.Flatten().GroupBy(g => g.Key.ParameterId).ToDictionary(d => d.Key, d => d.OrderBy(od => od.Key.Channel));

            // The output order follows DependencyOrdered, not the input order; parameter ids
            // absent from that list are silently dropped, and ids with no states are skipped
            // instead of throwing in Get.
            return ParameterIdHelpers.DependencyOrdered.Where(args.Contains).SelectMany(args.Get);
        }

        /// <summary>
        /// Factory method for creating <see cref="ParameterData"/> given a <see cref="ComponentId"/> and a value.
        /// </summary>
        /// <param name="component">The component the value belongs to.</param>
        /// <param name="value">The value.</param>
        /// <returns>The parameter data for the component.</returns>
        public static ParameterData CreateParameterData(this ComponentId component, object value)
        {
            // Ownership-domain components carry a domain instead of a channel, so the two branches
            // produce different ParameterData types.
            if (component.OwnershipDomainIdApplies)
            {
                Ownership.Domain domain = CreateDomain(component);
                return new OwnershipDomainData(domain, value);
            }
            else
            {
                // Channel 0 is mapped to null, so a zero channel is sent as "no channel" rather
                // than as channel 0.
                uint? channel = (component.Channel == 0) ? (uint?)null : component.Channel;

                return new ParameterChannelData(channel, value);
            }
        }

        private static Ownership.Domain CreateDomain(ComponentId component)
        {
            var ownership = component.OwnershipDomainId;
            // Non-indexed domains ignore the channel; indexed ones use the component's channel as
            // the index. Both pass 1 as the final argument.
            if (!ownership.IsIndexed())
            {
                return new Ownership.Domain(ownership, 1);
            }
            else
            {
                return new Ownership.Domain(ownership, component.Channel, 1);
            }
        }

        public static IEnumerable<ParameterStateCollection> ToParameterStates(this PriroraConMonDeviceComponent component, object value)
        {
            yield return new ParameterStateCollection(component.Id.ParameterId, new ParameterData[] { CreateParameterData(component.Id, value) });
        }

        /// <summary>
        /// Enumerate a list of <see cref="ParameterStateCollection"/> from a list of
        /// <see cref="PriroraConMonDeviceComponent"/>s and their associated values.
        /// </summary>
        /// <param name="components">The list of <see cref="PriroraConMonDeviceComponent"/> to render.</param>
        /// <param name="grouped">True to group the values by parameter id.</param>
        /// <returns></returns>
        public static IEnumerable<ParameterStateCollection> ToParameterStateCollections(this List<KeyValuePair<PriroraConMonDeviceComponent, object>> components, bool grouped)
        {
            if (grouped)
            {
                // Grouping collapses components sharing a ParameterId into one collection, keeping
                // their input order within the group.
                return components.GroupBy(c => c.Key.Id.ParameterId)
                        .Select(g => new ParameterStateCollection(g.Key, g.Select(c => ParameterStateExtensions.CreateParameterData(c.Key.Id, c.Value))));
            }
            else
            {
                // Ungrouped output yields one single-state collection per component, so a
                // ParameterId can appear several times.
                return components.Select(c => new ParameterStateCollection(c.Key.Id.ParameterId, new List<ParameterData> { ParameterStateExtensions.CreateParameterData(c.Key.Id, c.Value) }));
            }
        }

        /// <summary>
        /// Lets OrderForTree pass Contains and Get as method groups; groups must be assigned before
        /// either is called.
        /// </summary>
        private sealed class GroupedStates
        {
            /// <summary>
            /// Grouped by <see cref="ParameterId"/> and ordered by channel.
            /// </summary>
            public Dictionary<ParameterId, IOrderedEnumerable<KeyValuePair<ComponentId, ParameterData>>> groups;


            internal bool Contains(ParameterId id)
            {
                return this.groups.ContainsKey(id);
            }

            internal IEnumerable<KeyValuePair<ComponentId, ParameterData>> Get(ParameterId id)
            {
                return this.groups[id];
            }
        }
    }
}
