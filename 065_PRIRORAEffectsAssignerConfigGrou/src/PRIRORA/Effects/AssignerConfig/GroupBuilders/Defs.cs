using PRIRORA.NetworkTypes;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
    /// <summary>
    /// Shared settings of the effects group builders: the regularity that the enhancer's and the FFT analyser's
    /// functions are registered with (EffectsGroups.EnhancerFftAnalyserAndFlangers.cs).
    /// </summary>
    internal static class Defs
    {
        /// <summary>The regularity of the effects' on/off and value functions.</summary>
        public const AssignerRegularity OnOffRegularity = AssignerRegularity.Switch;
    }
}
