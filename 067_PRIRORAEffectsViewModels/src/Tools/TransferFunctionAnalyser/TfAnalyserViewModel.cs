/*
 * Runs the transfer-function analyser panel: the constructor builds child view models for graph
 * selection, LED switches, meter graphs and meters, and optionally a settings view model and a
 * source-pair matrix. LoadInScope then registers those children with an assigner scope under fixed
 * names. On the first call it also creates five event controls and four IR manipulation functions,
 * and wires the handlers that keep them in step. A manipulation function is enabled only while the
 * IR graph is shown in the currently selected (main or alternate) graph selection. Otherwise it
 * takes its validity from the prepare state of its own scroll/zoom control, or from IrZoomReset
 * for the reset-zoom case. Coherence blank threshold and meter slot frequencies arrive through
 * DisplayChanged events and are republished as property changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Tools.TransferFunctionAnalyser
{
    /// <summary>
    /// Acts both as a container of child view models and as something loaded into an assigner
    /// scope; the constructor must run before LoadInScope, which builds everything that needs the
    /// scope.
    /// </summary>
    public class TfAnalyserViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Constructors

        public TfAnalyserViewModel(bool makeSettingsVm = true, bool makeIrIsVisibleFunction = false,
            bool makeSourcePairMatrixVm = false)
        {
            // Starts empty and is filled only by the first LoadInScope call; its emptiness is the
            // guard that keeps those functions and their event subscriptions from being created
            // twice.
            m_irManipulationFunctions = new Dictionary<IrManipulation, LedEventTriggerSwitchAssignerFunction>();
            // Every manipulation starts as Error, so a function stays invalid until its control
            // reports otherwise. Seeding every enum value also means the indexer lookups in
            // UpdateIrManipulationFunctionsValidity always find a key.
            m_irManipulationInputValidities =
                ((IrManipulation[]) Enum.GetValues(typeof(IrManipulation))).ToDictionary(rm => rm, rm => InputValidity.Error);

            // When not requested, SourcePairMatrix stays null and is not a child.
            if (makeSourcePairMatrixVm)
                AddChildren(SourcePairMatrix = new TfAnalyserSourcePairMatrixViewModel());
            
            // ResetMultiSwitch reads ResetIr and ResetTf, which are assigned earlier in this same
            // argument list; C# evaluates arguments left to right, so both are already set when
            // the array is built.
            AddChildren(GraphSelectionMain = new TfAnalyserGraphSelectionViewModel("Main."),
                GraphSelectionAlt = new TfAnalyserGraphSelectionViewModel("Alt."),
                SelectAlt = new LedSwitchAssignerControlViewModel(),
                Play =  new LedSwitchAssignerControlViewModel(),
                ResetIr = new LedSwitchAssignerControlViewModel(),
                ResetTf = new LedSwitchAssignerControlViewModel(),
                ResetMultiSwitch = new MultiSwitchViewModel(new[] { ResetIr, ResetTf }),

                GraphCoh = new MeterGraphViewModel(),
                GraphMag = new MeterGraphViewModel(),
                GraphPhase = new MeterGraphViewModel(),
                GraphIr = new MeterGraphViewModel(),
                GraphIrRange = new MeterGraphViewModel(),
                
                IrZoomReset = new LedSwitchAssignerControlViewModel(),
                IrScrollLeft = new LedSwitchAssignerControlViewModel(),
                IrScrollRight = new LedSwitchAssignerControlViewModel(),
                
                IrCentreOnVisiblePeak = new LedSwitchAssignerControlViewModel(),
                IrCentreOnVisiblePeakAndZoomIn = new LedSwitchAssignerControlViewModel(),
                IrCentreOnVisiblePeakAndZoomOut = new LedSwitchAssignerControlViewModel(),
                IrCentreOnVisiblePeakAndResetZoom = new LedSwitchAssignerControlViewModel(),

                MeterMeasuredDelay = new MeterViewModel(),
                CopyToRefDelayStr = new ValueDisplayStringViewModel());

            // Subscribing keeps the reset-zoom validity current, and the next line seeds it from
            // the control's present state rather than leaving the Error default.
            IrZoomReset.InputValidityChanged += OnIrZoomResetInputValidityChanged;
            m_irManipulationInputValidities[IrManipulation.CentreOnPeakAndResetZoom] = IrZoomReset.InputValid;

            // These two are created outside AddChildren because they are either handed to the
            // settings view model or, without one, added directly as children below.
            IrDisplayMode = new EnumAssignerControlViewModel<TfAnalyserIrDisplayMode>();
            TfRefDelayStr = new ValueDisplayStringViewModel();
            
            if (makeSettingsVm)
            {
                // Settings receives the same IrDisplayMode and TfRefDelayStr instances exposed by
                // this class, so both views share them.
                AddChildren(Settings = new TfAnalyserSettingsViewModel(IrDisplayMode, TfRefDelayStr));
            }
            else
            {
                // Without settings, LoadInScope also builds assigner controls for these two
                // itself.
                AddChildren(IrDisplayMode, TfRefDelayStr);
            }

            BuildCommands();
            // Only read later in LoadInScope, to decide whether the IrIsVisible read-only function
            // is created.
            m_makeIrIsVisibleFunction = makeIrIsVisibleFunction;
        }
        /// <summary>
        /// Two label strings per manipulation, a short one and a longer one, passed unchanged to
        /// the matching function's constructor in LoadInScope.
        /// </summary>
        private static readonly Dictionary<IrManipulation, string[]> m_irManipulationLabels = new Dictionary
            <IrManipulation, string[]>()
        {
            {IrManipulation.CentreOnPeak, new[] {"Peak", "Centre On Visible Peak"}},
            {IrManipulation.CentreOnPeakAndZoomIn, new[] {"+", "Zoom +"}},
            {IrManipulation.CentreOnPeakAndZoomOut, new[] {"-", "Zoom -"}},
            {IrManipulation.CentreOnPeakAndResetZoom, new[] {"x1", "Zoom x1"}}
        };

        #endregion



        #region Public Properties

        public EffectsRackType EffectType
        {
            // Fixed value; the same for every instance.
            get { return EffectsRackType.TfAnalSource; }
        }

        public LedColourType DefaultColour
        {
            // Used as the base colour for the IrIsVisible function and all four manipulation
            // functions.
            get { return LedColourType.White; }
        }

        /// <summary>
        /// Null unless the constructor was asked to make it.
        /// </summary>
        public TfAnalyserSourcePairMatrixViewModel SourcePairMatrix { get; }

        public TfAnalyserGraphSelectionViewModel GraphSelectionMain { get; }

        public TfAnalyserGraphSelectionViewModel GraphSelectionAlt { get; }

        public LedSwitchAssignerControlViewModel SelectAlt { get; }

        public LedSwitchAssignerControlViewModel Play { get; }

        public LedSwitchAssignerControlViewModel ResetIr { get; }
        
        public LedSwitchAssignerControlViewModel ResetTf { get; }

        public MultiSwitchViewModel ResetMultiSwitch { get; }

        public MeterGraphViewModel GraphCoh { get; }
        
        public MeterGraphViewModel GraphMag { get; }
        
        public MeterGraphViewModel GraphPhase { get; }
        
        public MeterGraphViewModel GraphIr { get; }
        
        public MeterGraphViewModel GraphIrRange { get; }
        

        public ValueDisplayStringViewModel TfRefDelayStr { get; }
        
        public EnumAssignerControlViewModel<TfAnalyserIrDisplayMode> IrDisplayMode { get; }

        public LedSwitchAssignerControlViewModel IrZoomReset { get; }

        public LedSwitchAssignerControlViewModel IrScrollLeft { get; }

        public LedSwitchAssignerControlViewModel IrScrollRight { get; }


        public LedSwitchAssignerControlViewModel IrCentreOnVisiblePeak { get; }

        public LedSwitchAssignerControlViewModel IrCentreOnVisiblePeakAndZoomIn { get; }

        public LedSwitchAssignerControlViewModel IrCentreOnVisiblePeakAndZoomOut { get; }

        public LedSwitchAssignerControlViewModel IrCentreOnVisiblePeakAndResetZoom { get; }


        /// <summary>
        /// Set from outside; each centre-on-peak action sends it unchanged as the scroll offset,
        /// with no range check here.
        /// </summary>
        public int IrPeakValueMeterSlotOffsetFromCentre
        {
            get { return m_irPeakValueMeterSlotOffsetFromCentre; }
            set { m_irPeakValueMeterSlotOffsetFromCentre = value; }
        }

        /// <summary>
        /// Null until the first DoubleListValueEventArgs arrives on the meter-slot-frequencies
        /// control; then replaced as a whole, not edited in place.
        /// </summary>
        public List<double> MeterSlotFreqs
        {
            get { return m_meterSlotFreqs; }
            private set { m_meterSlotFreqs = value; }
        }
        
        /// <summary>
        /// Stays at 0 until the coherence-threshold control first reports a RealValueEventArgs.
        /// </summary>
        public double CohBlankThresh
        {
            get { return m_cohBlankThresh; }
            private set { m_cohBlankThresh = value; }
        }
        
        public MeterViewModel MeterMeasuredDelay { get; }

        public ValueDisplayStringViewModel CopyToRefDelayStr { get; }

        /// <summary>
        /// Its execute delegate copies the parameter's text into CopyToRefDelayStr.
        /// </summary>
        public ICommand SetRefDelayCommand
        {
            get { return m_setRefDelayCommand; }
            private set { m_setRefDelayCommand = value; }
        }

        /// <summary>
        /// Null when the constructor was called with makeSettingsVm false; LoadInScope checks this.
        /// </summary>
        public TfAnalyserSettingsViewModel Settings { get; }

        private void BuildCommands()
        {
            // Only ExecuteDelegate is set on the command.
            SetRefDelayCommand = new AttachedCommandBehavior.SimpleCommand
            {
                ExecuteDelegate = ExecuteSetRefDelay
            };
        }

        #endregion



        #region Private Methods


        /// <summary>
        /// The optional parameters let this serve both as a BoolLedStateChanged handler and as a
        /// plain call. Example: SelectAlt on and the alternate ShowIr off gives false, even if the
        /// main ShowIr is on.
        /// </summary>
        private void UpdateIrIsVisible(object sender = null, EventArgs args = null)
        {
            m_irIsVisible = SelectAlt.BoolLedState && GraphSelectionAlt.ShowIr.BoolLedState
                                    || !SelectAlt.BoolLedState && GraphSelectionMain.ShowIr.BoolLedState;
            // The null-conditional skips the send when no IrIsVisible function was made or
            // LoadInScope has not yet run.
            m_irIsVisibleFunction?.SendToDisplays(m_irIsVisible ? LedValueEventArgs.On : LedValueEventArgs.Off);
            // Visibility gates every manipulation function, so all of them are refreshed, not just
            // one.
            UpdateIrManipulationFunctionsValidity();
        }

        /// <summary>
        /// With no argument all functions are refreshed; with one only that entry is. While the IR
        /// is hidden each gets Disabled, but the stored validity is kept, so it returns when the IR
        /// is shown again. Before LoadInScope the function dictionary is empty and this does
        /// nothing.
        /// </summary>
        protected virtual void UpdateIrManipulationFunctionsValidity(
            IrManipulation? irManipulation = null)
        {
            foreach (var runValue in m_irManipulationFunctions.Where(kvp => !irManipulation.HasValue || kvp.Key == irManipulation))
                runValue.Value.SetInputValidity(m_irIsVisible ? m_irManipulationInputValidities[runValue.Key] : InputValidity.Disabled);
        }
        

        private void SendIrScrollMeterVals(int offset)
        {
            // Relies on LoadInScope having created the control.
            m_irScrollMeterValsCtrl.Send(new IntValueEventArgs(offset));
        }

        private void CentreOnPeak()
        {
            // Scroll only: the zoom level is left as it is.
            SendIrScrollMeterVals(IrPeakValueMeterSlotOffsetFromCentre);
        }

        private void CentreOnPeakAndZoomIn()
        {
            // Uses a separate control that both zooms in and scrolls, so the offset and the zoom
            // travel in one event.
            m_irZoomInAndScrollMeterValsCtrl.Send(new IntValueEventArgs(IrPeakValueMeterSlotOffsetFromCentre));
        }


        private void CentreOnPeakAndZoomOut()
        {
            // Mirror of CentreOnPeakAndZoomIn, using the zoom-out control.
            m_irZoomOutAndScrollMeterValsCtrl.Send(new IntValueEventArgs(IrPeakValueMeterSlotOffsetFromCentre));
        }

        private void CentreOnPeakAndResetZoom()
        {
            // Scrolls first, then presses the zoom reset, so the reset applies after centring.
            SendIrScrollMeterVals(IrPeakValueMeterSlotOffsetFromCentre);
            IrZoomReset.SendPress();
        }

        /// <summary>
        /// Reached through SetRefDelayCommand. An exception from the conversion is swallowed and
        /// leaves the displayed text unchanged.
        /// </summary>
        private void SetCopyToRefDelayStr(object value)
        {
            try
            {
                string text = Convert.ToString(value);
                CopyToRefDelayStr.InputText = text;
            }
            catch (Exception) { /* ignore bad convert */}
        }


        #endregion


        #region Private Attributes

        /// <summary>
        /// Protected so subclasses can see the functions that UpdateIrManipulationFunctionsValidity
        /// drives.
        /// </summary>
        protected readonly Dictionary<IrManipulation, LedEventTriggerSwitchAssignerFunction> m_irManipulationFunctions;
        /// <summary>
        /// Last validity reported for each manipulation, kept apart from what is shown so hiding
        /// the IR does not lose it.
        /// </summary>
        protected readonly Dictionary<IrManipulation, InputValidity> m_irManipulationInputValidities;

        /// <summary>
        /// One entry per manipulation function; used as the key in both dictionaries and in the
        /// label table.
        /// </summary>
        protected enum IrManipulation
        {
            CentreOnPeak,
            CentreOnPeakAndZoomIn,
            CentreOnPeakAndZoomOut,
            CentreOnPeakAndResetZoom
        }

        #region Assigner controls

        /// <summary>
        /// All five are created lazily in LoadInScope, named with the scope's prefix and sharing
        /// its regularity, regular and index.
        /// </summary>
        private EventAssignerControl m_irScrollMeterValsCtrl;
        private EventAssignerControl m_irZoomInAndScrollMeterValsCtrl;
        private EventAssignerControl m_irZoomOutAndScrollMeterValsCtrl;
        private EventAssignerControl m_cohBlankThreshCtrl;
        private EventAssignerControl m_meterSlotFreqsCtrl;

        #endregion

        #region Model states

        /// <summary>
        /// Written only through IrPeakValueMeterSlotOffsetFromCentre.
        /// </summary>
        private int m_irPeakValueMeterSlotOffsetFromCentre;
        
        #endregion

        #region Observed states

        /// <summary>
        /// Observed state filled from m_meterSlotFreqsCtrl, never by callers.
        /// </summary>
        private List<double> m_meterSlotFreqs;

        private double m_cohBlankThresh;
        
        #endregion

        #region Assigner functions

        /// <summary>
        /// Exists only when m_makeIrIsVisibleFunction is true and LoadInScope has run.
        /// </summary>
        private ReadonlyLedAssignerFunction m_irIsVisibleFunction;
        private readonly bool m_makeIrIsVisibleFunction;
        /// <summary>
        /// Cached result of UpdateIrIsVisible, read by every validity refresh.
        /// </summary>
        private bool m_irIsVisible;

        #endregion

        private ICommand m_setRefDelayCommand;
        
        #endregion



        /// <summary>
        /// Scoped children are loaded first, then this view model's own controls are built under
        /// fixed names. Controls and functions are created only when their field is still null, so
        /// repeat calls do not recreate them or add handlers twice.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            LoadAllScopedChildren(assignerScope);
            var controls = new Dictionary<IBuildsAssignerControl, string>
                           {
                               { SelectAlt, "SelectAlt" },
                               { Play, "Play" },
                               { ResetIr, "ResetIr" },
                               { ResetTf, "ResetTf" },
                               { GraphCoh, "Graph.Coh" },
                               { GraphMag, "Graph.Mag" },
                               { GraphPhase, "Graph.Phase" },
                               { GraphIr, "Graph.Ir" },
                               { GraphIrRange, "Graph.IrRange" },
                               { IrZoomReset, "IrZoomReset" },
                               { IrScrollLeft, "IrScrollLeft" },
                               { IrScrollRight, "IrScrollRight" },
                               { IrCentreOnVisiblePeak, "IrCentreOnVisiblePeak" },
                               { IrCentreOnVisiblePeakAndZoomIn, "IrCentreOnVisiblePeakAndZoomIn" },
                               { IrCentreOnVisiblePeakAndZoomOut, "IrCentreOnVisiblePeakAndZoomOut" },
                               { IrCentreOnVisiblePeakAndResetZoom, "IrCentreOnVisiblePeakAndResetZoom" },
                               { MeterMeasuredDelay, "Meter.MeasuredDelay" },
                               { CopyToRefDelayStr, "CopyToRefDelayStr" }
                           };

            assignerScope.BuildAssignerControls(controls);

            // When settings exist, these two belong to it and are not built here; otherwise they
            // are registered under their own names.
            if (Settings == null)
            {
                assignerScope.BuildAssignerControl(IrDisplayMode, "IrDisplayMode");
                assignerScope.BuildAssignerControl(TfRefDelayStr, "TfRefDelayStr");
            }

            if (m_irScrollMeterValsCtrl == null)
            {
                m_irScrollMeterValsCtrl = new EventAssignerControl
                                     (
                                         assignerScope.NamePrefix + "IrScrollMeterVals",
                                         assignerScope.Regularity,
                                         assignerScope.Regular,
                                         assignerScope.Index
                                     );
                // The three manipulation controls report through PrepareChanged, which feeds the
                // validity table; the two observed controls use DisplayChanged instead.
                m_irScrollMeterValsCtrl.PrepareChanged += OnIrScrollMeterValsCtrlPrepareChanged;
            }

            if (m_irZoomInAndScrollMeterValsCtrl == null)
            {
                m_irZoomInAndScrollMeterValsCtrl = new EventAssignerControl
                                     (
                                         assignerScope.NamePrefix + "IrZoomInAndScrollMeterVals",
                                         assignerScope.Regularity,
                                         assignerScope.Regular,
                                         assignerScope.Index
                                     );
                m_irZoomInAndScrollMeterValsCtrl.PrepareChanged += OnIrZoomInAndScrollMeterValsCtrlPrepareChanged;
            }

            if (m_irZoomOutAndScrollMeterValsCtrl == null)
            {
                m_irZoomOutAndScrollMeterValsCtrl = new EventAssignerControl
                                         (
                                             assignerScope.NamePrefix + "IrZoomOutAndScrollMeterVals",
                                             assignerScope.Regularity,
                                             assignerScope.Regular,
                                             assignerScope.Index
                                         );
                m_irZoomOutAndScrollMeterValsCtrl.PrepareChanged += OnIrZoomOutAndScrollMeterValsCtrlPrepareChanged;
            }
            

            if (m_cohBlankThreshCtrl == null)
            {
                m_cohBlankThreshCtrl = new EventAssignerControl
                                             (
                                                 assignerScope.NamePrefix + "CohBlankThresh",
                                                 assignerScope.Regularity,
                                                 assignerScope.Regular,
                                                 assignerScope.Index
                                             );
                // Each display update overwrites CohBlankThresh and raises a property change.
                m_cohBlankThreshCtrl.DisplayChanged += OnCohBlankThreshCtrlDisplayChanged;
            }

            if (m_meterSlotFreqsCtrl == null)
            {
                m_meterSlotFreqsCtrl = new EventAssignerControl
                                             (
                                                 assignerScope.NamePrefix + "MeterSlotFreqs",
                                                 assignerScope.Regularity,
                                                 assignerScope.Regular,
                                                 assignerScope.Index
                                             );
                m_meterSlotFreqsCtrl.DisplayChanged += OnMeterSlotFreqsCtrlDisplayChanged;
            }

            if (m_makeIrIsVisibleFunction )
            {
                // Kept across repeat calls, so only the first creates it.
                if (m_irIsVisibleFunction == null)
                {
                    m_irIsVisibleFunction = new ReadonlyLedAssignerFunction
                                                (
                                                    assignerScope.NamePrefix + "IrIsVisible",
                                                    assignerScope.Regularity,
                                                    assignerScope.Regular,
                                                    assignerScope.Index
                                                );

                    m_irIsVisibleFunction.SetBaseColour(DefaultColour, true);
                }
            }

            // Functions, colours and visibility handlers are set up together inside this guard, so
            // they happen exactly once.
            if (m_irManipulationFunctions.Count == 0)
            {
                m_irManipulationFunctions[IrManipulation.CentreOnPeak] =
                    new LedEventTriggerSwitchAssignerFunction
                        (
                            assignerScope.NamePrefix + "IrCentreOnVisiblePeak",
                            assignerScope.Regularity,
                            assignerScope.Regular,
                            assignerScope.Index,
                            m_irManipulationLabels[IrManipulation.CentreOnPeak],
                            CentreOnPeak
                        );
                m_irManipulationFunctions[IrManipulation.CentreOnPeakAndZoomIn] =
                    new LedEventTriggerSwitchAssignerFunction
                        (
                            assignerScope.NamePrefix + "IrCentreOnPeakAndZoomIn",
                            assignerScope.Regularity,
                            assignerScope.Regular,
                            assignerScope.Index,
                            m_irManipulationLabels[IrManipulation.CentreOnPeakAndZoomIn],
                            CentreOnPeakAndZoomIn
                        );
                m_irManipulationFunctions[IrManipulation.CentreOnPeakAndZoomOut] =
                    new LedEventTriggerSwitchAssignerFunction
                        (
                            assignerScope.NamePrefix + "IrCentreOnPeakAndZoomOut",
                            assignerScope.Regularity,
                            assignerScope.Regular,
                            assignerScope.Index,
                            m_irManipulationLabels[IrManipulation.CentreOnPeakAndZoomOut],
                            CentreOnPeakAndZoomOut
                        );
                m_irManipulationFunctions[IrManipulation.CentreOnPeakAndResetZoom] =
                    new LedEventTriggerSwitchAssignerFunction
                        (
                            assignerScope.NamePrefix + "IrCentreOnPeakAndResetZoom",
                            assignerScope.Regularity,
                            assignerScope.Regular,
                            assignerScope.Index,
                            m_irManipulationLabels[IrManipulation.CentreOnPeakAndResetZoom],
                            CentreOnPeakAndResetZoom
                        );
                // Applies the shared base colour to all four manipulation functions.
                foreach (var value in m_irManipulationFunctions.Values)
                    value.SetBaseColour(DefaultColour);
                       
                // The three LED states that decide visibility are wired before the first
                // evaluation. The direct call then sets m_irIsVisible and applies validity to the
                // new functions at once, instead of waiting for the first LED change.
                SelectAlt.BoolLedStateChanged += UpdateIrIsVisible;
                GraphSelectionMain.ShowIr.BoolLedStateChanged += UpdateIrIsVisible;
                GraphSelectionAlt.ShowIr.BoolLedStateChanged += UpdateIrIsVisible;
                UpdateIrIsVisible();
            }
        }

        /// <summary>
        /// Virtual so subclasses can react differently. Event arguments of any other type are
        /// ignored, and the incoming values are copied into a new list.
        /// </summary>
        protected virtual void OnMeterSlotFreqsCtrlDisplayChanged(object sender, ValueEventArgs args)
        {
            var doubleListValueEventArgs = args as DoubleListValueEventArgs;
            if (doubleListValueEventArgs == null) return;
            MeterSlotFreqs =  new List<double>(doubleListValueEventArgs.DoubleListValue);
            OnPropertyChanged("MeterSlotFreqs");
        }

        private void OnCohBlankThreshCtrlDisplayChanged(object sender, ValueEventArgs args)
        {
            // Values of any other type are ignored and the threshold keeps its last value.
            var realValueEventArgs = args as RealValueEventArgs;
            if (realValueEventArgs == null) return;
            CohBlankThresh = realValueEventArgs.RealValue;
            OnPropertyChanged("CohBlankThresh");
        }
        
        /// <summary>
        /// Feeds IrZoomReset's validity into the reset-zoom entry and refreshes only that function.
        /// </summary>
        private void OnIrZoomResetInputValidityChanged(object sender, EventArgs args)
        {
            m_irManipulationInputValidities[IrManipulation.CentreOnPeakAndResetZoom] = IrZoomReset.InputValid;
            UpdateIrManipulationFunctionsValidity(IrManipulation.CentreOnPeakAndResetZoom);
        }

        private void OnIrScrollMeterValsCtrlPrepareChanged(object sender, PrepareEventArgs args)
        {
            // The prepare state of the scroll control drives only the centre-on-peak function.
            m_irManipulationInputValidities[IrManipulation.CentreOnPeak] = args.InputValid;
            // Refreshes just this entry; other manipulation functions keep their current state.
            UpdateIrManipulationFunctionsValidity(IrManipulation.CentreOnPeak);
        }

        private void OnIrZoomInAndScrollMeterValsCtrlPrepareChanged(object sender, PrepareEventArgs args)
        {
            // Same pattern for the zoom-in control and its function.
            m_irManipulationInputValidities[IrManipulation.CentreOnPeakAndZoomIn] = args.InputValid;
            UpdateIrManipulationFunctionsValidity(IrManipulation.CentreOnPeakAndZoomIn);                
        }

        private void OnIrZoomOutAndScrollMeterValsCtrlPrepareChanged(object sender, PrepareEventArgs args)
        {
            // Same pattern for the zoom-out control and its function.
            m_irManipulationInputValidities[IrManipulation.CentreOnPeakAndZoomOut] = args.InputValid;
            UpdateIrManipulationFunctionsValidity(IrManipulation.CentreOnPeakAndZoomOut);
        }

        /// <summary>
        /// Execute delegate for SetRefDelayCommand; the command parameter is passed through as is.
        /// </summary>
        private void ExecuteSetRefDelay(object parameter)
        {
            SetCopyToRefDelayStr(parameter);
        }
    }
}
