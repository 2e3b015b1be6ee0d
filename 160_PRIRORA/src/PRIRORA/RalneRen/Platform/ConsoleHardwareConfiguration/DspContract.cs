using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib.Collections;

namespace PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration
{
    /// <summary>
    /// This class represents a contract, which describes how much effect- or channel-strips are possible on a ProCNX device
    /// </summary>
    public class DspContract
    {
        /// <summary>
        /// List of all hardware variants that are allowed by this contract
        /// </summary>
        private DspHardwareVariant[] variants;

        /// <summary>
        /// Resource that gives clients information about fixed processing restrictions for the devices allowed by this contract.
        /// </summary>
        private FixedProcessingResource fixedProcessingResource;

        /// <summary>
        /// Resource that gives clients information about effects processing restrictions for the devices allowed by this contract.
        /// </summary>
        private EffectsResource effectsResource;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="hardwareVariants">List of tile id that are described by this contract</param>
        /// <param name="fixedProcessing">Information about fixed processing restrictions. The resource needs to be filled for all variants because those are the maximum possible strips per device</param>
        /// <param name="effects">Information about effects processing restrictions. The resource needs only to be filled for the variants which are at least allowed to have one effect rack</param>
        public DspContract(DspHardwareVariant[] hardwareVariants = null, FixedProcessingResource fixedProcessing = null, EffectsResource effects = null)
        {
            // Null arguments become empty objects, so the three properties never return null; an
            // empty variant array means no hardware variant is allowed.
            HardwareVariants = hardwareVariants ?? new DspHardwareVariant[0];
            FixedProcessing = fixedProcessing ?? new FixedProcessingResource();
            Effects = effects ?? new EffectsResource();
        }

        /// <summary>
        /// Get all hardware variants that are allowed by this contract
        /// </summary>
        public DspHardwareVariant[] HardwareVariants
        {
            get { return variants; }
            private set { variants = value; }
        }

        /// <summary>
        /// Information about fixed processing restrictions.
        /// </summary>
        public FixedProcessingResource FixedProcessing
        {
            get { return fixedProcessingResource; }
            private set { fixedProcessingResource = value; }
        }

        /// <summary>
        /// Information about effects processing restrictions.
        /// </summary>
        public EffectsResource Effects
        {
            get { return effectsResource; }
            private set { effectsResource = value; }
        }

        /// <summary>
        /// Creates a copy of this contract and kicks all not allowed hardware variants out
        /// </summary>
        /// <param name="allowedHardwareVariants">List of tile that should be allowed</param>
        /// <returns></returns>
        public DspContract CopyAndFilterHardwareVariants(IEnumerable<DspHardwareVariant> allowedHardwareVariants)
        {
            // Only variants present in both lists survive, in the order of the argument, with
            // duplicates removed by Intersect; an argument that names variants outside this
            // contract cannot widen it.
            return new DspContract(allowedHardwareVariants.Intersect(HardwareVariants).ToArray(), FixedProcessing, Effects);
        }

        /// <summary>
        /// Types that need fixed processing reservation
        /// </summary>
        public enum FixedProcessingType
        {
            /// <summary>
            /// Adder block
            /// </summary>
            Adder,

            /// <summary>
            /// All pass block
            /// </summary>
            AllPass,

            /// <summary>
            /// Auto fader block
            /// </summary>
            AutoFader,

            /// <summary>
            /// Auto mix group block
            /// </summary>
            AutoMixGroup,

            /// <summary>
            /// Auto mix member block
            /// </summary>
            AutoMixMember,

            /// <summary>
            /// Bus block
            /// </summary>
            Bus,

            /// <summary>
            /// Compressor block
            /// </summary>
            Comp,

            /// <summary>
            /// Dynamics 1 block
            /// </summary>
            Dynamics1,

            /// <summary>
            /// Dynamics 2 block
            /// </summary>
            Dynamics2,

            /// <summary>
            /// EQ block
            /// </summary>
            Eq,

            /// <summary>
            /// Fader block
            /// </summary>
            Fader,

            /// <summary>
            /// Gate block
            /// </summary>
            Gate,

            /// <summary>
            /// Long delay block
            /// </summary>
            LongDelay,

            /// <summary>
            /// Sample meter block
            /// </summary>
            SampleMeter,

            /// <summary>
            /// Monitor section
            /// </summary>
            MonitorSection,

            /// <summary>
            /// Studio monitor
            /// </summary>
            StudioMonitor,

            /// <summary>
            /// Overlay (8ch per 1U)
            /// </summary>
            FFTOverlay
        }

        /// <summary>
        /// This class holds all information about fixed processing restrictions for a hardware variant
        /// </summary>
        public class FixedProcessingResource
        {
            /// <summary>
            /// Use constructor parameter for filling instead of adding afterwards
            /// </summary>
            /// <param name="resource">Contains for each processing type a dictionary in which for each supported sample rate the number of available processing fields is saved</param>
            public FixedProcessingResource(Dictionary<FixedProcessingType, Dictionary<SampleRate, int>> resource = null)
            {
                // The limits are copied into a dictionary owned by this object, so later changes
                // to the outer caller dictionary do not reach it; the inner per-sample-rate
                // dictionaries are the same instances.
                processingLimits = new Dictionary<FixedProcessingType, Dictionary<SampleRate, int>>();
                if (resource != null)
                {
                    processingLimits.AddRange(resource);
                }
            }

            /// <summary>
            /// Internal collection of any fixed processing limitations
            /// </summary>
            private readonly Dictionary<FixedProcessingType, Dictionary<SampleRate, int>> processingLimits;

            /// <summary>
            /// Returns the number of available fields of a processing type at a sample rate, or 0
            /// when either key is absent, so an unlisted type or rate counts as not available.
            /// </summary>
            public int GetNum(FixedProcessingType type, SampleRate sampleRate)
            {
                if (!processingLimits.ContainsKey(type) || !processingLimits[type].ContainsKey(sampleRate))
                {
                    return 0;
                }

                return processingLimits[type][sampleRate];
            }
        }

        /// <summary>
        /// This class holds all information about effect processing restrictions for a hardware variant
        /// </summary>
        public class EffectsResource
        {
            /// <summary>
            /// Internal collection of costs for an effects rack, depending on sample rate
            /// </summary>
            private readonly Dictionary<SampleRate, double> totalCosts;

            /// <summary>
            /// Use constructor parameter for filling instead of adding afterwards
            /// </summary>
            /// <param name="resource">Contains for each effects rack type a dictionary in which the number of allowed effect racks is saved for each sample rate</param>
            /// <param name="totalCostResource">Total dsp costs in percent for each sample rate</param>
            public EffectsResource(Dictionary<EffectsRackType, Dictionary<SampleRate, TypeResource>> resource = null, Dictionary<SampleRate, double> totalCostResource = null)
            {
                // As with fixed processing, the outer dictionaries are copied, but the inner
                // per-sample-rate dictionaries stay shared with the caller.
                rackLimits = new Dictionary<EffectsRackType, Dictionary<SampleRate, TypeResource>>();
                if (resource != null)
                {
                    rackLimits.AddRange(resource);
                }

                totalCosts = new Dictionary<SampleRate, double>();
                if (totalCostResource != null)
                {
                    totalCosts.AddRange(totalCostResource);
                }
            }

            /// <summary>
            /// Gets the total max cost for all racks for the given sample rate
            /// </summary>
            /// <param name="sampleRate"></param>
            /// <returns></returns>
            public double GetTotalCostResource(SampleRate sampleRate)
            {
                // A missing sample rate yields NaN rather than 0, so every comparison against the
                // budget is false; callers must test with double.IsNaN instead of relying on a
                // less-than check.
                if (!totalCosts.ContainsKey(sampleRate))
                {
                    return double.NaN;
                }

                return totalCosts[sampleRate];
            }

            /// <summary>
            /// Internal collection of any effect rack limitations
            /// </summary>
            private readonly Dictionary<EffectsRackType, Dictionary<SampleRate, TypeResource>> rackLimits;

            /// <summary>
            /// Gets the maximum number of effect racks, allowed for a specific type and sample rate.
            /// </summary>
            /// <param name="type">Type of effect rack</param>
            /// <param name="sampleRate">Sample rate</param>
            /// <returns>Maximum number of effect racks allowed by this contract and hardware variant 0 if no limitation does exist for the combination type-sample rate.</returns>
            public int GetMaxNum(EffectsRackType type, SampleRate sampleRate)
            {
                // A missing type or sample rate gives 0, meaning no rack of that type is allowed
                // at that rate.
                if (!rackLimits.ContainsKey(type) || !rackLimits[type].ContainsKey(sampleRate))
                {
                    return 0;
                }

                return rackLimits[type][sampleRate].MaxNum;
            }

            /// <summary>
            /// Gets the cost for this effect processing type.
            /// </summary>
            /// <param name="type">Effect processing type</param>
            /// <param name="sampleRate">Sample rate</param>
            /// <returns>Cost given as floating point number. 1.0 corresponds to 100%.</returns>
            public double GetCost(EffectsRackType type, SampleRate sampleRate)
            {
                // A missing type or sample rate gives a very large cost instead of 0, so any
                // budget check on costs, where 1.0 is 100%, rejects the rack rather than treating
                // it as free.
                if (!rackLimits.ContainsKey(type) || !rackLimits[type].ContainsKey(sampleRate))
                {
                    return 999999999.0;
                }

                return rackLimits[type][sampleRate].Cost;
            }

            /// <summary>
            /// Struct that holds information about maximunm number and cost
            /// </summary>
            public struct TypeResource
            {
                /// <summary>
                /// Number of this effect rack that are possible per hardware variant
                /// </summary>
                private int maxNum;

                /// <summary>
                /// Number of this effect rack that are possible per hardware variant
                /// </summary>
                public int MaxNum
                {
                    // Being a struct, a TypeResource read from the dictionary is a copy; setting
                    // MaxNum on it does not change the stored value.
                    get { return maxNum; }
                    set { maxNum = value; }
                }

                /// <summary>
                /// Cost for this effect rack
                /// </summary>
                private double cost;

                /// <summary>
                /// Cost for this effect rack
                /// </summary>
                public double Cost
                {
                    // Expressed as a fraction of the DSP, so 0.25 takes a quarter of the budget;
                    // four racks at 0.25 exactly fill a total of 1.0.
                    get { return cost; }
                    set { cost = value; }
                }
            }
        }
    }
}
