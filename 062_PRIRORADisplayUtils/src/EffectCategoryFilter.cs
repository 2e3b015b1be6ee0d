/*
 * Defines a fixed two-level effect menu tree and the lookups over it. Callers start from the root
 * list, which is the same for every channel mode and holds seven top categories plus five
 * standalone effect types. A top category looked up at level 0 yields a mix of subcategories and
 * effect types from the first dictionary. A subcategory looked up at level 1 yields only effect
 * types from the second dictionary. DisplayName labels categories, and the two tuple filters
 * narrow a sequence of (type, status, int) records to one effect type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Static extension methods. Every table is built once at type initialisation, and the same
    /// container objects are handed out on every call.
    /// </summary>
    public static class EffectCategoryFilter
    {
        /// <summary>
        /// Indexed by menu depth. Entry 0 maps each top-level category to its children, and entry 1
        /// maps each subcategory to its effect types. Every EffectCategoryMenuItemContainer child
        /// at level 0 has its own key at level 1, eleven in all. Level 1 contains no category
        /// children, so the tree ends there. A subcategory nested under a level-1 entry would need
        /// a third dictionary before it could be resolved. A category looked up at the wrong level
        /// finds no key and yields an empty list.
        /// </summary>
        private static readonly List<Dictionary<EffectCategory, List<EffectMenuItemContainer>>> childrenMapping =
            new List<Dictionary<EffectCategory, List<EffectMenuItemContainer>>>
            {
                // level 0 - children are either EffectCategory or EffectType
                new Dictionary<EffectCategory, List<EffectMenuItemContainer>>
                {
                    {
                        // Three subcategories, each with a level-1 entry, followed by two effect
                        // types that are picked directly. List order is the order callers receive.
                        EffectCategory.Delay,
                        new List<EffectMenuItemContainer>
                        {
                            new EffectCategoryMenuItemContainer(EffectCategory.BasicDelay),
                            new EffectCategoryMenuItemContainer(EffectCategory.EchoDelay),
                            new EffectCategoryMenuItemContainer(EffectCategory.MultiTapDelay),
                            new EffectTypeMenuItemContainer(EffectsRackType.StereoDoubler),
                            new EffectTypeMenuItemContainer(EffectsRackType.PitchShift)
                        }
                    },
                    {
                        // Compressor and DynamicEQ lead to further lists at level 1. Expander,
                        // Limiter and Gate are direct effect types.
                        EffectCategory.Dynamics,
                        new List<EffectMenuItemContainer>
                        {
                            new EffectCategoryMenuItemContainer(EffectCategory.Compressor),
                            new EffectTypeMenuItemContainer(EffectsRackType.Expander),
                            new EffectCategoryMenuItemContainer(EffectCategory.DynamicEQ),
                            new EffectTypeMenuItemContainer(EffectsRackType.Limiter),
                            new EffectTypeMenuItemContainer(EffectsRackType.Gate),
                        }
                    },
                    {
                        // FourBandEq is a direct type here. GFlexEQ and ParametricEQ lead to
                        // level-1 lists of mono and stereo variants.
                        EffectCategory.EQ,
                        new List<EffectMenuItemContainer>
                        {
                            new EffectTypeMenuItemContainer(EffectsRackType.FourBandEq),
                            new EffectCategoryMenuItemContainer(EffectCategory.GFlexEQ),
                            new EffectCategoryMenuItemContainer(EffectCategory.ParametricEQ)
                        }
                    },
                    {
                        // Chorus and Flanger are subcategories with level-1 lists. DynamicPhaser
                        // is the only direct type under this heading.
                        EffectCategory.Modulation,
                        new List<EffectMenuItemContainer>
                        {
                            new EffectCategoryMenuItemContainer(EffectCategory.Chorus),
                            new EffectTypeMenuItemContainer(EffectsRackType.DynamicPhaser),
                            new EffectCategoryMenuItemContainer(EffectCategory.Flanger)
                        }
                    },
                    {
                        // ErReverb is the only subcategory here, placed between direct reverb
                        // types. It resolves at level 1 to five channel-layout variants.
                        EffectCategory.Reverb,
                        new List<EffectMenuItemContainer>
                        {
                            new EffectTypeMenuItemContainer(EffectsRackType.RandomHall),
                            new EffectTypeMenuItemContainer(EffectsRackType.NonLinearVerb),
                            new EffectCategoryMenuItemContainer(EffectCategory.ErReverb),
                            new EffectTypeMenuItemContainer(EffectsRackType.PlateVerb),
                            new EffectTypeMenuItemContainer(EffectsRackType.TransientReverb),
                        }
                    },
                    {
                        // GuitarAmp is the only subcategory here. The other four children are
                        // direct types.
                        EffectCategory.Other,
                        new List<EffectMenuItemContainer>
                        {
                            new EffectTypeMenuItemContainer(EffectsRackType.BitCrusher),
                            new EffectTypeMenuItemContainer(EffectsRackType.Equaliser),
                            new EffectCategoryMenuItemContainer(EffectCategory.GuitarAmp),
                            new EffectTypeMenuItemContainer(EffectsRackType.Overdrive),
                            new EffectTypeMenuItemContainer(EffectsRackType.Distortion),
                        }
                    },
                    {
                        // Twenty-four effect types and no subcategories, so any child picked from
                        // this list is a leaf.
                        EffectCategory.Tools,
                        new List<EffectMenuItemContainer>
                        {
                            new EffectTypeMenuItemContainer(EffectsRackType.ConfigurableGain),
                            new EffectTypeMenuItemContainer(EffectsRackType.StereoWidthExpander),
                            new EffectTypeMenuItemContainer(EffectsRackType.StereoWidthPlusExpander),
                            new EffectTypeMenuItemContainer(EffectsRackType.XfadeGain),
                            new EffectTypeMenuItemContainer(EffectsRackType.Panner),
                            new EffectTypeMenuItemContainer(EffectsRackType.Fader),
                            new EffectTypeMenuItemContainer(EffectsRackType.MixerChild),
                            new EffectTypeMenuItemContainer(EffectsRackType.Noise),
                            new EffectTypeMenuItemContainer(EffectsRackType.MonoToMonoNull),
                            new EffectTypeMenuItemContainer(EffectsRackType.MonoToStereoNull),
                            new EffectTypeMenuItemContainer(EffectsRackType.MonoToSurround5Dot1Null),
                            new EffectTypeMenuItemContainer(EffectsRackType.MonoToSurround6Dot1Null),
                            new EffectTypeMenuItemContainer(EffectsRackType.MonoToSurround7Dot1Null),
                            new EffectTypeMenuItemContainer(EffectsRackType.StereoToMonoNull),
                            new EffectTypeMenuItemContainer(EffectsRackType.StereoToStereoNull),
                            new EffectTypeMenuItemContainer(EffectsRackType.Surround51ToMonoNull),
                            new EffectTypeMenuItemContainer(EffectsRackType.Surround61ToMonoNull),
                            new EffectTypeMenuItemContainer(EffectsRackType.Surround71ToMonoNull),
                            new EffectTypeMenuItemContainer(EffectsRackType.MonoDelay),
                            new EffectTypeMenuItemContainer(EffectsRackType.StereoDelay),
                            new EffectTypeMenuItemContainer(EffectsRackType.Surround50Delay),
                            new EffectTypeMenuItemContainer(EffectsRackType.Surround51Delay),
                            new EffectTypeMenuItemContainer(EffectsRackType.Surround61Delay),
                            new EffectTypeMenuItemContainer(EffectsRackType.Surround71Delay)
                        }
                    }
                },

                // level 1 - EffectCategory is just a leaf
                new Dictionary<EffectCategory, List<EffectMenuItemContainer>>
                {
                    {
                        EffectCategory.BasicDelay,
                        new List<EffectMenuItemContainer>
                        {
                            new EffectTypeMenuItemContainer(EffectsRackType.MonoSimpleDelay),
                            new EffectTypeMenuItemContainer(EffectsRackType.StereoSimpleDelay),
                        }
                    },
                    {
                        EffectCategory.EchoDelay,
                        new List<EffectMenuItemContainer>
                        {
                            new EffectTypeMenuItemContainer(EffectsRackType.StereoEcho),
                            new EffectTypeMenuItemContainer(EffectsRackType.MonoEcho)
                        }
                    },
                    {
                        EffectCategory.MultiTapDelay,
                        new List<EffectMenuItemContainer>
                        {
                            new EffectTypeMenuItemContainer(EffectsRackType.StereoMultiTapDelay),
                            new EffectTypeMenuItemContainer(EffectsRackType.MonoMultiTapDelay),
                            new EffectTypeMenuItemContainer(EffectsRackType.MonoDoubler)
                        }
                    },
                    {
                        EffectCategory.Compressor,
                        new List<EffectMenuItemContainer>
                        {
                            new EffectTypeMenuItemContainer(EffectsRackType.Compressor),
                            new EffectTypeMenuItemContainer(EffectsRackType.VariCompressor),
                            new EffectTypeMenuItemContainer(EffectsRackType.MultiBand),
                        }
                    },
                    {
                        EffectCategory.DynamicEQ,
                        new List<EffectMenuItemContainer>
                        {
                            new EffectTypeMenuItemContainer(EffectsRackType.FourBand),
                            new EffectTypeMenuItemContainer(EffectsRackType.HighPass),
                            new EffectTypeMenuItemContainer(EffectsRackType.LowPass),
                        }
                    },
                    {
                        EffectCategory.GFlexEQ,
                        new List<EffectMenuItemContainer>
                        {
                            new EffectTypeMenuItemContainer(EffectsRackType.Stereo5BndGFlexEq),
                            new EffectTypeMenuItemContainer(EffectsRackType.Mono5BndGFlexEq),
                            new EffectTypeMenuItemContainer(EffectsRackType.Stereo4BndGFlexEq),
                            new EffectTypeMenuItemContainer(EffectsRackType.Mono4BndGFlexEq),
                        }
                    },
                    {
                        EffectCategory.ParametricEQ,
                        new List<EffectMenuItemContainer>
                        {
                            new EffectTypeMenuItemContainer(EffectsRackType.Stereo3BndPEq),
                            new EffectTypeMenuItemContainer(EffectsRackType.Mono3BndPEq),
                        }
                    },
                    {
                        EffectCategory.Chorus,
                        new List<EffectMenuItemContainer>
                        {
                            new EffectTypeMenuItemContainer(EffectsRackType.MonoTripleChorus),
                            new EffectTypeMenuItemContainer(EffectsRackType.StereoEnsemble),
                            new EffectTypeMenuItemContainer(EffectsRackType.MonoEnsemble),
                            new EffectTypeMenuItemContainer(EffectsRackType.StereoMultiChorus),
                        }
                    },
                    {
                        EffectCategory.Flanger,
                        new List<EffectMenuItemContainer>
                        {
                            new EffectTypeMenuItemContainer(EffectsRackType.Vibrato),
                            new EffectTypeMenuItemContainer(EffectsRackType.StereoFlanger),
                            new EffectTypeMenuItemContainer(EffectsRackType.RetroFlanger),
                            new EffectTypeMenuItemContainer(EffectsRackType.MonoFlanger),
                        }
                    },
                    {
                        EffectCategory.ErReverb,
                        new List<EffectMenuItemContainer>
                        {
                            new EffectTypeMenuItemContainer(EffectsRackType.Surround61ToSurround61Verb),
                            new EffectTypeMenuItemContainer(EffectsRackType.Surround51ToSurround51Verb),
                            new EffectTypeMenuItemContainer(EffectsRackType.MonoToMonoVerb),
                            new EffectTypeMenuItemContainer(EffectsRackType.MonoToSurround61Verb),
                            new EffectTypeMenuItemContainer(EffectsRackType.MonoToSurround51Verb),
                        }
                    },
                    {
                        EffectCategory.GuitarAmp,
                        new List<EffectMenuItemContainer>
                        {
                            new EffectTypeMenuItemContainer(EffectsRackType.GuitarDistortion),
                            new EffectTypeMenuItemContainer(EffectsRackType.GuitarAmpDirect),
                        }
                    },
                }
            };

        // the root items
        private static readonly List<EffectMenuItemContainer> rootItems =
            new List<EffectMenuItemContainer>
            {
                new EffectCategoryMenuItemContainer(EffectCategory.Delay),
                new EffectCategoryMenuItemContainer(EffectCategory.Dynamics),
                new EffectCategoryMenuItemContainer(EffectCategory.EQ),
                new EffectCategoryMenuItemContainer(EffectCategory.Modulation),
                new EffectCategoryMenuItemContainer(EffectCategory.Reverb),
                new EffectCategoryMenuItemContainer(EffectCategory.Other),
                new EffectCategoryMenuItemContainer(EffectCategory.Tools),
                new EffectTypeMenuItemContainer(EffectsRackType.TransparentBypass),
                new EffectTypeMenuItemContainer(EffectsRackType.TransparentMultiChannelBypass),
                new EffectTypeMenuItemContainer(EffectsRackType.SurroundHeadphoneBypass),
                new EffectTypeMenuItemContainer(EffectsRackType.AudioLoopTest),
                new EffectTypeMenuItemContainer(EffectsRackType.StereoBus5ch),
            };

        /// <summary>
        /// Returns the menu label for a category. Every category used as a key or child in the
        /// tables has its own case. Any other enum value falls through to the default.
        /// </summary>
        public static string DisplayName(this EffectCategory effectCategory)
        {
            switch (effectCategory)
            {
                case EffectCategory.Delay:
                    return "Delay";
                case EffectCategory.Dynamics:
                    return "Dynamics";
                case EffectCategory.EQ:
                    return "EQ";
                case EffectCategory.Modulation:
                    return "Modulation";
                case EffectCategory.Reverb:
                    return "Reverb";
                case EffectCategory.Other:
                    return "Other";
                case EffectCategory.Tools:
                    return "Tools";
                case EffectCategory.EchoDelay:
                    return "Echo Delay";
                case EffectCategory.MultiTapDelay:
                    return "Multi-Tap Delay";
                case EffectCategory.Compressor:
                    return "Compressor";
                case EffectCategory.DynamicEQ:
                    return "Dynamic EQ";
                case EffectCategory.GFlexEQ:
                    return "G-Flex EQ";
                case EffectCategory.ParametricEQ:
                    // This label and several others differ from the enum name, so the name cannot
                    // stand in for the label.
                    return "P-EQ";
                case EffectCategory.Chorus:
                    return "Chorus";
                case EffectCategory.Flanger:
                    return "Flanger";
                case EffectCategory.ErReverb:
                    return "ER-Verb";
                case EffectCategory.GuitarAmp:
                    return "Guitar Amplifier";
                case EffectCategory.BasicDelay:
                    return "Simple Delay";
                default:
                    // Fallback built from the enum name, so an unlisted value still shows readable
                    // text instead of nothing.
                    return $"Category: {effectCategory}";
            }
        }

        /// <summary>
        /// Gets the selection menu items for this mode
        /// </summary>
        public static List<EffectMenuItemContainer> GetChildContainers(this ChannelModes parent)
        {
            // The parent is ignored, so every channel mode receives the same root list: the seven
            // top categories, then five standalone effect types. The static list itself is
            // returned. A caller that adds or removes items therefore changes the menu for all
            // later calls.
            return rootItems;
        }
        
        /// <summary>
        /// Gets the selection menu items for this category
        /// </summary>
        public static List<EffectMenuItemContainer> GetChildContainers(this EffectCategory parent, int parentLevel)
        {
            // parentLevel selects the dictionary and must be 0 or 1; any other value makes the
            // List indexer throw ArgumentOutOfRangeException. For example, Compressor at level 1
            // yields Compressor, VariCompressor and MultiBand, but at level 0 it has no key.
            if (!childrenMapping[parentLevel].TryGetValue(parent, out var children))
            {
                // A category with no key at this level gets a new empty list rather than null, so
                // callers can iterate without a check.
                return Enumerable.Empty<EffectMenuItemContainer>().ToList();
            }

            // Returns the table's own list, so changing it alters what later lookups return.
            return children;
        }

        /// <summary>
        /// Keeps only records whose first item equals effectType. Evaluation is deferred until the
        /// result is enumerated, so later changes to the source are seen.
        /// </summary>
        public static IEnumerable<Tuple<EffectsRackType, EffectStatus, int>> FilterByType(
            this IEnumerable<Tuple<EffectsRackType, EffectStatus, int>> inputTypeData, EffectsRackType effectType)
        {
            return inputTypeData.Where(item => item.Item1 == effectType);
        }

        /// <summary>
        /// Applies the same filter as FilterByType, then drops the type and yields each match's
        /// status and int in source order. An empty result means no record of that type exists.
        /// </summary>
        public static IEnumerable<Tuple<EffectStatus, int>> GetEffectTypeData(
            this IEnumerable<Tuple<EffectsRackType, EffectStatus, int>> effects,
            EffectsRackType requiredEffectType)
        {
            return effects.Where(item => item.Item1 == requiredEffectType).Select(item => new Tuple<EffectStatus, int>(item.Item2, item.Item3));
        }
    }
}
