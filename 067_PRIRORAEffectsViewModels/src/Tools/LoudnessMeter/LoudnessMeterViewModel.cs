/*
 * Assembles a loudness meter view model out of child view models: a fixed set of meters and
 * assigner controls, plus optional settings, history and histogram groups chosen by constructor
 * flags. Each child is registered with AddChildren during construction. LoadInScope later binds
 * the fixed controls, and the settings group when present, to names in an AssignerScope. The
 * histogram is handed this object's LoudnessRangeMin and LoudnessRangeMax meters, so both views
 * read one pair of meters. Four toggle commands, created only with the history group, flip the
 * Display flags that pick which momentary or short-term history is shown.
 */
using System.Collections.Generic;
using System.Windows.Input;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Tools.LoudnessMeter
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    public class LoudnessMeterViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// A group that is left out leaves its properties null. Without hasSettingsDisplay, Edit
        /// through ScaleMax stay null. Without hasHistoryDisplay, the two histories and the four
        /// Press commands stay null. Without hasHistogramDisplay, LraHistogram stays null. Code
        /// that reads these properties has to allow for null.
        /// </summary>
        public LoudnessMeterViewModel(bool hasSettingsDisplay = false, bool hasHistoryDisplay = false, bool hasHistogramDisplay = false, string bannerImageFileName = "")
        {
            BannerImageFileName = bannerImageFileName;
            // Only the settings flag is kept, because LoadInScope needs it to decide whether to
            // bind the settings controls; the history and histogram flags matter only in this
            // constructor.
            this.hasSettingsDisplay = hasSettingsDisplay;
            // Each property is assigned inside the array initializer, so the property and the
            // registered child are the same instance.
            AddChildren(new ViewModel[] {
                            MomentaryPower = new MeterViewModel(),
                            ShortTermPower = new MeterViewModel(),
                            PeakMomentaryPower = new MeterViewModel(),
                            PeakShortTermPower = new MeterViewModel(),
                            IntegratedPower = new MeterViewModel(),
                            LoudnessRange = new MeterViewModel(),
							LoudnessRangeMin = new MeterViewModel(),
							LoudnessRangeMax = new MeterViewModel(),
							Timer = new TimerMeterViewModel(),
							Mode = new GenericEnumValueNameAssignerControlViewModel(),
							Start = new LedSwitchAssignerControlViewModel(),
							Stop = new LedSwitchAssignerControlViewModel(),
							Reset = new LedSwitchAssignerControlViewModel(),
							Settings = new LoudnessMeterSettingsAssignerControlViewModel(),
							GlobalControl = new LedSwitchAssignerControlViewModel()
                        });

            if (hasSettingsDisplay)
            {
                AddChildren(new ViewModel[] {
                                Edit = new LedSwitchAssignerControlViewModel(),
                                TargetLoudness = new ValueDisplayStringViewModel(),
                                TargetVariance = new ValueDisplayStringViewModel(),
                                LiRelativeThreshold = new ValueDisplayStringViewModel(),
                                LraRelativeThreshold = new ValueDisplayStringViewModel(),
                                DisplayMode = new GenericEnumValueNameAssignerControlViewModel(),
                                UnitsStyle = new GenericEnumValueNameAssignerControlViewModel(),
								ScaleMax = new GenericEnumValueNameAssignerControlViewModel()
                            });
            }

            if (hasHistoryDisplay)
            {
                AddChildren(new ViewModel[] {
                                    MomentaryHistory = new LoudnessMeterHistoryViewModel(LoudnessMeterHistoryBuffersViewModel.Type.Momentary),
                                    ShortTermHistory = new LoudnessMeterHistoryViewModel(LoudnessMeterHistoryBuffersViewModel.Type.ShortTerm)
                                });
                // The commands are created here, so they exist only when the history group does.
                CreateHistoryCommands();
                //default to show M history
                DisplayRecentHistoryM = true;
                DisplayRecentHistoryS = false;

                // The macro pair starts with exactly one view shown, a state that
                // ToggleMacroHistoryM and ToggleMacroHistoryS preserve.
                DisplayMacroHistoryM = true;
                DisplayMacroHistoryS = false;
            }
            if (hasHistogramDisplay)
            {
                // This must run after the first AddChildren, which assigns LoudnessRangeMin and
                // LoudnessRangeMax; if it ran earlier, the histogram would get nulls and create
                // its own meters. Because the histogram borrows these meters, it neither creates
                // nor binds its own, and LoadInScope binds them under their own names.
                AddChildren(new ViewModel[] {
                                LraHistogram = new LoudnessRangeHistogramViewModel(LoudnessRangeMin, LoudnessRangeMax)
                            });
            }
        }

        /// <summary>
        /// An explicit parameterless constructor is needed because a constructor whose parameters
        /// all have defaults does not count as parameterless for reflection-based creation such as
        /// Activator.CreateInstance or XAML.
        /// </summary>
        public LoudnessMeterViewModel()
            : this(hasSettingsDisplay: false, hasHistoryDisplay: false, hasHistogramDisplay: false, bannerImageFileName: "")
        {
        }

        public EffectsRackType EffectType
        {
            get { return EffectsRackType.LoudnessMeter; }
        }

        //Image file for the banner dispayed along the bottom edge of the control.
        public string BannerImageFileName { get; private set; }
        public ICommand RecentHistoryMPress { get; private set; }
        public ICommand RecentHistorySPress { get; private set; }
        public ICommand MacroHistoryMPress { get; private set; }
        public ICommand MacroHistorySPress { get; private set; }
        public MeterViewModel MomentaryPower { get; private set; }
        public MeterViewModel ShortTermPower { get; private set; }
        public MeterViewModel PeakMomentaryPower { get; private set; }
        public MeterViewModel PeakShortTermPower { get; private set; }
		public MeterViewModel IntegratedPower { get; private set; }
		public MeterViewModel LoudnessRange { get; private set; }
		public MeterViewModel LoudnessRangeMin { get; private set; }
		public MeterViewModel LoudnessRangeMax { get; private set; }
        public TimerMeterViewModel Timer { get; private set; }
        public GenericEnumValueNameAssignerControlViewModel Mode { get; private set; }
        public LedSwitchAssignerControlViewModel Start { get; private set; }
        public LedSwitchAssignerControlViewModel Stop { get; private set; }
        public LedSwitchAssignerControlViewModel Reset { get; private set; }

        public LoudnessMeterSettingsAssignerControlViewModel Settings { get; private set; }
        public LedSwitchAssignerControlViewModel GlobalControl { get; private set; }
        
		public LedSwitchAssignerControlViewModel Edit { get; private set; }
		public ValueDisplayStringViewModel TargetLoudness { get; private set; }
		public ValueDisplayStringViewModel TargetVariance { get; private set; }
		public ValueDisplayStringViewModel LiRelativeThreshold { get; private set; }
		public ValueDisplayStringViewModel LraRelativeThreshold { get; private set; }
		public GenericEnumValueNameAssignerControlViewModel DisplayMode { get; private set; }
		public GenericEnumValueNameAssignerControlViewModel UnitsStyle { get; private set; }
		public GenericEnumValueNameAssignerControlViewModel ScaleMax { get; private set; }

        public LoudnessMeterHistoryViewModel MomentaryHistory { get; private set; }
        public LoudnessMeterHistoryViewModel ShortTermHistory { get; private set; }
        public LoudnessRangeHistogramViewModel LraHistogram { get; private set; }

        private bool displayRecentHistoryM;
        /// <summary>
        /// This setter and the three below raise OnPropertyChanged only when the value actually
        /// changes, so a toggle that assigns a flag its current value sends no notification.
        /// </summary>
        public bool DisplayRecentHistoryM
        {
            get { return displayRecentHistoryM; }
            set
            {
                if (displayRecentHistoryM != value)
                {
                    displayRecentHistoryM = value;
                    OnPropertyChanged("DisplayRecentHistoryM");
                }
            }
        }

        private bool displayRecentHistoryS;
        public bool DisplayRecentHistoryS
        {
            get { return displayRecentHistoryS; }
            set
            {
                if (displayRecentHistoryS != value)
                {
                    displayRecentHistoryS = value;
                    OnPropertyChanged("DisplayRecentHistoryS");
                }
            }
        }

        private bool displayMacroHistoryM;
        public bool DisplayMacroHistoryM
        {
            get { return displayMacroHistoryM; }
            set
            {
                if (displayMacroHistoryM != value)
                {
                    displayMacroHistoryM = value;
                    OnPropertyChanged("DisplayMacroHistoryM");
                }
            }
        }

        private bool displayMacroHistoryS;
        public bool DisplayMacroHistoryS
        {
            get { return displayMacroHistoryS; }
            set
            {
                if (displayMacroHistoryS != value)
                {
                    displayMacroHistoryS = value;
                    OnPropertyChanged("DisplayMacroHistoryS");
                }
            }
        }

        void CreateHistoryCommands()
        {
            RecentHistoryMPress = new AttachedCommandBehavior.SimpleCommand { ExecuteDelegate = ToggleRecentHistoryM };
            RecentHistorySPress = new AttachedCommandBehavior.SimpleCommand { ExecuteDelegate = ToggleRecentHistoryS };
            MacroHistoryMPress = new AttachedCommandBehavior.SimpleCommand { ExecuteDelegate = ToggleMacroHistoryM };
            MacroHistorySPress = new AttachedCommandBehavior.SimpleCommand { ExecuteDelegate = ToggleMacroHistoryS };
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Scoped children are loaded before this object's own controls are bound by name.
            LoadAllScopedChildren(assignerScope);
            // Each control is bound under the string paired with it. Timer, the history views and
            // LraHistogram are not in this table.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>()
            {
                { MomentaryPower, "MomentaryPower" },
                { ShortTermPower, "ShortTermPower" },
                { PeakMomentaryPower, "PeakMomentaryPower" },
                { PeakShortTermPower, "PeakShortTermPower" },
                { IntegratedPower, "IntegratedPower" },
                { LoudnessRange, "LoudnessRange" },
				{ LoudnessRangeMin, "LoudnessRangeMin" },
				{ LoudnessRangeMax, "LoudnessRangeMax" },
				{ Mode, "Mode" },
                { Start, "Start" },
                { Stop, "Stop" },
                { Reset, "Reset" },
                { Settings, "Settings" },
				{ GlobalControl, "GlobalControl"}
            });
            // Without the flag these properties are null, and a null key would make the Dictionary
            // initializer throw.
            if (hasSettingsDisplay)
            {
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>()
                {
                    { Edit, "Edit" },
                    { TargetLoudness, "TargetLoudness" },
                    { TargetVariance, "TargetVariance" },
                    { LiRelativeThreshold, "LiRelativeThreshold" },
                    { LraRelativeThreshold, "LraRelativeThreshold" },
                    { DisplayMode, "DisplayMode" },
                    { UnitsStyle, "UnitsStyle" },
					{ ScaleMax, "ScaleMax" }
                });
            }
        }

        /// <summary>
        /// The recent-history toggles keep at least one view shown: turning M off forces S on,
        /// while turning M on leaves S alone. From the default M=true, S=false, a press gives
        /// M=false, S=true. A second press gives M=true, S=true, and both stay shown until one is
        /// pressed off.
        /// </summary>
        void ToggleRecentHistoryM(object parameter)
        {
            DisplayRecentHistoryM = !DisplayRecentHistoryM;
            if (!DisplayRecentHistoryM)
            {
                DisplayRecentHistoryS = true;
            }
        }

        /// <summary>
        /// This mirrors ToggleRecentHistoryM with M and S swapped: switching S off forces M on.
        /// </summary>
        void ToggleRecentHistoryS(object parameter)
        {
            DisplayRecentHistoryS = !DisplayRecentHistoryS;
            if (!DisplayRecentHistoryS)
            {
                DisplayRecentHistoryM = true;
            }
        }

        /// <summary>
        /// The macro toggles keep exactly one view shown, because S is always set to the opposite
        /// of the new M. From M=true, S=false, a press gives M=false, S=true, and the next press
        /// gives M=true, S=false.
        /// </summary>
        void ToggleMacroHistoryM(object parameter)
        {
            DisplayMacroHistoryM = !DisplayMacroHistoryM;
            DisplayMacroHistoryS = !DisplayMacroHistoryM;
        }

        /// <summary>
        /// The same rule applies from S's side: pressing S while S=false gives S=true, M=false.
        /// </summary>
        void ToggleMacroHistoryS(object parameter)
        {
            DisplayMacroHistoryS = !DisplayMacroHistoryS;
            DisplayMacroHistoryM = !DisplayMacroHistoryS;
        }

        /// <summary>
        /// Set once in the constructor and read by LoadInScope.
        /// </summary>
        readonly bool hasSettingsDisplay;
    }
}
