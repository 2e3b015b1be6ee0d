/*
 * Gathers the console's global miscellaneous monitor controls into one container view model: LED
 * switches, enum source selectors, a label, and three 12-leg switch groups for mute, solo and
 * phase invert. The constructor registers every child, links the AFL and PFL selectors into
 * combined multi-selection view models, and places all legs at the default 2D position. Load must
 * run after construction; it binds the children to named assigner controls under one global scope
 * and creates one position control per output leg. Incoming XYZ positions are converted to 2D and
 * applied to the same leg of all three switch groups, so they stay laid out alike.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using PRIRORA.AssignerLib;
using PRIRORA.ChannelView.ViewModels.Common;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

#endregion

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
    /// <summary>
    /// A view model representing miscellaneous monitor parameters.
    /// </summary>
    public class MiscMonitorViewModel : ContainerViewModel
    {
        #region Constants

        /// <summary>
        /// Sets the leg count of each switch group, the length of the position control array, and
        /// the bounds of both per-leg loops. Valid leg indices are therefore 0 to 11.
        /// </summary>
        private const int NumMainOutputLegs = 12;

        #endregion

        #region Member Data

        private readonly LedSwitchAssignerControlViewModel dualMode;
        private readonly LabelDisplayViewModel selectedMonitorSection;
        private readonly LedSwitchAssignerControlViewModel isolateMainLevel = new LedSwitchAssignerControlViewModel();
        private readonly LedSwitchAssignerControlViewModel isolateMainMute = new LedSwitchAssignerControlViewModel();

        private readonly LedSwitchAssignerControlViewModel altMono = new LedSwitchAssignerControlViewModel();
        private readonly LedSwitchAssignerControlViewModel altMonitor = new LedSwitchAssignerControlViewModel();
        private readonly LedSwitchAssignerControlViewModel pflMono = new LedSwitchAssignerControlViewModel();
        private readonly LedSwitchAssignerControlViewModel altStereoReturn = new LedSwitchAssignerControlViewModel();
        private readonly LedSwitchAssignerControlViewModel altDMix = new LedSwitchAssignerControlViewModel();
        private readonly LedSwitchAssignerControlViewModel pflAutoDim = new LedSwitchAssignerControlViewModel();
        private readonly LedSwitchAssignerControlViewModel mainInsA = new LedSwitchAssignerControlViewModel();
        private readonly LedSwitchAssignerControlViewModel soloSwitchesActive = new LedSwitchAssignerControlViewModel();
        private readonly LedSwitchAssignerControlViewModel phaseInvertSwitchesActive = new LedSwitchAssignerControlViewModel();

        /// <summary>
        /// Each switch group gets its own name prefix here, at construction, and is not paired with
        /// a name in the dictionary passed to BuildAssignerControls in Load.
        /// </summary>
        private readonly MonitorFormatComponentSwitchesViewModel muteSwitches =
            new MonitorFormatComponentSwitchesViewModel("Mute.", NumMainOutputLegs);

        private readonly MonitorFormatComponentSwitchesViewModel soloSwitches =
            new MonitorFormatComponentSwitchesViewModel("Solo.", NumMainOutputLegs);

        private readonly MonitorFormatComponentSwitchesViewModel phaseInvertSwitches =
            new MonitorFormatComponentSwitchesViewModel("PhaseInvert.", NumMainOutputLegs);

        /// <summary>
        /// Turns the three coordinates received for a leg into the two values passed to
        /// SetXyPosition. The constructor arguments are the converter's own settings.
        /// </summary>
        private readonly MonitorFormatComponentXyzTo2DPosConverter positionConverter =
            new MonitorFormatComponentXyzTo2DPosConverter(0.6, 2.0/3.0);

        private readonly GenericEnumValueNameAssignerControlViewModel monoFrom =
            new GenericEnumValueNameAssignerControlViewModel();

        private readonly GenericEnumValueNameAssignerControlViewModel monoTo =
            new GenericEnumValueNameAssignerControlViewModel();

        private readonly LedSwitchAssignerControlViewModel altMuteL = new LedSwitchAssignerControlViewModel();
        private readonly LedSwitchAssignerControlViewModel altMuteR = new LedSwitchAssignerControlViewModel();
        /// <summary>
        /// Not readonly, because the constructor assigns this field through the MainAflSource
        /// setter inside the AddChildren call.
        /// </summary>
        private GenericEnumValueNameAssignerControlViewModel mainAflSource;
        private GenericEnumValueNameAssignerControlViewModel mainPflSource;
        /// <summary>
        /// Built in the constructor from MainAflSource and MainPflSource. It holds the instances
        /// that exist at that moment.
        /// </summary>
        private readonly MultiEnumSelectionViewModel mainAflPflSource;
        /// <summary>
        /// Empty until Load runs; Load fills one slot per leg, and each control's Index is the leg
        /// it drives.
        /// </summary>
        private readonly EventAssignerControl[] mainFormatXyzPosControls = new EventAssignerControl[NumMainOutputLegs];
        private readonly GenericEnumValueNameAssignerControlViewModel altAflSource = new GenericEnumValueNameAssignerControlViewModel();

        private readonly GenericEnumValueNameAssignerControlViewModel altPflSource =
            new GenericEnumValueNameAssignerControlViewModel();

        private readonly MultiEnumSelectionViewModel altAflPflSource;
        private readonly GenericEnumValueNameAssignerControlViewModel pflPflSource = new GenericEnumValueNameAssignerControlViewModel();
        private readonly LedSwitchAssignerControlViewModel altMon2 = new LedSwitchAssignerControlViewModel();
        private readonly LedSwitchAssignerControlViewModel mainMon2 = new LedSwitchAssignerControlViewModel();
        private readonly LedSwitchAssignerControlViewModel ext1SumEnable = new LedSwitchAssignerControlViewModel();

        #endregion

        #region Construction

        public MiscMonitorViewModel()
        {
            // Fields and properties assigned inside this argument list get their values before the
            // lines below run. The subscriptions and the two multi-selection lists depend on that
            // order; moving them above this call would make them use null.
            AddChildren(
                dualMode = new LedSwitchAssignerControlViewModel(),
                selectedMonitorSection = new LabelDisplayViewModel(),
                isolateMainLevel,
                isolateMainMute,
                altMono,
                altMonitor,
                pflMono,
                altStereoReturn,
                altDMix,
                pflAutoDim,
                mainInsA,
                soloSwitchesActive,
                phaseInvertSwitchesActive,
                muteSwitches,
                soloSwitches,
                phaseInvertSwitches,
                monoFrom,
                monoTo,
                altMuteL,
                altMuteR,
                MainAflSource = new GenericEnumValueNameAssignerControlViewModel(),
                MainPflSource = new GenericEnumValueNameAssignerControlViewModel(),
                altAflSource,
                altPflSource,
                pflPflSource,
                altMon2,
                mainMon2,
                ext1SumEnable);

            // Main and alt selectors each get their own handler, so a change on either main
            // selector refreshes only MainSourceSelected, and a change on either alt selector
            // refreshes only AltSourceSelected.
            MainAflSource.PropertyChanged += OnMainSourcePropertyChanged;
            MainPflSource.PropertyChanged += OnMainSourcePropertyChanged;
            AltAflSource.PropertyChanged += OnAltSourcePropertyChanged;
            AltPflSource.PropertyChanged += OnAltSourcePropertyChanged;

            // The list order is AFL first, then PFL. The same order is used for the alt pair
            // below.
            mainAflPflSource = new MultiEnumSelectionViewModel(new List<GenericEnumValueNameAssignerControlViewModel>
            {
                MainAflSource,
                MainPflSource
            });

            altAflPflSource = new MultiEnumSelectionViewModel(new List<GenericEnumValueNameAssignerControlViewModel>
            {
                AltAflSource,
                AltPflSource
            });

            // Gives every leg a defined position before Load runs and before any position event
            // arrives, so the switch groups never start without a layout.
            for (int output = 0; output < NumMainOutputLegs; output++)
            {
                SetXyPosition(output, MonitorFormatComponentXyzTo2DPosConverter.Default2DPosition);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Does the LED get lit when (i) Gangs?
        /// </summary>
        public LedSwitchAssignerControlViewModel DualMode
        {
            get { return dualMode; }
        }

        /// <summary>
        /// The label showing the selected monitor section.
        /// </summary>
        public LabelDisplayViewModel SelectedMonitorSection
        {
            get { return selectedMonitorSection; }
        }

        /// <summary>
        /// Does the LED get lit when (i) Isolate Main Level?
        /// </summary>
        public LedSwitchAssignerControlViewModel IsolateMainLevel
        {
            get { return isolateMainLevel; }
        }

        /// <summary>
        /// Does the LED get lit when (i) Isolate Main Mute?
        /// </summary>
        public LedSwitchAssignerControlViewModel IsolateMainMute
        {
            get { return isolateMainMute; }
        }

        /// <summary>
        /// Does the LED get lit when (i) AltMono?
        /// </summary>
        public LedSwitchAssignerControlViewModel AltMono
        {
            get { return altMono; }
        }

        /// <summary>
        /// Does the LED get lit when (i) AltMonitor?
        /// </summary>
        public LedSwitchAssignerControlViewModel AltMonitor
        {
            get { return altMonitor; }
        }

        /// <summary>
        /// Does the LED get lit when (i) PFLMono?
        /// </summary>
        public LedSwitchAssignerControlViewModel PflMono
        {
            get { return pflMono; }
        }

        /// <summary>
        /// Does the LED get lit when (i) AltStereoReturn?
        /// </summary>
        public LedSwitchAssignerControlViewModel AltStereoReturn
        {
            get { return altStereoReturn; }
        }

        /// <summary>
        /// Does the LED get lit when (i) AltDMix?
        /// </summary>
        public LedSwitchAssignerControlViewModel AltDMix
        {
            get { return altDMix; }
        }

        /// <summary>
        /// Does the LED get lit when (i) PFLAutoDim?
        /// </summary>
        public LedSwitchAssignerControlViewModel PflAutoDim
        {
            get { return pflAutoDim; }
        }

        /// <summary>
        /// Does the LED get lit when (i) MainInsA?
        /// </summary>
        public LedSwitchAssignerControlViewModel MainInsA
        {
            get { return mainInsA; }
        }

        /// <summary>
        /// Does the LED get lit when (i) SoloSwitchesActive?
        /// </summary>
        public LedSwitchAssignerControlViewModel SoloSwitchesActive
        {
            get { return soloSwitchesActive; }
        }

        /// <summary>
        /// Does the LED get lit when (i) PhaseInvertSwitchesActive?
        /// </summary>
        public LedSwitchAssignerControlViewModel PhaseInvertSwitchesActive
        {
            get { return phaseInvertSwitchesActive; }
        }

        /// <summary>
        /// A representation of the mute switches.
        /// </summary>
        public MonitorFormatComponentSwitchesViewModel MuteSwitches
        {
            get { return muteSwitches; }
        }

        /// <summary>
        /// A representation of the solo switches.
        /// </summary>
        public MonitorFormatComponentSwitchesViewModel SoloSwitches
        {
            get { return soloSwitches; }
        }

        /// <summary>
        /// A representation of the phase invert switches.
        /// </summary>
        public MonitorFormatComponentSwitchesViewModel PhaseInvertSwitches
        {
            get { return phaseInvertSwitches; }
        }

        /// <summary>
        /// Which source gets copied?
        /// </summary>
        public GenericEnumValueNameAssignerControlViewModel MonoFrom
        {
            get { return monoFrom; }
        }

        /// <summary>
        /// Which source gets impacted by the mono?
        /// </summary>
        public GenericEnumValueNameAssignerControlViewModel MonoTo
        {
            get { return monoTo; }
        }

        /// <summary>
        /// Does the LED get lit when (i) AltMuteL?
        /// </summary>
        public LedSwitchAssignerControlViewModel AltMuteL
        {
            get { return altMuteL; }
        }

        /// <summary>
        /// Does the LED get lit when (i) AltMuteR?
        /// </summary>
        public LedSwitchAssignerControlViewModel AltMuteR
        {
            get { return altMuteR; }
        }

        /// <summary>
        /// The currently selected AFL source.
        /// </summary>
        public GenericEnumValueNameAssignerControlViewModel MainAflSource
        {
            get { return mainAflSource; }
            // The setter only stores the new instance. If it is replaced after construction, the
            // new instance has no ValueName subscription and is not in MainAflPflSource. The same
            // applies to MainPflSource.
            set { mainAflSource = value; }
        }

        /// <summary>
        /// The currently selected PFL source.
        /// </summary>
        public GenericEnumValueNameAssignerControlViewModel MainPflSource
        {
            get { return mainPflSource; }
            set { mainPflSource = value; }
        }

        /// <summary>
        /// A view model representing multi-selection of AFL and PFL values.
        /// </summary>
        public MultiEnumSelectionViewModel MainAflPflSource
        {
            get { return mainAflPflSource; }
        }

        /// <summary>
        /// A display string built from both main selectors, where "None" on one side is dropped.
        /// For example, AFL "None" with PFL "A" gives "A"; AFL "B" with PFL "None" gives "B"; "B"
        /// and "A" give "B, A". If both are "None", the first check returns PFL's "None".
        /// </summary>
        public string MainSourceSelected
        {
            get
            {
                // A plain string comparison, so only the exact text "None" counts as no selection.
                if (MainAflSource.ValueName == "None")
                {
                    return MainPflSource.ValueName;
                }

                if (MainPflSource.ValueName == "None")
                {
                    return MainAflSource.ValueName;
                }

                return MainAflSource.ValueName + ", " + MainPflSource.ValueName;
            }
        }

        /// <summary>
        /// The currently selected AFL source.
        /// </summary>
        public GenericEnumValueNameAssignerControlViewModel AltAflSource
        {
            get { return altAflSource; }
        }

        /// <summary>
        /// The currently selected PFL source - AltMonitor.
        /// </summary>
        public GenericEnumValueNameAssignerControlViewModel AltPflSource
        {
            get { return altPflSource; }
        }

        /// <summary>
        /// A view model representing multi-selection of AFL and PFL values.
        /// </summary>
        public MultiEnumSelectionViewModel AltAflPflSource
        {
            get { return altAflPflSource; }
        }

        /// <summary>
        /// Same combination as MainSourceSelected, applied to the alt AFL and PFL selectors. It is
        /// refreshed by OnAltSourcePropertyChanged.
        /// </summary>
        public string AltSourceSelected
        {
            get
            {
                if (AltAflSource.ValueName == "None")
                {
                    return AltPflSource.ValueName;
                }

                if (AltPflSource.ValueName == "None")
                {
                    return AltAflSource.ValueName;
                }

                return AltAflSource.ValueName + ", " + AltPflSource.ValueName;
            }
        }

        public GenericEnumValueNameAssignerControlViewModel PflPflSource
        {
            get { return pflPflSource; }
        }

        /// <summary>
        /// Does the LED get lit when (i) AltMon2?
        /// </summary>
        public LedSwitchAssignerControlViewModel AltMon2
        {
            get { return altMon2; }
        }

        /// <summary>
        /// Does the LED get lit when (i) MainMon2?
        /// </summary>
        public LedSwitchAssignerControlViewModel MainMon2
        {
            get { return mainMon2; }
        }

        /// <summary>
        /// Does the LED get lit when (i) Ext1SumEnable?
        /// </summary>
        public LedSwitchAssignerControlViewModel Ext1SumEnable
        {
            get { return ext1SumEnable; }
        }

        #endregion

        /// <summary>
        /// The combined string is computed on each read and stores nothing. Re-raising its name is
        /// the only way bound views learn that it changed. Only "ValueName" notifications trigger
        /// this; changes to any other property on the selectors are ignored here.
        /// </summary>
        private void OnMainSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("ValueName"))
            {
                OnPropertyChanged("MainSourceSelected");
            }
        }

        private void OnAltSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("ValueName"))
            {
                OnPropertyChanged("AltSourceSelected");
            }
        }

        /// <summary>
        /// The base load runs first. Then every control in this class is bound inside one scope
        /// with a single name prefix, global regularity and regular 0.
        /// </summary>
        public override void Load()
        {
            base.Load();

            using (AssignerScope scope = new AssignerScope
            {
                NamePrefix = "MiscMonitorControls.",
                Regularity = AssignerRegularity.Global,
                Regular = 0,
            })
            {
                // Child loading happens before BuildAssignerControls, within the same open scope.
                LoadAllScopedChildren(scope);
                // Each child is paired with the control name it is built against under this scope.
                // Several names differ from the property names, for example an added "Ctrl" suffix
                // or upper-case "PFL" and "AFL", so the strings must be kept as they are.
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { DualMode, "DualMode" },
                    { SelectedMonitorSection, "SelectedMonitorSection" },
                    { IsolateMainLevel, "IsolateMainLevelCtrl" },
                    { IsolateMainMute, "IsolateMainMuteCtrl" },
                    { AltMono, "AltMonoCtrl" },
                    { AltMonitor, "AltMonitorCtrl" },
                    { PflMono, "PFLMonoCtrl" },
                    { AltStereoReturn, "AltStereoReturnCtrl" },
                    { AltDMix, "AltDMixCtrl" },
                    { PflAutoDim, "PFLAutoDimCtrl" },
                    { MainInsA, "MainInsACtrl" },
                    { MonoFrom, "MonoFromCtrl" },
                    { MonoTo, "MonoToCtrl" },
                    { AltMuteL, "AltMuteLCtrl" },
                    { AltMuteR, "AltMuteRCtrl" },
                    { MainAflSource, "MainAFLSourceCtrl" },
                    { MainPflSource, "MainPFLSourceCtrl" },
                    { AltAflSource, "AltAFLSourceCtrl" },
                    { AltPflSource, "AltPFLSourceCtrl" },
                    { PflPflSource, "PFLPFLSourceCtrl" },
                    { SoloSwitchesActive, "SoloSwitchesActive" },
                    { PhaseInvertSwitchesActive, "PhaseInvertSwitchesActive" },
                    { AltMon2, "AltMon2" },
                    { MainMon2, "MainMon2" },
                    { Ext1SumEnable, "Ext1SumEnable" },
                });

                // All twelve controls share the name prefix plus "MainFormatXyzPos" and the
                // scope's regularity and regular values. They are told apart only by the last
                // argument, the leg index.
                for (int output = 0; output < NumMainOutputLegs; output++)
                {
                    mainFormatXyzPosControls[output] = new EventAssignerControl(
                        scope.NamePrefix + "MainFormatXyzPos", scope.Regularity, scope.Regular, output);

                    // Subscribing here is what routes a leg's incoming position to
                    // OnMainFormatXyzPosChanged. Without it, the legs keep the default layout set
                    // in the constructor.
                    mainFormatXyzPosControls[output].DisplayChanged += OnMainFormatXyzPosChanged;
                }
            }
        }

        /// <summary>
        /// Maps a position update from one leg's control onto that leg in all three switch groups.
        /// </summary>
        private void OnMainFormatXyzPosChanged(object sender, ValueEventArgs args)
        {
            EventAssignerControl assignerControl = sender as EventAssignerControl;
            DoubleListValueEventArgs e = args as DoubleListValueEventArgs;
            // Quietly ignores events from any other sender type, or whose arguments are not a list
            // of doubles.
            if (assignerControl == null || e == null)
            {
                return;
            }

            // The control's Index is the leg number it was given in Load, so it is used directly
            // as the output.
            int index = assignerControl.Index;
            List<double> value = e.DoubleListValue;
            // Only a list of exactly three values is treated as x, y, z and converted. A null
            // list, or a list with any other count such as 2 or 4, resets the leg to the default
            // position instead of keeping the old one.
            SetXyPosition(index,
                value?.Count == 3 ? positionConverter.Get2DPosition(value[0], value[1], value[2]) : MonitorFormatComponentXyzTo2DPosConverter.Default2DPosition);
        }

        /// <summary>
        /// Expects a position array with at least two entries, x at index 0 and y at index 1, and
        /// an output within the 12 legs. Applying the pair to mute, solo and phase invert together
        /// keeps the three groups in matching positions.
        /// </summary>
        private void SetXyPosition(int output, double[] position)
        {
            MuteSwitches.SetXyPos(output, position[0], position[1]);
            SoloSwitches.SetXyPos(output, position[0], position[1]);
            PhaseInvertSwitches.SetXyPos(output, position[0], position[1]);
        }
    }
}
