using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.MeterBridgeConfig
{
    /// <summary>
    /// Provides helper methods and readonly fields for both sides of the channel i.e - Logiquarter3 and Logiquarter3Config
    /// </summary>
    public static class Helpers
    {
        #region Private Fields

        /// <summary>
        /// Providers mapping from FxRack type to a List of SpanDisplayItem. List would contain more than one SpanDisplayItem when an FxRack can be represented using said multiple sizes.
        /// A generic EffectType message is sent from the MeterBridge (managed) which initiates a look up for sizes of the associating FxRack type.<br/>
        /// Note that this Dictionary contains a restricted subset of EffectsRackType which is consumed by Logiquarter3 application.<br/>
        /// The only expectation on the keys in this Dictionary is that it should not contain <b><see cref="EffectsRackType.NA"/></b>
        /// </summary>
        private static readonly Dictionary<EffectsRackType, List<SpanDisplayItem>> s_spanDisplayItemsByFxRackType = new Dictionary<EffectsRackType, List<SpanDisplayItem>>
        {
            { EffectsRackType.BbcPpm, new List<SpanDisplayItem> { new SpanDisplayItem(columnSpan:2, rowSpan:1) } },
            { EffectsRackType.FFTAnalyser, new List<SpanDisplayItem>
                                               {
                                                   new SpanDisplayItem(columnSpan:4, rowSpan:2),
                                                   new SpanDisplayItem(columnSpan:8, rowSpan:4),
                                                   new SpanDisplayItem(columnSpan:6, rowSpan:3)
                                               }
            },
            { EffectsRackType.JellyfishPhaseScope, new List<SpanDisplayItem> { new SpanDisplayItem(2, 2) } },
            { EffectsRackType.LissajousPhaseScope, new List<SpanDisplayItem> { new SpanDisplayItem(2, 2) } },
            { EffectsRackType.LoudnessMeter, new List<SpanDisplayItem>
                                               {
                                                   new SpanDisplayItem(columnSpan:2, rowSpan:2),
                                                   new SpanDisplayItem(columnSpan:4, rowSpan:2)
                                               }
            },
            { EffectsRackType.TruePeakMeter, new List<SpanDisplayItem> { new SpanDisplayItem(2, 2) } },
        };
        #endregion

        #region Public Fields

        /// <summary>
        /// Represents a list of EffectRackType(s) which are a valid type for display sizes sent to Logiquarter3
        /// </summary>
        public static readonly IEnumerable<EffectsRackType> ValidEffectsRackTypesForMeterBridge = s_spanDisplayItemsByFxRackType.Keys;

        #endregion

        #region Helper Methods

        /// <summary>
        /// Determines if a given EffectsRackType is a VALID type for Meter Bridge
        /// </summary>
        /// <param name="rackType"></param>
        /// <returns></returns>
        public static bool IsValidEffectsRackType(this EffectsRackType rackType) => ValidEffectsRackTypesForMeterBridge.Contains(rackType);

        /// <summary>
        /// Provides a listing of display sizes possible for a given EffectsRackType. 
        /// </summary>
        /// <param name="rackType"></param>
        /// <returns>A list of SpanDisplayItem for the EffectsRackType. SpanDisplayItem.Default for an invalid EffectsRackType</returns>
        public static List<SpanDisplayItem> GetDisplaySpanForEffectsRackType(EffectsRackType rackType)
        {
            // repeated invocation indicates that this should be cached at the call site.
            if (!s_spanDisplayItemsByFxRackType.TryGetValue(rackType, out var items))
            {
                // only valid EffectRackTypes should be passed.
                PriroraAssert.Assert(false, "Invalid EffectsRackType");
            }
            else
            {
                // The stored list itself is returned, not a copy, so it is shared with the lookup
                // table used by HasValidEffectTypeForDisplaySpan and
                // GetFxRackTypesCompatibleWithSpan. Callers must not add or remove sizes. Sizes
                // come in declared order; for example, FFTAnalyser gives 4 x 2, 8 x 4 and 6 x 3.
                return items;
            }

            // Reached only when the type is not a key, such as EffectsRackType.NA. The fallback is
            // a new single-item list holding the 1 x 1 Default. No rack type lists that size, so
            // GetFxRackTypesCompatibleWithSpan yields an empty sequence for it.
            return new List<SpanDisplayItem> { SpanDisplayItem.Default };
        }

        /// <summary>
        /// Validates that a given FxRack type can be associated with the supplied span information
        /// </summary>
        /// <param name="spanItem"></param>
        /// <returns>True if optimal display span list contains <paramref name="spanItem"/> for a given EffectsRackType
        /// </returns>
        public static bool HasValidEffectTypeForDisplaySpan(EffectsRackType rackType, SpanDisplayItem spanItem)
        {
            // repeated invocation indicates that this should be cached at the call site.
            if (!s_spanDisplayItemsByFxRackType.TryGetValue(rackType, out var spanItems))
            {
                // only valid EffectRackTypes should be passed.
                PriroraAssert.Assert(false, "Invalid EffectsRackType");
            }
            else
            {
                // List.Contains uses SpanDisplayItem's value equality, so column and row order
                // matter. 4 x 2 matches LoudnessMeter but 2 x 4 does not. 2 x 2 matches the two
                // phase scopes, LoudnessMeter and TruePeakMeter.
                return spanItems.Contains(spanItem);
            }
            // Unknown types accept no span, including the 1 x 1 fallback that
            // GetDisplaySpanForEffectsRackType returns for them.
            return false;
        }

        /// <summary>
        /// Provides a list of FxRack type(s) which can be displayed using a given meter bridge span display size
        /// </summary>
        /// <param name="spanDisplayItem"></param>
        /// <returns>A list of effects racks which can be represented in a given span display size</returns>
        public static IEnumerable<EffectsRackType> GetFxRackTypesCompatibleWithSpan(SpanDisplayItem spanDisplayItem) =>
                s_spanDisplayItemsByFxRackType.Where(n => n.Value.Contains(spanDisplayItem)).Select(n => n.Key);

        #endregion
    }
}
