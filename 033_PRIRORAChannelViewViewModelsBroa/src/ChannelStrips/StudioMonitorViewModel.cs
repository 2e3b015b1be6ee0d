/*
 * Holds the controls for one numbered studio monitor controller: gain, solo, dim and talkback
 * values, their numeric displays, LED switches, two grouped switch pairs, and a fixed bank of
 * source switches with labels. The constructor builds every child and wires a handler so the
 * selected-source legend refreshes when the source number changes. Load then binds each control to
 * a "MonitorControls.*Ctrl" assigner name inside a MonitorControllerEvent scope keyed by this
 * monitor's number. The indexed sources and labels are bound by loop, and all scoped children are
 * loaded inside the same scope.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
    public class StudioMonitorViewModel : ContainerViewModel
    {
        /// <summary>
        /// Sets the size of MonitorSource and MonitorSourceLabels and the bound of the loop in
        /// Load; assigner names for them run from 1 to this value.
        /// </summary>
        private const int NumberOfMonitorSources = 24;

        public SelectableRealAssignerControlData Gain { get; private set; }
        public SelectableRealAssignerControlData Solo { get; private set; }
        public SelectableRealAssignerControlData Dim { get; private set; }
        public SelectableRealAssignerControlData TalkbackGain { get; private set; }
        public SelectableRealAssignerControlData TalkbackDim { get; private set; }
        public ValueDisplayStringViewModel GainNumericalEntry { get; }
        public ValueDisplayStringViewModel SoloNumericalEntry { get; }
        public ValueDisplayStringViewModel DimNumericalEntry { get; }
        public ValueDisplayStringViewModel TalkbackGainNumericalEntry { get; }
        public ValueDisplayStringViewModel TalkbackDimNumericalEntry { get; }

        public LedSwitchAssignerControlViewModel CutState { get; private set; }

        public LedSwitchAssignerControlViewModel TalkbackState { get; private set; }

        public LedSwitchAssignerControlViewModel DimState { get; private set; }

        public LedSwitchAssignerControlViewModel SoloState { get; private set; }

        public LedSwitchAssignerControlViewModel AutoSoloState { get; private set; }

        /// <summary>
        /// Groups SoloState and AutoSoloState; the same two instances are also bound individually
        /// in Load.
        /// </summary>
        public MultiSwitchViewModel SoloStateMultiSwitch { get; private set; }

        public LedSwitchAssignerControlViewModel SplitState { get; private set; }

        public LedSwitchAssignerControlViewModel AutoSplitState { get; private set; }

        public MultiSwitchViewModel SplitStateMultiSwitch { get; private set; }

        public GenericEnumValueNameAssignerControlViewModel SoloSource { get; private set; }

        public LedSwitchAssignerControlViewModel[] MonitorSource { get; private set; }

        public MultiSwitchViewModel MonitorSourceMultiSwitch { get; private set; }
        public ValueDisplayStringViewModel[] MonitorSourceLabels { get; }
        public ExternalMonitorSelectionAndLabellingViewModel MonitorSourceLabeller { get; }
        public RealAssignerControlViewModel MonitorSourceNumber { get; private set; }

        public string MonitorSourceSelectedLegend
        {
            // The source number is 1-based. A value of 3 reads MonitorSource[2], the switch bound
            // as "MonitorSource3Ctrl". The cast truncates any fraction, and values outside 1–24
            // throw IndexOutOfRangeException.
            get { return MonitorSource[(int)MonitorSourceNumber.Value.Value - 1].FunctionLegend;}
        }

        private readonly int _Number;
        public StudioMonitorViewModel(int monitorNumber)
        {
            // Set first because the labeller title built below reads Number.
            _Number = monitorNumber;
            AddChildren(Gain = new SelectableRealAssignerControlData(), 
                        Solo = new SelectableRealAssignerControlData(),
                        Dim = new SelectableRealAssignerControlData(), 
                        TalkbackGain = new SelectableRealAssignerControlData(),
                        TalkbackDim = new SelectableRealAssignerControlData(),
                        CutState = new LedSwitchAssignerControlViewModel(),
                        TalkbackState = new LedSwitchAssignerControlViewModel(),
                        DimState = new LedSwitchAssignerControlViewModel(),
                        SoloState = new LedSwitchAssignerControlViewModel(),
                        AutoSoloState = new LedSwitchAssignerControlViewModel(),
                        SoloStateMultiSwitch = new MultiSwitchViewModel(new List<LedSwitchAssignerControlViewModel>
                        {SoloState, AutoSoloState}),
                        SplitState = new LedSwitchAssignerControlViewModel(),
                        AutoSplitState = new LedSwitchAssignerControlViewModel(),
                        SplitStateMultiSwitch = new MultiSwitchViewModel(new List<LedSwitchAssignerControlViewModel>
                        {SplitState, AutoSplitState}),
                        SoloSource = new GenericEnumValueNameAssignerControlViewModel(),
                        MonitorSourceNumber = new RealAssignerControlViewModel(),
                        GainNumericalEntry = new ValueDisplayStringViewModel(),
                        SoloNumericalEntry = new ValueDisplayStringViewModel(),
                        DimNumericalEntry = new ValueDisplayStringViewModel(),
                        TalkbackGainNumericalEntry = new ValueDisplayStringViewModel(),
                        TalkbackDimNumericalEntry = new ValueDisplayStringViewModel()
            );


            // Range only fixes the count; each element is a fresh switch and the index is unused.
            var monitorSources =
                Enumerable.Range(1, NumberOfMonitorSources).Select(index => new LedSwitchAssignerControlViewModel()).ToList();

            // The array, the child list and the multi-switch all hold the same switch objects, so
            // MonitorSource[i] is the switch the group and the labeller act on.
            MonitorSource = monitorSources.ToArray();
            AddChildren(monitorSources);
            MonitorSourceMultiSwitch = new MultiSwitchViewModel(monitorSources);

            // Built the same way as the switches; label i pairs with switch i in the labeller and
            // in Load.
            var labels = Enumerable.Range(1, NumberOfMonitorSources).Select(index => new ValueDisplayStringViewModel()).ToList();
            MonitorSourceLabels = labels.ToArray();
            AddChildren(labels);

            // The labeller's title is "Studio Monitor " plus the monitor number, e.g. "Studio
            // Monitor 2".
            MonitorSourceLabeller = new ExternalMonitorSelectionAndLabellingViewModel(monitorSources, labels, "Studio Monitor " + Number.ToString(), null);

            // Hooks the inner value object, so the legend notification follows changes to the
            // source number itself.
            MonitorSourceNumber.Value.PropertyChanged += OnMonitorSourceNumberChanged;
        }

        private void OnMonitorSourceNumberChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other property names are ignored, so only a change to "Value" re-raises
            // MonitorSourceSelectedLegend.
            if (e.PropertyName.Equals("Value"))
                OnPropertyChanged("MonitorSourceSelectedLegend");
        }

        public int Number
        {
            get { return _Number; }
        }

        public override void Load()
        {
            // Base loading runs before any assigner binding in this scope.
            base.Load();

            // Regular = Number keys every name below to this monitor, so two monitors can share
            // the same control names. The scope is disposed after all binding, including the
            // scoped children.
            using (var assignerScope = new AssignerScope
            {
                Regularity = AssignerRegularity.MonitorControllerEvent,
                Regular = Number
            })
            {
                // Add assigners that are not indexed
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    {Gain, "MonitorControls.GainCtrl"},
                    {Solo, "MonitorControls.SoloCtrl"},
                    {Dim, "MonitorControls.DimCtrl"},
                    {TalkbackGain, "MonitorControls.TalkbackGainCtrl"},
                    {TalkbackDim, "MonitorControls.TalkbackDimCtrl"},
                    {CutState, "MonitorControls.CutStateCtrl"},
                    {TalkbackState, "MonitorControls.TalkbackStateCtrl"},
                    {DimState, "MonitorControls.DimStateCtrl"},
                    {SoloState, "MonitorControls.SoloStateCtrl"},
                    {AutoSoloState, "MonitorControls.AutoSoloStateCtrl"},
                    {SplitState, "MonitorControls.SplitStateCtrl"},
                    {AutoSplitState, "MonitorControls.AutoSplitStateCtrl"},
                    {SoloSource, "MonitorControls.SoloSourceCtrl"},
                    {MonitorSourceNumber, "MonitorControls.MonitorSourceNumberCtrl"},
                    {GainNumericalEntry, "MonitorControls.GainNumericalEntryCtrl"},
                    {SoloNumericalEntry, "MonitorControls.SoloNumericalEntryCtrl"},
                    {DimNumericalEntry, "MonitorControls.DimNumericalEntryCtrl"},
                    {TalkbackGainNumericalEntry, "MonitorControls.TalkbackGainNumericalEntryCtrl"},
                    {TalkbackDimNumericalEntry, "MonitorControls.TalkbackDimNumericalEntryCtrl"}
                });

                // Add indexed monitor sources and their labels
                for (int i = 0; i < NumberOfMonitorSources; ++i)
                {
                    // Index i binds to number i + 1. For example, i = 0 gives
                    // "MonitorControls.MonitorSource1Ctrl" and its label gives
                    // "MonitorControls.MonitorSourceNameLabel1Ctrl".
                    assignerScope.BuildAssignerControl(MonitorSource[i], "MonitorControls.MonitorSource" + (i + 1).ToString() + "Ctrl");
                    assignerScope.BuildAssignerControl(MonitorSourceLabels[i], "MonitorControls.MonitorSourceNameLabel" + (i + 1).ToString() + "Ctrl");
                }

                // Runs inside the using block, after the explicit bindings, so the children load
                // in the same monitor scope.
                LoadAllScopedChildren(assignerScope);
            }
        }
    }
}
