/*
 * Builds the settings panel model for a transfer-function analyser: one assigner control per
 * setting (IR averaging length, IR FFT length, IR display mode, TF reference delay, TF averaging
 * length, TF magnitude threshold and TF averaging mode), plus a show-settings switch. The enum
 * settings also get one LED switch per enum value, grouped into a multi-switch. The constructor
 * creates and registers every child and then the commands. LoadInScope later names each control
 * under a "Settings." scope. A change on any FFT-length switch can update
 * SelectedIrFftLenSwitchLegend with the legend of the switch that is lit.
 */
namespace PRIRORA.Effects.ViewModels.Tools.TransferFunctionAnalyser
{
    using PRIRORA.NetworkTypes;
    using PRIRORA.UIFramework.Assigner;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;
    using AttachedCommandBehavior;

    public class TfAnalyserSettingsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly LedSwitchAssignerControlViewModel showSettings;
        private readonly RealAssignerControlViewModel irAveLen;
        private readonly ValueDisplayStringViewModel irAveLenStr;
        private readonly LedSwitchAssignerControlViewModel selectIrAveLen;
        private ICommand selectIrAveLenCommand;
        private readonly EnumAssignerControlViewModel<TfAnalyserFftLength> irFftLen;
        /// <summary>
        /// Holds one switch per FFT length that TfAnalyserEx.IsPermittedIrFftLength accepts, so
        /// lengths it rejects get no switch and no control name.
        /// </summary>
        private readonly Dictionary<TfAnalyserFftLength, LedSwitchAssignerControlViewModel> irFftLenSwitches;
        private readonly MultiSwitchViewModel irFftLenMultiSwitch;
        /// <summary>
        /// Stays null until some FFT-length switch reports itself lit.
        /// </summary>
        private string selectedIrFftLenSwitchLegend;
        private readonly EnumAssignerControlViewModel<TfAnalyserIrDisplayMode> irDisplayMode;
        /// <summary>
        /// Unlike the FFT-length switches, this holds a switch for every TfAnalyserIrDisplayMode
        /// value, with no filter.
        /// </summary>
        private readonly Dictionary<TfAnalyserIrDisplayMode, LedSwitchAssignerControlViewModel> irDisplayModeSwitches;
        private readonly MultiSwitchViewModel irDisplayModeMultiSwitch;
        private readonly RealAssignerControlViewModel tfRefDelay;
        private readonly ValueDisplayStringViewModel tfRefDelayStrVm;
        private readonly LedSwitchAssignerControlViewModel selectTfRefDelay;
        private ICommand selectTfRefDelayCommand;
        private readonly RealAssignerControlViewModel tfAveLen;
        private readonly ValueDisplayStringViewModel tfAveLenStr;
        private readonly LedSwitchAssignerControlViewModel selectTfAveLen;
        private ICommand selectTfAveLenCommand;
        private readonly RealAssignerControlViewModel tfMagThresh;
        private readonly ValueDisplayStringViewModel tfMagThreshStr;
        private readonly LedSwitchAssignerControlViewModel selectTfMagThresh;
        private ICommand selectTfMagThreshCommand;
        private readonly LedSwitchAssignerControlViewModel tfAveModePolar;
        private readonly LedSwitchAssignerControlViewModel tfAveModeComplex;

        /// <summary>
        /// Both parameters are optional. When one is null, a fresh instance is created, so a caller
        /// can share an existing display-mode control or delay string with this panel.
        /// </summary>
        public TfAnalyserSettingsViewModel(EnumAssignerControlViewModel<TfAnalyserIrDisplayMode> irDisplayModeVm = null, ValueDisplayStringViewModel tfRefDelayStr = null)
        {
            irFftLenSwitches = Enum.GetValues(typeof(TfAnalyserFftLength)).Cast<TfAnalyserFftLength>().Where
                               (fftLength => TfAnalyserEx.IsPermittedIrFftLength(fftLength)).ToDictionary
                               (fftLength => fftLength, fftLength => new LedSwitchAssignerControlViewModel());
            // Subscribing here lets SelectedIrFftLenSwitchLegend follow whichever length switch is
            // lit.
            foreach (var ds in irFftLenSwitches.Values)
            {
                ds.PropertyChanged += OnIrFftLenSwitchPropertyChanged;
            }

            AddChildren(irFftLenSwitches.Values);

            irDisplayModeSwitches = Enum.GetValues(typeof(TfAnalyserIrDisplayMode)).Cast<TfAnalyserIrDisplayMode>().ToDictionary
                                    (displayMode => displayMode, displayMode => new LedSwitchAssignerControlViewModel());

            AddChildren(irDisplayModeSwitches.Values);

            // The fields are assigned inside the argument list. Each multi-switch is built from
            // the same switch instances held in its dictionary, so the dictionary and the
            // multi-switch refer to one set of objects.
            AddChildren
            (
                showSettings = new LedSwitchAssignerControlViewModel(), irAveLen = new RealAssignerControlViewModel(),
                irAveLenStr = new ValueDisplayStringViewModel(), selectIrAveLen = new LedSwitchAssignerControlViewModel(),
                irFftLen = new EnumAssignerControlViewModel<TfAnalyserFftLength>(),
                irFftLenMultiSwitch = new MultiSwitchViewModel(irFftLenSwitches.Values),
                irDisplayMode = irDisplayModeVm ?? new EnumAssignerControlViewModel<TfAnalyserIrDisplayMode>(),
                irDisplayModeMultiSwitch = new MultiSwitchViewModel(irDisplayModeSwitches.Values), tfRefDelay = new RealAssignerControlViewModel(),
                tfRefDelayStrVm = tfRefDelayStr ?? new ValueDisplayStringViewModel(), selectTfRefDelay = new LedSwitchAssignerControlViewModel(),
                tfAveLen = new RealAssignerControlViewModel(), tfAveLenStr = new ValueDisplayStringViewModel(),
                selectTfAveLen = new LedSwitchAssignerControlViewModel(), tfMagThresh = new RealAssignerControlViewModel(),
                tfMagThreshStr = new ValueDisplayStringViewModel(), selectTfMagThresh = new LedSwitchAssignerControlViewModel(),
                tfAveModePolar = new LedSwitchAssignerControlViewModel(), tfAveModeComplex = new LedSwitchAssignerControlViewModel()
            );

            // The command delegates read the Select* switch properties when they run, and those
            // are all assigned by this point.
            CreateCommands();
        }
        public LedSwitchAssignerControlViewModel ShowSettings => showSettings;

        public RealAssignerControlViewModel IrAveLen => irAveLen;

        public ValueDisplayStringViewModel IrAveLenStr => irAveLenStr;

        public LedSwitchAssignerControlViewModel SelectIrAveLen => selectIrAveLen;
        /// <summary>
        /// The setter is private and is only called from CreateCommands, so the command is fixed
        /// once the constructor ends.
        /// </summary>
        public ICommand SelectIrAveLenCommand {
            get => selectIrAveLenCommand;
            private set => selectIrAveLenCommand = value;
        }

        public EnumAssignerControlViewModel<TfAnalyserFftLength> IrFftLen => irFftLen;

        public MultiSwitchViewModel IrFftLenMultiSwitch => irFftLenMultiSwitch;

        /// <summary>
        /// The private setter raises no notification, so OnIrFftLenSwitchPropertyChanged raises it
        /// by hand after each assignment.
        /// </summary>
        public string SelectedIrFftLenSwitchLegend {
            get => selectedIrFftLenSwitchLegend;
            private set => selectedIrFftLenSwitchLegend = value;
        }

        public EnumAssignerControlViewModel<TfAnalyserIrDisplayMode> IrDisplayMode => irDisplayMode;

        public MultiSwitchViewModel IrDisplayModeMultiSwitch => irDisplayModeMultiSwitch;

        public RealAssignerControlViewModel TfRefDelay => tfRefDelay;

        public ValueDisplayStringViewModel TfRefDelayStr => tfRefDelayStrVm;

        public LedSwitchAssignerControlViewModel SelectTfRefDelay => selectTfRefDelay;
        public ICommand SelectTfRefDelayCommand {
            get => selectTfRefDelayCommand;
            private set => selectTfRefDelayCommand = value;
        }

        public RealAssignerControlViewModel TfAveLen => tfAveLen;

        public ValueDisplayStringViewModel TfAveLenStr => tfAveLenStr;

        public LedSwitchAssignerControlViewModel SelectTfAveLen => selectTfAveLen;
        public ICommand SelectTfAveLenCommand {
            get => selectTfAveLenCommand;
            private set => selectTfAveLenCommand = value;
        }

        public RealAssignerControlViewModel TfMagThresh => tfMagThresh;

        public ValueDisplayStringViewModel TfMagThreshStr => tfMagThreshStr;

        public LedSwitchAssignerControlViewModel SelectTfMagThresh => selectTfMagThresh;
        public ICommand SelectTfMagThreshCommand {
            get => selectTfMagThreshCommand;
            private set => selectTfMagThreshCommand = value;
        }

        public LedSwitchAssignerControlViewModel TfAveModePolar => tfAveModePolar;

        public LedSwitchAssignerControlViewModel TfAveModeComplex => tfAveModeComplex;
        /// <summary>
        /// Each command forwards to the matching Select* switch. The command parameter is ignored
        /// and no CanExecute delegate is set here.
        /// </summary>
        private void CreateCommands()
        {
            SelectIrAveLenCommand = new SimpleCommand { ExecuteDelegate = OnSelectIrAveLen};
            SelectTfRefDelayCommand = new SimpleCommand { ExecuteDelegate = OnSelectTfRefDelay};
            SelectTfAveLenCommand = new SimpleCommand { ExecuteDelegate = OnSelectTfAveLen};
            SelectTfMagThreshCommand = new SimpleCommand { ExecuteDelegate = OnSelectTfMagThresh};
        }

        /// <summary>
        /// Reacts only to changes of BoolLedState or LongFunctionLegend, and only when the sender
        /// is lit. A switch turning off leaves the last legend in place. If the lit switch's legend
        /// text changes, the new text is copied over.
        /// </summary>
        private void OnIrFftLenSwitchPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "BoolLedState" || args.PropertyName == "LongFunctionLegend")
                if (sender is LedSwitchAssignerControlViewModel ledSwitch && ledSwitch.BoolLedState)
                {
                    // For example, when the switch for one permitted length turns on, its long
                    // legend becomes the selected legend. A later change on an unlit switch does
                    // not touch it.
                    SelectedIrFftLenSwitchLegend = ledSwitch.LongFunctionLegend;
                    OnPropertyChanged(nameof(SelectedIrFftLenSwitchLegend));
                }
        }
        /// <summary>
        /// Every name below is resolved in the scope extended by "Settings.", not in the caller's
        /// scope. Scoped children are loaded first, then the assigner controls are built.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            AssignerScope settingsScope = assignerScope.Extend("Settings.");
            LoadAllScopedChildren(settingsScope);

            // The name comes from the enum member name, so the switch for member X becomes
            // "IR.FftLen.X". Renaming an enum member changes the name it binds to.
            settingsScope.BuildAssignerControls
            (
                irFftLenSwitches.ToDictionary(pair => pair.Value as IBuildsAssignerControl,
                                              pair => $"IR.FftLen.{pair.Key}")
            );

            // Named the same way as the FFT-length switches, but under the "IR.DisplayMode."
            // prefix, one name per display mode.
            settingsScope.BuildAssignerControls
            (
                irDisplayModeSwitches.ToDictionary(pair => pair.Value as IBuildsAssignerControl, pair => $"IR.DisplayMode.{pair.Key}")
            );

            // The single controls get fixed names here. The two multi-switches are given no name,
            // since their member switches were named above.
            settingsScope.BuildAssignerControls
            (
                new
                Dictionary<IBuildsAssignerControl, string>
                {
                    { ShowSettings, "ShowSettings" }, { IrAveLen, "IR.AveLen" }, { IrAveLenStr, "IR.AveLenStr" }, { SelectIrAveLen, "IR.AveLen.Select" },
                    { IrFftLen, "IR.FftLen" }, { IrDisplayMode, "IR.DisplayMode" }, { TfRefDelay, "TF.RefDelay" },
                    { TfRefDelayStr, "TF.RefDelayStr" }, { SelectTfRefDelay, "TF.RefDelay.Select" }, { TfAveLen, "TF.AveLen" },
                    { TfAveLenStr, "TF.AveLenStr" }, { SelectTfAveLen, "TF.AveLen.Select" }, { TfMagThresh, "TF.MagThresh" },
                    { TfMagThreshStr, "TF.MagThreshStr" }, { SelectTfMagThresh, "TF.MagThresh.Select" }, { TfAveModePolar, "TF.AveMode.Polar" },
                    { TfAveModeComplex, "TF.AveMode.Complex" }
                }
            );
        }

        /// <summary>
        /// Sends a press to the IR averaging-length select switch. The parameter is unused, as in
        /// the three handlers below.
        /// </summary>
        private void OnSelectIrAveLen(object parameter)
        {
            SelectIrAveLen.SendPress();
        }

        private void OnSelectTfRefDelay(object parameter)
        {
            SelectTfRefDelay.SendPress();
        }

        private void OnSelectTfAveLen(object parameter)
        {
            SelectTfAveLen.SendPress();
        }

        private void OnSelectTfMagThresh(object parameter)
        {
            SelectTfMagThresh.SendPress();
        }
    }
}
