/*
 * Extension methods that take and reapply parameter snapshots on ISnapshottable objects and order
 * parameters for recall. OrderForSnapshotRecall ranks each key by where its ParameterIdAttribute
 * id appears in ParameterIdHelpers.DependencyOrdered. It then moves every
 * LocalOwnershipStateDeviceParameter ahead of the other parameters, so they are applied before the
 * rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.Snapshotting
{
    public static class DraneNoIoDeviceSnapshottingExtensions
    {
        public static Dictionary<object, object> TakeSnapshot<TParameterId>(this ISnapshottable<TParameterId> snapshottable)
            where TParameterId : struct
        {
            PriroraAssert.Assert(snapshottable!=null);
            var parameters = snapshottable.SnapshotParameters;
            // An object without snapshot parameters yields a null snapshot rather than an empty
            // dictionary.
            return parameters==null ? null : parameters.TakeSnapshotOfParameterStates();
        }

        public static bool ApplySnapshot<TParameterId>(this ISnapshottable<TParameterId> snapshottable, Snapshot snapshot)
            where TParameterId : struct
        {
            PriroraAssert.Assert(snapshottable!=null);
            if (snapshottable.SnapshotParameters==null)
            {
                // False tells the caller that nothing could be applied.
                return false;
            }
            return snapshottable.SnapshotParameters.OrderForSnapshotRecall().ApplySnapshot(snapshot);
        }

        public static IEnumerable<KeyValuePair<TKey, DeviceParameter>> OrderForSnapshotRecall<TKey>(this EnumeratedParametersCollection<TKey> parametersByKey)
            where TKey : struct
        {
            var orderingContext = new SnapshotRecallOrdering<TKey>
                                  {
                                      parametersByKey = parametersByKey
                                  };
            PriroraAssert.Assert(orderingContext.parametersByKey!=null);
            orderingContext.keySplitMap = AttributeHelpers.GetFromEnumEntries<TKey, ParameterIdAttribute>();
            orderingContext.fixedOrder = ParameterIdHelpers.DependencyOrdered.ToList();
            Func<TKey, int> toOrderingComponent = orderingContext.CalculateKey;
            Func<IGrouping<bool, KeyValuePair<TKey, DeviceParameter>>, bool> toOrderingComponent1 = group => group.Key;
            // Keys are sorted by CalculateKey and grouped by whether their parameter is an
            // ownership-state parameter; OrderByDescending on the bool puts the true group first.
            // Example: A at index 2, B unlisted (int.MaxValue) and ownership parameter C at index
            // 5 sort to A, C, B, and grouping then yields C, A, B.
            return parametersByKey.Keys.OrderBy(toOrderingComponent)
                                  .ToDictionary(key => key, orderingContext.GetParameterFromKey)
                                  .GroupBy(pair => pair.Value is LocalOwnershipStateDeviceParameter)
                                  .OrderByDescending(toOrderingComponent1)
                                  .SelectMany(group => group);
        }

        private sealed class SnapshotRecallOrdering<TKey>
            where TKey : struct
        {
            public Dictionary<TKey, ParameterIdAttribute> keySplitMap;
            public List<ParameterId> fixedOrder;
            public EnumeratedParametersCollection<TKey> parametersByKey;

            public int CalculateKey(TKey key)
            {
                ParameterIdAttribute attribute;
                // A key with no attribute, a null attribute or an id missing from fixedOrder gets
                // int.MaxValue and goes last; OrderBy is stable, so such ties keep their key
                // order.
                if (!keySplitMap.TryGetValue(key, out attribute) || attribute==null)
                {
                    return int.MaxValue;
                }
                var index = fixedOrder.IndexOf(attribute.ParameterId);
                return index<0 ? int.MaxValue : index;
            }

            public DeviceParameter GetParameterFromKey(TKey key)
            {
                return parametersByKey[key];
            }
        }
    }
}
