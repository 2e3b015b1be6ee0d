using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.IONet.GenericControl.Grouping
{
    /// <summary>
    /// A grouped component's masters and slaves of its own type; none while it has no provider.
    /// </summary>
    public static class MasterSlaveGroupingComponentExtensions
    {
        public static IEnumerable<T> GetMasters<T>(this T component) where T : IMasterSlaveGroupingComponent
        {
            var provider = component.MasterSlaveGroupingProvider;
            return provider == null ? Enumerable.Empty<T>() : provider.Masters.OfType<T>().ToArray();
        }

        public static IEnumerable<T> GetSlaves<T>(this T component) where T : IMasterSlaveGroupingComponent
        {
            var provider = component.MasterSlaveGroupingProvider;
            return provider == null ? Enumerable.Empty<T>() : provider.Slaves.OfType<T>().ToArray();
        }
    }
}
