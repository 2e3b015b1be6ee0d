/*
 * Holds the view model for a compact dynamic EQ screen. The constructor maps the requested band
 * count to an effects-rack type. It then creates every switch, knob, label and meter, and adds
 * them as children of the container. When an assigner scope loads the model, LoadInScope binds
 * each of those same child instances to a control by a string name. The same four band button
 * pairs and four meters exist whatever the band count; only EffectType and NumberOfBands differ
 * between layouts.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Dynamics
{
    /// <summary>
    /// Implementing ILoadsInAssignerScope makes LoadInScope the point where an assigner scope binds
    /// this model's controls.
    /// </summary>
    public class DynamicEqSmallScreenViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Backing field for NumberOfBands; it is written only through that property's setter.
        /// </summary>
        private int numberOfBands;

        /// <summary>
        /// The band count defaults to 4. For example, 2 selects DynamicEqTwoBand. Any value other
        /// than 1 or 2, such as 3, 0 or -1, keeps DynamicEqFourBand while still being stored as
        /// NumberOfBands.
        /// </summary>
        public DynamicEqSmallScreenViewModel(int numberOfBands = 4)
        {
            EffectType = EffectsRackType.DynamicEqFourBand;

            // These two separate checks cannot both match, so the later one never overrides the
            // earlier.
            if (numberOfBands == 1)
            {
                EffectType = EffectsRackType.DynamicEqOneBand;
            }
            if (numberOfBands == 2)
            {
                EffectType = EffectsRackType.DynamicEqTwoBand;
            }

            // This goes through the property setter, so a NumberOfBands change notification is
            // raised during construction, after EffectType is already fixed.
            NumberOfBands = numberOfBands;

            // Each assignment inside the argument list both sets a property and passes that same
            // instance to AddChildren. This way the named properties and the container's children
            // refer to the same objects. All controls are created even for one- or two-band
            // layouts.
            AddChildren
                (
                    UseExternalKey = new LedSwitchAssignerControlViewModel(),
                    ScSolo = new LedSwitchAssignerControlViewModel(),
                    Bell = new LedSwitchAssignerControlViewModel(),
                    LShelf = new LedSwitchAssignerControlViewModel(),
                    HShelf = new LedSwitchAssignerControlViewModel(),
                    Band1Reset = new LedSwitchAssignerControlViewModel(),
                    Band1Select = new LedSwitchAssignerControlViewModel(),
                    Band2Reset = new LedSwitchAssignerControlViewModel(),
                    Band2Select = new LedSwitchAssignerControlViewModel(),
                    Band3Reset = new LedSwitchAssignerControlViewModel(),
                    Band3Select = new LedSwitchAssignerControlViewModel(),
                    Band4Reset = new LedSwitchAssignerControlViewModel(),
                    Band4Select = new LedSwitchAssignerControlViewModel(),
                    Freq = new RealAssignerControlViewModel(),
                    Q = new RealAssignerControlViewModel(),
                    Gain = new RealAssignerControlViewModel(),
                    Threshold = new RealAssignerControlViewModel(),
                    Ratio = new RealAssignerControlViewModel(),
                    Attack = new RealAssignerControlViewModel(),
                    Release = new RealAssignerControlViewModel(),
                    FreqDisplay = new LabelDisplayViewModel(),
                    QDisplay = new LabelDisplayViewModel(),
                    GainDisplay = new LabelDisplayViewModel(),
                    ThresholdDisplay = new LabelDisplayViewModel(),
                    RatioDisplay = new LabelDisplayViewModel(),
                    AttackDisplay = new LabelDisplayViewModel(),
                    ReleaseDisplay = new LabelDisplayViewModel(),
                    Meter1 = new MeterViewModel(),
                    Meter2 = new MeterViewModel(),
                    Meter3 = new MeterViewModel(),
                    Meter4 = new MeterViewModel()
                );
        }

        /// <summary>
        /// Constant relative image paths with backslash separators, one per band layout; this class
        /// does not choose which one is shown.
        /// </summary>
        public string DynamicEq1BandImage => "Dynamics\\DynamicEQ\\Dyn-EQ-1-57.png";

        public string DynamicEq2BandImage => "Dynamics\\DynamicEQ\\Dyn-EQ-2-57.png";

        public string DynamicEq4BandImage => "Dynamics\\DynamicEQ\\Dyn-EQ-4-57.png";

        public LedSwitchAssignerControlViewModel UseExternalKey { get; private set; }

        public LedSwitchAssignerControlViewModel ScSolo { get; private set; }

        public LedSwitchAssignerControlViewModel Bell { get; private set; }

        public LedSwitchAssignerControlViewModel LShelf { get; private set; }

        public LedSwitchAssignerControlViewModel HShelf { get; private set; }

        public LedSwitchAssignerControlViewModel Band1Select { get; private set; }

        public LedSwitchAssignerControlViewModel Band2Select { get; private set; }

        public LedSwitchAssignerControlViewModel Band3Select { get; private set; }

        public LedSwitchAssignerControlViewModel Band4Select { get; private set; }

        public LedSwitchAssignerControlViewModel Band1Reset { get; private set; }

        public LedSwitchAssignerControlViewModel Band2Reset { get; private set; }

        public LedSwitchAssignerControlViewModel Band3Reset { get; private set; }

        public LedSwitchAssignerControlViewModel Band4Reset { get; private set; }

        public RealAssignerControlViewModel Freq { get; private set; }

        public RealAssignerControlViewModel Q { get; private set; }

        public RealAssignerControlViewModel Gain { get; private set; }

        public RealAssignerControlViewModel Threshold { get; private set; }

        public RealAssignerControlViewModel Ratio { get; private set; }

        public RealAssignerControlViewModel Attack { get; private set; }

        public RealAssignerControlViewModel Release { get; private set; }

        public LabelDisplayViewModel FreqDisplay { get; private set; }

        public LabelDisplayViewModel QDisplay { get; private set; }

        public LabelDisplayViewModel GainDisplay { get; private set; }

        public LabelDisplayViewModel ThresholdDisplay { get; private set; }

        public LabelDisplayViewModel RatioDisplay { get; private set; }

        public LabelDisplayViewModel AttackDisplay { get; private set; }

        public LabelDisplayViewModel ReleaseDisplay { get; private set; }

        public MeterViewModel Meter1 { get; private set; }

        public MeterViewModel Meter2 { get; private set; }

        public MeterViewModel Meter3 { get; private set; }

        public MeterViewModel Meter4 { get; private set; }

        /// <summary>
        /// Set only in the constructor, from the band count, and never changed afterwards.
        /// </summary>
        public EffectsRackType EffectType { get; private set; }

        public int NumberOfBands
        {
            get
            {
                return numberOfBands;
            }
            set
            {
                numberOfBands = value;
                // The notification is raised on every assignment, even when the new value equals
                // the old one.
                OnPropertyChanged("NumberOfBands");
            }
        }

        /// <summary>
        /// Each child is passed to BuildAssignerControls keyed by its instance and paired with a
        /// control name. A dictionary initializer throws ArgumentException if the same key is added
        /// twice, so every control may appear only once. Band 3 and 4 buttons and all four meters
        /// are mapped even when fewer bands are in use. The method is virtual, so a subclass can
        /// change or extend the mapping.
        /// </summary>
        public virtual void LoadInScope(AssignerScope assignerScope)
        {
            // Dotted names like "F1Button.PressHoldButton" and "F1Button.BandSelect" give a band's
            // reset and select switches the same prefix with different suffixes.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { UseExternalKey, "UseExternalKeyButton" },
                { ScSolo, "SideChainSoloButton" },
                { Bell, "Bell" },
                { LShelf, "LShelf" },
                { HShelf, "HShelf" },

                { Band1Reset, "F1Button.PressHoldButton" },
                { Band1Select, "F1Button.BandSelect" },
                { Band2Reset, "F2Button.PressHoldButton" },
                { Band2Select, "F2Button.BandSelect" },
                { Band3Reset, "F3Button.PressHoldButton" },
                { Band3Select, "F3Button.BandSelect" },
                { Band4Reset, "F4Button.PressHoldButton" },
                { Band4Select, "F4Button.BandSelect" },

                { Freq, "Freq" },
                { Q, "Q" },
                { Gain, "Gain" },
                { Threshold, "Threshold" },
                { Ratio, "Ratio" },
                { Attack, "Attack" },
                { Release, "Release" },

                { FreqDisplay, "FreqDisplay" },
                { QDisplay, "QDisplay" },
                { GainDisplay, "GainDisplay" },
                { ThresholdDisplay, "ThresholdDisplay" },
                { RatioDisplay, "RatioDisplay" },
                { AttackDisplay, "AttackDisplay" },
                { ReleaseDisplay, "ReleaseDisplay" },

                { Meter1, "Meter1" },
                { Meter2, "Meter2" },
                { Meter3, "Meter3" },
                { Meter4, "Meter4" }
            });
        }
    }
}
