/*
 * Supplies the EffectsGroups builder with fixed lists of rack types and small helper objects. Two
 * iterators yield the filter types and the dynamics types in a fixed order. GroupFactories exposes
 * one shared instance whose methods build a meter function group from a specifier and page details
 * from an index. ParamSelectionScope reads the rack type, meter spec and name prefix from its
 * linked EffectParamsScope to turn an index into a parameter-selection function, so _locals must
 * be set before SelectParam is called.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerGroups;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
    public partial class EffectsGroups : GroupBuilder
    {
        /// <summary>
        /// Yields three filter types lazily, and each new enumeration starts again from FilterHP.
        /// </summary>
        private static IEnumerable<EffectsRackType> FilterRackTypes()
        {
            yield return EffectsRackType.FilterHP;
            yield return EffectsRackType.FilterLP;
            yield return EffectsRackType.FilterVintage;
        }

        private static IEnumerable<EffectsRackType> DynamicsRackTypes()
        {
            yield return EffectsRackType.MixBus;
            yield return EffectsRackType.Channel;
            yield return EffectsRackType.Mute;
            yield return EffectsRackType.Comp;
            yield return EffectsRackType.Gate;
        }

        [Serializable]
        private sealed class GroupFactories
        {
            public static Func<FunctionGroupSpecifier, FunctionGroup> meterGroupFactory;
            public static Func<int, EffectsParamsGroups.PageDetails> pageDetailsFactory;
            public static readonly GroupFactories Instance = new GroupFactories();

            internal FunctionGroup CreateMeterGroup(FunctionGroupSpecifier spec)
            {
                // The group id is derived from the spec combined with the fixed name
                // "FXMetersFunctions".
                return new FunctionGroup(spec.ToFunctionGroupId("FXMetersFunctions"));
            }

            internal EffectsParamsGroups.PageDetails CreatePageDetails(int index)
            {
                // Name is the index as decimal text, so index 3 gives Name "3" and FunctionIndex
                // 3.
                return new EffectsParamsGroups.PageDetails { Name = index.ToString(), FunctionIndex = index };
            }
        }

        private sealed class EffectParamsScope
        {
            public FunctionGroupSpecifier protoMeterGroupSpec;
            public EffectsRackType rackType;
            public string effectName;
        }

        private sealed class ParamSelectionScope
        {
            public string effectName;
            public EffectParamsScope _locals;

            internal FunctionId SelectParam(int index)
            {
                // The name passed is the linked scope's name followed by this scope's name, so
                // "Comp" and "Ratio" give "CompRatio". A null _locals throws
                // NullReferenceException.
                return EffectsParamsGroups.MakeSimpleParamSelectionFunction(_locals.protoMeterGroupSpec, _locals.rackType, _locals.effectName + effectName, index);
            }
        }
    }
}
