/*
 * Builds the full-size sub-synth view model. It holds four Band children, a row of four
 * band-select switches for the frequency page, and selectable real controls for sub gain, LF boost
 * and the frequency page's centre frequency, bandwidth and gain. The constructor creates and
 * registers every child. LoadInScope later binds the children by name through an AssignerScope.
 * The band count comes from one constant through the shared bandNumbers sequence, which keeps the
 * bands, the select switches and their names aligned.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Other
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    public class SubSynthViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private const int Band_Count = 4;

        public SubSynthViewModel()
        {
            // bandNumbers is a static field, so it is initialised before this instance constructor
            // runs even though it is declared further down. It is a lazy Range, so each use
            // enumerates it again from 1.
            Bands = bandNumbers.Select(band => new Band(band))
                               .ToArray();

            // The lambda ignores the band number and uses the sequence only to make one switch per
            // band. Index i of this array belongs to band i + 1.
            FreqPageBandSelect = bandNumbers.Select(band => new LedSwitchAssignerControlViewModel())
                                            .ToArray();

            // The array passed to Concat is built eagerly, so the properties assigned inside it
            // are set here. The Concat chain itself is evaluated only by the foreach below.
            var viewModels = Bands.Concat<ViewModel>(FreqPageBandSelect)
                                  .Concat(new ViewModel[] {
                                      SubGain      = new SelectableRealAssignerControlData(),
                                      LfBoost      = new SelectableRealAssignerControlData(),

                                      FreqPageView       = new LedSwitchAssignerControlViewModel(),
                                      FreqPageCentreFreq = new SelectableRealAssignerControlData(),
                                      FreqPageBandwidth  = new SelectableRealAssignerControlData(),
                                      FreqPageGain       = new SelectableRealAssignerControlData(),
                                  });

            foreach (var viewModel in viewModels)
            {
                AddChildren(new[] {viewModel});
            }
        }
        
        static readonly IEnumerable<int> bandNumbers =
            Enumerable.Range(1, Band_Count);
        
        public EffectsRackType EffectType => EffectsRackType.SubSynth;
        
        public Band[] Bands { get; private set; }

        public SelectableRealAssignerControlData    SubGain { get; private set; }
        public SelectableRealAssignerControlData    LfBoost { get; private set; }

        public LedSwitchAssignerControlViewModel    FreqPageView { get; private set; }
        public LedSwitchAssignerControlViewModel[]  FreqPageBandSelect { get; private set; }

        public SelectableRealAssignerControlData    FreqPageCentreFreq { get; private set; }
        public SelectableRealAssignerControlData    FreqPageBandwidth { get; private set; }
        public SelectableRealAssignerControlData    FreqPageGain { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            LoadAllScopedChildren(assignerScope);
            // Each key is looked up as FreqPageBandSelect[band - 1], so band 1 maps index 0 to
            // "FreqPageSelectBand1". The cast gives the dictionary the IBuildsAssignerControl key
            // type that the call takes. Unlike the Band controls, these names use no ".Band"
            // suffix.
            assignerScope.BuildAssignerControls(
                bandNumbers.ToDictionary(
                    band => FreqPageBandSelect[band - 1] as IBuildsAssignerControl,
                    band => "FreqPageSelectBand" + band
                )
            );

            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string> {
                {SubGain, "SubGain"},
                {LfBoost, "LfBoost"},
                {FreqPageView, "FreqPageView"},
                {FreqPageCentreFreq, "FreqPageCentreFreq"},
                {FreqPageBandwidth, "FreqPageBandwidth"},
                {FreqPageGain, "FreqPageGain"},
            });
        }

        public class Band : ContainerViewModel, ILoadsInAssignerScope
        {
            private readonly int band;

            public Band(int band)
            {
                this.band = band;

                // Reset and In must be assigned earlier in this initializer than MultiSwitch.
                // Element initializers run in order, and MultiSwitch captures both instances, so
                // moving it up would hand it nulls.
                AddChildren(new ViewModel[] {
                    Reset      = new LedSwitchAssignerControlViewModel(),

                    In         = new LedSwitchAssignerControlViewModel(),
                    MultiSwitch = new MultiSwitchViewModel(
                        new [] {In, Reset}
                    ),

                    Gain       = new SelectableRealAssignerControlData(),
                    Meter      = new MeterViewModel {
                        ShowOverload = false,
                        MaxDisplayBars = 1
                    }
                });
            }
            
            public LedSwitchAssignerControlViewModel In { get; private set; }
            public LedSwitchAssignerControlViewModel Reset { get; private set; }
            public MultiSwitchViewModel              MultiSwitch { get; private set; }
            public SelectableRealAssignerControlData Gain { get; private set; }

            public MeterViewModel                    Meter { get; private set; }
            
            public void LoadInScope(AssignerScope assignerScope)
            {
                // Band 4 gives ".Band4", so Gain here binds as "Gain.Band4".
                var suffix = ".Band" + band;

                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string> {
                    {Reset, "Reset" + suffix},
                    {In,    "In" + suffix},
                    {Gain,  "Gain" + suffix},
                    {Meter, "Meter" + suffix},
                });
            }
        }
    }
}
