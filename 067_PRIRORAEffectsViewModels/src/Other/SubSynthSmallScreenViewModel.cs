/*
 * Builds the compact sub-synth view model: four Band children, plus a sub-gain control and an
 * LF-boost control, each paired with a label display. The constructor creates every child and
 * registers it with AddChildren. Nothing is bound to a control name until LoadInScope is called
 * with an AssignerScope. Binding runs in two stages: LoadAllScopedChildren goes first, and then
 * the outer four controls are mapped to fixed names. Each Band maps its own nine controls to names
 * that carry a per-band suffix.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Other
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    public class SubSynthSmallScreenViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private const int Band_Count = 4;

        public SubSynthSmallScreenViewModel()
        {
            // Band numbers run from 1 to 4, not 0 to 3. Band.LoadInScope uses the number as the
            // name suffix, so band 1 yields names such as "In.Band1".
            Bands = Enumerable.Range(1, 4)
                              .Select(band => new Band(band))
                              .ToArray();

            // The property assignments inside the array initializer run before AddChildren is
            // called, so SubGain, LfBoost and their labels are already set when the children are
            // registered. The bands are added ahead of them.
            AddChildren(Bands.Concat(new ViewModel[] {
                SubGain      = new RealAssignerControlViewModel(),
                SubGainLabel = new LabelDisplayViewModel(),

                LfBoost      = new RealAssignerControlViewModel(),
                LfBoostLabel = new LabelDisplayViewModel(),
            }));
        }
        
        public EffectsRackType EffectType => EffectsRackType.SubSynth;
        
        public Band[] Bands { get; private set; }

        public RealAssignerControlViewModel SubGain { get; private set; }
        public LabelDisplayViewModel        SubGainLabel { get; private set; }

        public RealAssignerControlViewModel LfBoost { get; private set; }
        public LabelDisplayViewModel        LfBoostLabel { get; private set; }

        /// <summary>
        /// This method is virtual, so a subclass can change how this screen binds. The dictionary
        /// keys are the control instances, so each key must be a distinct object; the constructor
        /// creates a new one for every property.
        /// </summary>
        public virtual void LoadInScope(AssignerScope assignerScope)
        {
            LoadAllScopedChildren(assignerScope);
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string> {
                {SubGain, "SubGain"},
                {SubGainLabel, "SubGainLabel"},
                {LfBoost, "LfBoost"},
                {LfBoostLabel, "LfBoostLabel"},
            });
        }

        public class Band : ContainerViewModel, ILoadsInAssignerScope
        {
            private readonly int band;

            public Band(int band)
            {
                this.band = band;

                AddChildren(new ViewModel[] {
                    In             = new LedSwitchAssignerControlViewModel(),
                    Reset          = new LedSwitchAssignerControlViewModel(),

                    Gain           = new RealAssignerControlViewModel(),
                    GainLabel      = new LabelDisplayViewModel(),

                    CentreFreq      = new RealAssignerControlViewModel(),
                    CentreFreqLabel = new LabelDisplayViewModel(),

                    Bandwidth       = new RealAssignerControlViewModel(),
                    BandwidthLabel  = new LabelDisplayViewModel(),

                    Meter           = new MeterViewModel(),
                });
            }
            
            public LedSwitchAssignerControlViewModel    In { get; private set; }
            public LedSwitchAssignerControlViewModel    Reset { get; private set; }

            public RealAssignerControlViewModel         Gain { get; private set; }
            public LabelDisplayViewModel                GainLabel { get; private set; }

            public RealAssignerControlViewModel         CentreFreq { get; private set; }
            public LabelDisplayViewModel                CentreFreqLabel { get; private set; }

            public RealAssignerControlViewModel         Bandwidth { get; private set; }
            public LabelDisplayViewModel                BandwidthLabel { get; private set; }

            public MeterViewModel                       Meter { get; private set; }
            
            public void LoadInScope(AssignerScope assignerScope)
            {
                // For band 2 the suffix is ".Band2", which gives names like
                // "CentreFreqLabel.Band2". Every Band uses the same base names, so only this
                // suffix keeps the four bands' bindings apart.
                var suffix = ".Band" + band;

                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string> {
                    {In, "In" + suffix},
                    {Reset, "Reset" + suffix},
                    {Gain, "Gain" + suffix},
                    {GainLabel, "GainLabel" + suffix},
                    {CentreFreq, "CentreFreq" + suffix},
                    {CentreFreqLabel, "CentreFreqLabel" + suffix},
                    {Bandwidth, "Bandwidth" + suffix},
                    {BandwidthLabel, "BandwidthLabel" + suffix},
                    {Meter, "Meter" + suffix},
                });
            }
        }
    }
}
