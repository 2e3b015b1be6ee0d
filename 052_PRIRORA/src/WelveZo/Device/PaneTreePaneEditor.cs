/*
 * Extension helpers that convert between component identifiers with values and state collections
 * grouped by parameter. SplitFunction flattens collections into pairs of component id and state.
 * ConnectDevice reorders those pairs by the dependency order in ParameterIdHelpers and then by
 * channel. In the other direction, ExtractDrive wraps a value as domain data or channel data,
 * which OpenSolution and ConnectNetwork package into collections.
 */
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Ownership;
using System;
using System.Collections.Generic;
using System.Linq;
using ComponentId = PRIRORA.WelveZo.ComponentId;
using ChannelId = System.UInt32;

namespace WelveZo.Device
{
    internal static class PaneTreePaneEditor
    {
        public const uint valuesDisposed = 1;

        public static IEnumerable<KeyValuePair<ComponentId, ParameterData>>
            SplitFunction(this ICollection<ParameterStateCollection> parameterStates)
        {
            var componentStates = new List<KeyValuePair<ComponentId, ParameterData>>();

            foreach (var stateCollection in parameterStates)
            {
                var parameterId = stateCollection.ParameterId;
                foreach (var state in stateCollection.States)
                {
                    // Each state builds its own component id from the parameter of the collection
                    // that holds it.
                    var componentId = state.BuildComponentId(parameterId);

                    componentStates.Add(new KeyValuePair<ComponentId, ParameterData>(componentId, state));
                }
            }

            return componentStates;
        }

        public static IEnumerable<KeyValuePair<ComponentId, ParameterData>>
            ConnectDevice(this ICollection<ParameterStateCollection> parameterStates)
        {
            // Groups pairs by parameter with channels in ascending order.
            var statesByParameter = parameterStates.SplitFunction()
               .GroupBy(pair => pair.Key.ParameterId)
               .ToDictionary(group => group.Key, group => group.OrderBy(pair => pair.Key.Channel));

            // Only parameters listed in DependencyOrdered are yielded, so parameters missing from
            // that list are dropped; the sequence is lazy, but the grouping has already been
            // built.
            return
                ParameterIdHelpers.DependencyOrdered
               .Where(parameterId => statesByParameter.ContainsKey(parameterId))
               .SelectMany(parameterId => statesByParameter[parameterId], (_, pair) => pair);
        }

        public static ParameterData
            ExtractDrive(this ComponentId componentId, object value)
        {
            if (componentId.OwnershipDomainIdApplies)
            {
                return new OwnershipDomainData(BuildDomain(componentId), value);
            }

            // Channel 0 becomes a null channel; for example, channel 3 stays 3, while channel 0
            // yields no channel.
            var channelId = componentId.Channel == 0 ? new ChannelId?() : componentId.Channel;
            return new ParameterChannelData(channelId, value);
        }


        /// <summary>
        /// Indexed domains keep the component's channel next to the domain id, and unindexed ones
        /// carry the domain id only.
        /// </summary>
        private static Domain BuildDomain(ComponentId componentId)
        {
            var domainId = componentId.OwnershipDomainId;

            // we still want domain indexed components, like UI.Ch1.OwnedGain.Source
            // to keep their channel addressed, in addition to their domain.
            // this aids the UI, which would otherwise be unable to build the correct
            // component state id to compare.
            return domainId.IsIndexed()
                ? new Domain(domainId, componentId.Channel, 1)
                : new Domain(domainId, 1);
        }

        public static IEnumerable<ParameterStateCollection>
            OpenSolution(this PriroraConMonDeviceComponent component, object value)
        {
            // Yields exactly one collection holding a single state for the component's own
            // parameter.
            yield return new ParameterStateCollection(component.Id.ParameterId, new[] { component.Id.ExtractDrive(value) });
        }

        public static IEnumerable<ParameterStateCollection>
            ConnectNetwork
                (this List<KeyValuePair<PriroraConMonDeviceComponent, object>> componentValues, bool groupByParameter)
        {
            // With grouping, components that share a parameter merge into one collection in
            // first-seen order; without it, each pair becomes its own single-state collection, so
            // a parameter can appear more than once.
            return groupByParameter
              ? componentValues.GroupBy(pair => pair.Key.Id.ParameterId)
               .Select(group => new ParameterStateCollection(group.Key, group.Select(pair => pair.Key.Id.ExtractDrive(pair.Value))))
              : componentValues.Select(pair => new ParameterStateCollection(pair.Key.Id.ParameterId, new List<ParameterData> { pair.Key.Id.ExtractDrive(pair.Value) }));
        }
    }
}
