/*
 * Holds the view model for one numbered dynamics section of a details window: compressor, limiter,
 * de-esser and gate sub-panels, their in/reset/DSP switches, gain meters, DSP usage and ten
 * group-selector LEDs. The constructor creates all children and registers the section's selector
 * LED, and Load then binds the own controls to assigner controls under a "Dynamics{n}." scope and
 * only afterwards subscribes to the group-selector and mode LEDs. SelectGroups turns on exactly
 * one group selector, chosen from the de-ess mode, limiter mode, filters display flag and the
 * gate-or-compressor page. Group-selector changes feed back into CompPageSelected,
 * GatePageSelected and the remembered last page, which SelectGroups uses when no page is given.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Presets;
using PRIRORA.ViewModel.Routing;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    /// <summary>
    /// A selectable panel whose selection LED also announces this section to the path presets.
    /// </summary>
    public class DynamicsSectionViewModel : SelectablePanelViewModel
    {
        /// <summary>
        /// Receives SetAvailableSection calls when this section's selector LED turns on.
        /// </summary>
        readonly PathPresetsViewModel pathPresets;
        /// <summary>
        /// Written only through the internal PathRouting setter; this class does not read it.
        /// </summary>
        SingleSubjectRoutingViewModel pathRouting;
        readonly LedAssignerControlViewModel keyIsRoutable;
        /// <summary>
        /// The ten selectors below are switched on one at a time by SelectGroups. The four
        /// compressor-page and four gate-page ones drive OnCompGroupsChanged and
        /// OnGateGroupsChanged; the two de-esser ones feed neither handler.
        /// </summary>
        readonly LedSwitchAssignerControlViewModel selectCompressorGroups;
        readonly LedSwitchAssignerControlViewModel selectCompressorFilterGroups;
        readonly LedSwitchAssignerControlViewModel selectLimiterGroups;
        readonly LedSwitchAssignerControlViewModel selectLimiterFilterGroups;
        readonly LedSwitchAssignerControlViewModel selectGateCompressorGroups;
        readonly LedSwitchAssignerControlViewModel selectGateCompressorFilterGroups;
        readonly LedSwitchAssignerControlViewModel selectGateLimiterGroups;
        readonly LedSwitchAssignerControlViewModel selectGateLimiterFilterGroups;
        readonly LedSwitchAssignerControlViewModel selectDeEsserGroups;
        readonly LedSwitchAssignerControlViewModel selectDeEsserFilterGroups;
        /// <summary>
        /// Used both in assigner and view-control names and to pick Processor1Dynamics (when 1) or
        /// Processor2Dynamics (any other value).
        /// </summary>
        readonly int sectionNumber;
        /// <summary>
        /// Kept in SelectableViewControls, not in the children list, so it is not part of
        /// AddChildren.
        /// </summary>
        readonly LedSwitchAssignerControlViewModel selected;
        readonly LedSwitchAssignerControlViewModel allocateDsp;
        readonly LedSwitchAssignerControlViewModel compLimiterIn;
        readonly LedSwitchAssignerControlViewModel compLimiterReset;
        /// <summary>
        /// All three multi-switches include the same AllocateDsp control alongside their own in and
        /// reset switches.
        /// </summary>
        readonly MultiSwitchViewModel compLimiterInMultiSwitch;
        readonly MultiSwitchViewModel deEssInMultiSwitch;
        readonly MultiSwitchViewModel gateInMultiSwitch;
        readonly LedSwitchAssignerControlViewModel compDeEssKeySolo;
        readonly LedSwitchAssignerControlViewModel limiterMode;
        readonly LedSwitchAssignerControlViewModel deEssMode;
        readonly DynamicsSectionCompViewModel comp;
        readonly DynamicsSectionCompViewModel limiter;
        readonly DynamicsSectionDeEsserViewModel deEsser;
        readonly DynamicsSectionGateViewModel gate;
        readonly SelectableRealAssignerControlData delay;
        readonly SelectableRealAssignerControlData limiterDelay;
        readonly DynamicsSectionLinkBusViewModel compLinkBus;
        readonly DynamicsSectionLinkBusViewModel gateLinkBus;
        readonly MeterViewModel compDeEssGainMeter;
        readonly MeterViewModel gateGainMeter;
        readonly DynamicsSectionGateStatusMeterViewModel gateStatusMeter;
        readonly ProportionUsageLevelViewModel dspUsage;
        /// <summary>
        /// Remembers whether a gate-page or compressor-page selector was the last to turn on;
        /// starts false, so the compressor page is the default.
        /// </summary>
        bool gatePageLastSelected;

        public DynamicsSectionViewModel(int sectionNum, PathPresetsViewModel presets)
        {
            pathPresets = presets;

            InitCommands();

            // Must be set before the dictionary below, because the key is built from SectionNum;
            // set afterwards, section 2 would register "Dynamics0Selected".
            sectionNumber = sectionNum;

            SelectableViewControls = new Dictionary<string, LedSwitchAssignerControlViewModel>()
            {
                {
                    "Dynamics" + SectionNum + "Selected", selected = new LedSwitchAssignerControlViewModel()
                },
            };

            // The array initializer runs left to right, assigning each field as it goes. The
            // multi-switch lists read CompLimiterIn, CompLimiterReset, AllocateDsp, DeEsser and
            // Gate through their properties, so those elements must stay earlier in the list or
            // null would be passed in. Comp and Limiter both receive CompLimiterIn.
            AddChildren(new UIFramework.ViewModel[] {
                                          allocateDsp = new LedSwitchAssignerControlViewModel(),
                                          compLimiterIn = new LedSwitchAssignerControlViewModel(),
                                          compLimiterReset = new LedSwitchAssignerControlViewModel(),
                                          compLimiterInMultiSwitch = new MultiSwitchViewModel(new List<LedSwitchAssignerControlViewModel>
                                          {
                                              CompLimiterIn,
                                              CompLimiterReset,
                                              AllocateDsp
                                          }),
                                          deEsser = new DynamicsSectionDeEsserViewModel(),
                                          deEssInMultiSwitch = new MultiSwitchViewModel(new List<LedSwitchAssignerControlViewModel>
                                          {
                                              DeEsser.In,
                                              DeEsser.Reset,
                                              AllocateDsp
                                          }),
                                          compDeEssKeySolo = new LedSwitchAssignerControlViewModel(),
                                          limiterMode = new LedSwitchAssignerControlViewModel(),
                                          deEssMode = new LedSwitchAssignerControlViewModel(),
                                          delay = new SelectableRealAssignerControlData(),
                                          limiterDelay = new SelectableRealAssignerControlData(),
                                          comp = new DynamicsSectionCompViewModel("Comp.", CompLimiterIn),
                                          limiter = new DynamicsSectionCompViewModel("Limiter.", CompLimiterIn),
                                          gate = new DynamicsSectionGateViewModel(),
                                          gateInMultiSwitch = new MultiSwitchViewModel(new List<LedSwitchAssignerControlViewModel>
                                          {
                                              Gate.In,
                                              Gate.Reset,
                                              AllocateDsp
                                          }),
                                          compLinkBus = new DynamicsSectionLinkBusViewModel("Comp."),
                                          gateLinkBus = new DynamicsSectionLinkBusViewModel("Gate."),
                                          compDeEssGainMeter = new MeterViewModel(),
                                          gateGainMeter = new MeterViewModel(),
                                          gateStatusMeter = new DynamicsSectionGateStatusMeterViewModel(),
                                          dspUsage = new ProportionUsageLevelViewModel("Dynamics " + SectionNum),
           
                                          selectCompressorGroups = new LedSwitchAssignerControlViewModel(),
                                          selectCompressorFilterGroups = new LedSwitchAssignerControlViewModel(),
                                          selectLimiterGroups = new LedSwitchAssignerControlViewModel(),
                                          selectLimiterFilterGroups = new LedSwitchAssignerControlViewModel(),
                                          selectGateCompressorGroups = new LedSwitchAssignerControlViewModel(),
                                          selectGateCompressorFilterGroups = new LedSwitchAssignerControlViewModel(),
                                          selectGateLimiterGroups = new LedSwitchAssignerControlViewModel(),
                                          selectGateLimiterFilterGroups = new LedSwitchAssignerControlViewModel(),
                                          selectDeEsserGroups = new LedSwitchAssignerControlViewModel(),
                                          selectDeEsserFilterGroups = new LedSwitchAssignerControlViewModel(),
                                          keyIsRoutable = new LedAssignerControlViewModel()});

            // Hooked up in the constructor, unlike the mode and group handlers, which wait for
            // Load.
            Selected.BoolLedStateChanged += OnSelectedChanged;
        }

        public LedSwitchAssignerControlViewModel Selected { get { return selected; } }
        public LedSwitchAssignerControlViewModel AllocateDsp { get { return allocateDsp; } }
        public LedSwitchAssignerControlViewModel CompLimiterIn { get { return compLimiterIn; } }
        public LedSwitchAssignerControlViewModel CompLimiterReset { get { return compLimiterReset; } }
        public MultiSwitchViewModel CompLimiterInMultiSwitch { get { return compLimiterInMultiSwitch; } }
        public MultiSwitchViewModel DeEssInMultiSwitch { get { return deEssInMultiSwitch; } }
        public MultiSwitchViewModel GateInMultiSwitch { get { return gateInMultiSwitch; } }
        public LedSwitchAssignerControlViewModel CompDeEssKeySolo { get { return compDeEssKeySolo; } }
        public LedSwitchAssignerControlViewModel LimiterMode { get { return limiterMode; } }
        public LedSwitchAssignerControlViewModel DeEssMode { get { return deEssMode; } }
        public DynamicsSectionCompViewModel Comp { get { return comp; } }
        public DynamicsSectionCompViewModel Limiter { get { return limiter; } }
        public DynamicsSectionDeEsserViewModel DeEsser { get { return deEsser; } }
        public DynamicsSectionGateViewModel Gate { get { return gate; } }
        public SelectableRealAssignerControlData Delay { get { return delay; } }
        public SelectableRealAssignerControlData LimiterDelay { get { return limiterDelay; } }
        public DynamicsSectionLinkBusViewModel CompLinkBus { get { return compLinkBus; } }
        public DynamicsSectionLinkBusViewModel GateLinkBus { get { return gateLinkBus; } }
        public MeterViewModel CompDeEssGainMeter { get { return compDeEssGainMeter; } }
        public MeterViewModel GateGainMeter { get { return gateGainMeter; } }
        public DynamicsSectionGateStatusMeterViewModel GateStatusMeter { get { return gateStatusMeter; } }
        public ProportionUsageLevelViewModel DspUsage { get { return dspUsage; } }

        /// <summary>
        /// Assigned from outside the class within its assembly; the view reads it as the section's
        /// routing.
        /// </summary>
        public SingleSubjectRoutingViewModel PathRouting
        {
            get { return pathRouting; }
            internal set { pathRouting = value; }
        }

        public LedAssignerControlViewModel KeyIsRoutable { get { return keyIsRoutable; } }

        public LedSwitchAssignerControlViewModel SelectCompressorGroups { get { return selectCompressorGroups; } }
        public LedSwitchAssignerControlViewModel SelectCompressorFilterGroups { get { return selectCompressorFilterGroups; } }
        public LedSwitchAssignerControlViewModel SelectLimiterGroups { get { return selectLimiterGroups; } }
        public LedSwitchAssignerControlViewModel SelectLimiterFilterGroups { get { return selectLimiterFilterGroups; } }
        public LedSwitchAssignerControlViewModel SelectGateCompressorGroups { get { return selectGateCompressorGroups; } }
        public LedSwitchAssignerControlViewModel SelectGateCompressorFilterGroups { get { return selectGateCompressorFilterGroups; } }
        public LedSwitchAssignerControlViewModel SelectGateLimiterGroups { get { return selectGateLimiterGroups; } }
        public LedSwitchAssignerControlViewModel SelectGateLimiterFilterGroups { get { return selectGateLimiterFilterGroups; } }
        public LedSwitchAssignerControlViewModel SelectDeEsserGroups { get { return selectDeEsserGroups; } }
        public LedSwitchAssignerControlViewModel SelectDeEsserFilterGroups { get { return selectDeEsserFilterGroups; } }

        public int SectionNum { get { return sectionNumber; } }

        bool filtersDisplayBoolLedState;
        /// <summary>
        /// True shows the filter variants of the group selectors; each set raises change
        /// notification.
        /// </summary>
        public bool FiltersDisplayBoolLedState
        {
            get { return filtersDisplayBoolLedState; }
            set
            {
                filtersDisplayBoolLedState = value;
                OnPropertyChanged("FiltersDisplayBoolLedState");
            }
        }

        bool gatePageSelected;
        /// <summary>
        /// True while any of the four gate-page selectors is on; set only by OnGateGroupsChanged.
        /// </summary>
        public bool GatePageSelected
        {
            get { return gatePageSelected; }
            private set
            {
                gatePageSelected = value;
                OnPropertyChanged("GatePageSelected");
            }
        }

        bool compPageSelected;
        /// <summary>
        /// True while any of the four compressor-page selectors is on; set only by
        /// OnCompGroupsChanged.
        /// </summary>
        public bool CompPageSelected
        {
            get { return compPageSelected; }
            private set
            {
                compPageSelected = value;
                OnPropertyChanged("CompPageSelected");
            }
        }

        public ICommand PressFiltersButtonCommand { get; private set; }

        /// <summary>
        /// Reacts only to the LED turning on; turning off leaves the presets as they are. Section 1
        /// maps to Processor1Dynamics, and every other number, including 0 or 3, maps to
        /// Processor2Dynamics.
        /// </summary>
        void OnSelectedChanged(object sender, EventArgs args)
        {
            if (Selected.BoolLedState)
            {
                PresetUISection section = (SectionNum == 1) ? PresetUISection.Processor1Dynamics : PresetUISection.Processor2Dynamics;
                pathPresets.SetAvailableSection(section, "Dynamics");
            }
        }

        void InitCommands()
        {
            PressFiltersButtonCommand = new SimpleCommand { ExecuteDelegate = PressFiltersButton };
        }
        /// <summary>
        /// Flips the filters flag first, then reselects groups with the remembered page, so the
        /// same page switches between its plain and filter selector.
        /// </summary>
        void ToggleFiltersDisplay()
        {
            FiltersDisplayBoolLedState = !FiltersDisplayBoolLedState;
            SelectGroups();
        }

        /// <summary>
        /// Subscribes handlers after building the controls, so calling it twice would attach every
        /// handler twice.
        /// </summary>
        public override void Load()
        {
            base.Load();
            // Scopes every name under "Dynamics{n}.", e.g. "Dynamics2." for section 2, so the two
            // sections bind to separate controls.
            using (AssignerScope scope = new AssignerScope
            {
                Regularity = AssignerRegularity.AssignedRegularities,
                Regular = 1,
                Index = 0,
                NamePrefix = "Dynamics" + SectionNum + "."
            })
            {
                // Children load within the same scope before this view model's own controls are
                // built.
                LoadAllScopedChildren(scope);

                // Names are relative to the scope prefix. Selected, the multi-switches,
                // sub-panels, link buses, gate status meter and DSP usage are not listed here.
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    {AllocateDsp, "AllocateDsp"},
                    {CompLimiterIn, "CompLimiterIn"},
                    {CompLimiterReset, "CompLimiterReset"},
                    {CompDeEssKeySolo, "CompDeEssKeySolo"},
                    {LimiterMode, "LimiterMode"},
                    {DeEssMode, "DeEssMode"},
                    {Delay, "Delay"},
                    {LimiterDelay, "LimiterDelay"},
                    {CompDeEssGainMeter, "CompDeEssGainMeter"},
                    {GateGainMeter, "GateGainMeter"},
                    {SelectCompressorGroups, "SelectCompressorGroups"},
                    {SelectCompressorFilterGroups, "SelectCompressorFilterGroups"},
                    {SelectLimiterGroups, "SelectLimiterGroups"},
                    {SelectLimiterFilterGroups, "SelectLimiterFilterGroups"},
                    {SelectGateCompressorGroups, "SelectGateCompressorGroups"},
                    {SelectGateCompressorFilterGroups, "SelectGateCompressorFilterGroups"},
                    {SelectGateLimiterGroups, "SelectGateLimiterGroups"},
                    {SelectGateLimiterFilterGroups, "SelectGateLimiterFilterGroups"},
                    {SelectDeEsserGroups, "SelectDeEsserGroups"},
                    {SelectDeEsserFilterGroups, "SelectDeEsserFilterGroups"},
                    {KeyIsRoutable, "KeyIsRoutable"}

                });
            }

            SelectCompressorGroups.BoolLedStateChanged += OnCompGroupsChanged;
            SelectCompressorFilterGroups.BoolLedStateChanged += OnCompGroupsChanged;
            SelectLimiterGroups.BoolLedStateChanged += OnCompGroupsChanged;
            SelectLimiterFilterGroups.BoolLedStateChanged += OnCompGroupsChanged;

            SelectGateCompressorGroups.BoolLedStateChanged += OnGateGroupsChanged;
            SelectGateCompressorFilterGroups.BoolLedStateChanged += OnGateGroupsChanged;
            SelectGateLimiterGroups.BoolLedStateChanged += OnGateGroupsChanged;
            SelectGateLimiterFilterGroups.BoolLedStateChanged += OnGateGroupsChanged;

            LimiterMode.BoolLedStateChanged += OnLimiterModeChanged;
            DeEssMode.BoolLedStateChanged += OnDeEssModeChanged;
        }

        void OnDeEssModeChanged(object sender, EventArgs args)
        {
            SelectGroups();
        }

        void OnLimiterModeChanged(object sender, EventArgs args)
        {
            SelectGroups();
        }

        /// <summary>
        /// Mode priority is de-ess first, then limiter, then compressor; in de-ess mode the page is
        /// ignored. Example: de-ess off, limiter on, gateMode null, last page gate, filters on →
        /// SelectGateLimiterFilterGroups.SendOn().
        /// </summary>
        void SelectGroups(Nullable<bool> gateMode = null)
        {
            // An explicit argument wins; with null the last page recorded by the group handlers is
            // used.
            bool isGate = (gateMode != null ? gateMode.GetValueOrDefault() : gatePageLastSelected);
            // DeEssMode is checked before LimiterMode, so with both on the de-esser selectors are
            // used.
            if (DeEssMode.BoolLedState)
            {
                if (FiltersDisplayBoolLedState)
                {
                    SelectDeEsserFilterGroups.SendOn();
                }
                else
                {
                    SelectDeEsserGroups.SendOn();
                }
                
            }
            else if (LimiterMode.BoolLedState)
            {
                if (isGate)
                {
                    if (FiltersDisplayBoolLedState)
                    {
                        SelectGateLimiterFilterGroups.SendOn();
                    }
                    else
                    {
                        SelectGateLimiterGroups.SendOn();
                    }
                }
                else
                {
                    if (FiltersDisplayBoolLedState)
                    {
                        SelectLimiterFilterGroups.SendOn();
                    }
                    else
                    {
                        SelectLimiterGroups.SendOn();
                    }
                }
                

            }
            else
            {
                if (isGate)
                {
                    if (FiltersDisplayBoolLedState)
                    {
                        SelectGateCompressorFilterGroups.SendOn();
                    }
                    else
                    {
                        SelectGateCompressorGroups.SendOn();
                    }
                }
                else
                {
                    if (FiltersDisplayBoolLedState)
                    {
                        SelectCompressorFilterGroups.SendOn();
                    }
                    else
                    {
                        SelectCompressorGroups.SendOn();
                    }
                }

            }
        }

        /// <summary>
        /// Forces the gate page regardless of gatePageLastSelected; the remembered page changes
        /// only once a gate selector reports on.
        /// </summary>
        public void SelectGateMode()
        {
            SelectGroups(true);
        }
        /// <summary>
        /// Forces the compressor page in the same way.
        /// </summary>
        public void SelectCompMode()
        {
            SelectGroups(false);
        }

        /// <summary>
        /// Any of the four compressor-page selectors being on marks the page selected. Only an on
        /// state updates gatePageLastSelected; when all four go off the last page stays as it was.
        /// </summary>
        void OnCompGroupsChanged(object sender, EventArgs args)
        {
            bool pageSelected = SelectCompressorGroups.BoolLedState || SelectCompressorFilterGroups.BoolLedState || SelectLimiterGroups.BoolLedState || SelectLimiterFilterGroups.BoolLedState;
            if (pageSelected)
            {
                gatePageLastSelected = false;
            }
            CompPageSelected = pageSelected;
        }

        /// <summary>
        /// Mirror of OnCompGroupsChanged for the four gate-page selectors; an on state records the
        /// gate page as last selected.
        /// </summary>
        void OnGateGroupsChanged(object sender, EventArgs args)
        {
            bool pageSelected = SelectGateCompressorGroups.BoolLedState || SelectGateCompressorFilterGroups.BoolLedState || SelectGateLimiterGroups.BoolLedState || SelectGateLimiterFilterGroups.BoolLedState;
            if (pageSelected)
            {
                gatePageLastSelected = true;
            }
            GatePageSelected = pageSelected;
        }

        /// <summary>
        /// Command delegate for PressFiltersButtonCommand; the parameter is ignored.
        /// </summary>
        void PressFiltersButton(object parameter)
        {
            ToggleFiltersDisplay();
        }
    }
}
