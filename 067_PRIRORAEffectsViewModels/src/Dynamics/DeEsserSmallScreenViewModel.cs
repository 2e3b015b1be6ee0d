/*
 * Builds the small-screen view model for a de-esser panel: three real-value controls with matching
 * label displays, LED switches for compression mode, filter type, side-chain solo and external
 * key, and an attenuation meter. The constructor creates and registers every control as a child,
 * and LoadInScope passes the same instances to an assigner scope under string names, several of
 * which differ from the property names.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Dynamics
{
    /// <summary>
    /// Same container-plus-scope arrangement as the bus compressor view model, but the controls sit
    /// behind properties with private setters instead of readonly fields.
    /// </summary>
    public class DeEsserSmallScreenViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Not readonly; they are written only through the private setters, and only the
        /// constructor calls those setters here.
        /// </summary>
        private RealAssignerControlViewModel threshold;
        private RealAssignerControlViewModel ratio;
        private RealAssignerControlViewModel freq;
        private LabelDisplayViewModel thresholdDisplay;
        private LabelDisplayViewModel ratioDisplay;
        private LabelDisplayViewModel freqDisplay;
        private LedSwitchAssignerControlViewModel compModeBandSplit;
        private LedSwitchAssignerControlViewModel compModeBroadBand;
        private LedSwitchAssignerControlViewModel filterTypeHighPass;
        private LedSwitchAssignerControlViewModel filterTypeBandPass;
        private LedSwitchAssignerControlViewModel sideChainSolo;
        private LedSwitchAssignerControlViewModel useExternalKey;
        private MeterViewModel attenuationMeter;

        /// <summary>
        /// Each control is created through its property setter inside the array, so field, property
        /// and child list all refer to one instance; 13 controls in total, matching the 13 pairs in
        /// LoadInScope.
        /// </summary>
        public DeEsserSmallScreenViewModel()
        {
            // The trailing comma after the meter is legal in a C# array initializer and adds no
            // element.
            AddChildren(new UIFramework.ViewModel[]
            {
                Threshold = new RealAssignerControlViewModel(),
                ThresholdDisplay = new LabelDisplayViewModel(),
                Ratio = new RealAssignerControlViewModel(),
                RatioDisplay = new LabelDisplayViewModel(),
                Freq = new RealAssignerControlViewModel(),
                FreqDisplay = new LabelDisplayViewModel(),
                CompModeBandSplit = new LedSwitchAssignerControlViewModel(),
                CompModeBroadBand = new LedSwitchAssignerControlViewModel(),
                FilterTypeHighPass = new LedSwitchAssignerControlViewModel(),
                FilterTypeBandPass = new LedSwitchAssignerControlViewModel(),
                SideChainSolo = new LedSwitchAssignerControlViewModel(),
                UseExternalKey = new LedSwitchAssignerControlViewModel(),
                AttenuationMeter = new MeterViewModel(),
            });
        }

        public EffectsRackType EffectType => EffectsRackType.DeEsser;
        /// <summary>
        /// Constant relative image path with escaped backslashes, in the same form as the bus
        /// compressor banner path.
        /// </summary>
        public string DeEsserImage => "Dynamics\\DeEsser\\DeEsser-57.png";

        public RealAssignerControlViewModel Threshold { get => threshold; private set => threshold = value; }

        public RealAssignerControlViewModel Ratio { get => ratio; private set => ratio = value; }

        public RealAssignerControlViewModel Freq { get => freq; private set => freq = value; }

        public LabelDisplayViewModel ThresholdDisplay { get => thresholdDisplay; private set => thresholdDisplay = value; }

        public LabelDisplayViewModel RatioDisplay { get => ratioDisplay; private set => ratioDisplay = value; }

        public LabelDisplayViewModel FreqDisplay { get => freqDisplay; private set => freqDisplay = value; }

        /// <summary>
        /// The two compression-mode switches, like the two filter-type switches below, are separate
        /// controls; nothing in this class keeps only one of each pair on.
        /// </summary>
        public LedSwitchAssignerControlViewModel CompModeBandSplit { get => compModeBandSplit; private set => compModeBandSplit = value; }

        public LedSwitchAssignerControlViewModel CompModeBroadBand { get => compModeBroadBand; private set => compModeBroadBand = value; }

        public LedSwitchAssignerControlViewModel FilterTypeHighPass { get => filterTypeHighPass; private set => filterTypeHighPass = value; }

        public LedSwitchAssignerControlViewModel FilterTypeBandPass { get => filterTypeBandPass; private set => filterTypeBandPass = value; }

        public LedSwitchAssignerControlViewModel SideChainSolo { get => sideChainSolo; private set => sideChainSolo = value; }

        public LedSwitchAssignerControlViewModel UseExternalKey { get => useExternalKey; private set => useExternalKey = value; }

        public MeterViewModel AttenuationMeter { get => attenuationMeter; private set => attenuationMeter = value; }

        /// <summary>
        /// Virtual, and it dereferences assignerScope directly, so a null scope throws
        /// NullReferenceException.
        /// </summary>
        public virtual void LoadInScope(AssignerScope assignerScope)
        {
            // The strings are literal binding names, not derived from the properties:
            // CompModeBandSplit is bound as "Split", the filter switches as "HP" and "BP", and the
            // two buttons with a "Button" suffix, so renaming a property leaves its binding
            // unchanged while editing a string changes it; a duplicate key throws
            // ArgumentException from Dictionary.Add.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                {Threshold, "Threshold"},
                {ThresholdDisplay, "ThresholdDisplay"},
                {Ratio, "Ratio"},
                {RatioDisplay, "RatioDisplay"},
                {Freq, "Freq"},
                {FreqDisplay, "FreqDisplay"},
                {CompModeBandSplit, "Split"},
                {CompModeBroadBand, "Broad"},
                {FilterTypeHighPass, "HP"},
                {FilterTypeBandPass, "BP"},
                {SideChainSolo, "SideChainSoloButton"},
                {UseExternalKey, "UseExternalKeyButton"},
                {AttenuationMeter, "AttenuationMeter"}
            });
        }
    }
}
