using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration
{
    /// <summary>
    /// The DSP contracts of the console models: how many fixed processing blocks and effects racks
    /// a DSP engine runs, at each sample rate. No model holds limits of its own here, so every
    /// model gets the maximum numbers, on every known hardware variant.
    /// </summary>
    public static class ConsoleDspContracts
    {
        /// <summary>Fixed processing blocks of each type at 44.1/48 kHz; half of it at 88.2/96 kHz.</summary>
        private const int MaxFixedProcessingBlocks = 64;

        /// <summary>Effects racks of each type at 44.1/48 kHz; half of it at 88.2/96 kHz.</summary>
        private const int MaxEffectsRacks = 8;

        private static readonly SampleRate[] singleRates = { SampleRate.Rate44_1KHZ, SampleRate.Rate48KHZ };
        private static readonly SampleRate[] doubleRates = { SampleRate.Rate88_2KHZ, SampleRate.Rate96KHZ };

        /// <summary>
        /// The contract that sizes everything at its largest: every fixed processing type and every
        /// effects rack type, each rack costing an equal share of the DSP.
        /// </summary>
        public static DspContract MaxNumbersDspContract { get; } = CreateMaxNumbersDspContract();

        public static DspContract GetDspContract(Model model)
        {
            return MaxNumbersDspContract;
        }

        /// <summary>True when the model's contract allows the DSP's hardware variant.</summary>
        public static bool ModelIsCompatibleWithDsp(Model model, DspHardwareVariant dspHardwareVariant)
        {
            return GetDspContract(model).HardwareVariants.Contains(dspHardwareVariant);
        }

        private static DspContract CreateMaxNumbersDspContract()
        {
            var fixedProcessing = Enum.GetValues(typeof(DspContract.FixedProcessingType)).Cast<DspContract.FixedProcessingType>()
                .ToDictionary(type => type, type => PerRate(MaxFixedProcessingBlocks, n => n));
            var effects = Enum.GetValues(typeof(EffectsRackType)).Cast<EffectsRackType>().Distinct()
                .ToDictionary(type => type, type => PerRate(MaxEffectsRacks, n => new DspContract.EffectsResource.TypeResource { MaxNum = n, Cost = 1.0 / n }));
            var totalCosts = singleRates.Concat(doubleRates).ToDictionary(rate => rate, rate => 1.0);
            var variants = Enum.GetValues(typeof(DspHardwareVariant)).Cast<DspHardwareVariant>().Where(v => v != DspHardwareVariant.Unknown).ToArray();
            return new DspContract(variants, new DspContract.FixedProcessingResource(fixedProcessing), new DspContract.EffectsResource(effects, totalCosts));
        }

        private static Dictionary<SampleRate, T> PerRate<T>(int max, Func<int, T> make)
        {
            var perRate = singleRates.ToDictionary(rate => rate, rate => make(max));
            foreach (var rate in doubleRates)
                perRate[rate] = make(max / 2);
            return perRate;
        }
    }
}
