/*
 * Builds one channel strip view model from many sub-panels and binds their controls to assigner
 * names when loaded. The constructor creates every child, optionally a meter, and a visibility
 * tally, then wires selection events so that switching a bus button on marks the lower area's bus
 * feeds as selected and switching another tracked control on clears that mark. Load opens an
 * Index-regular scope on the strip number and splits it into a "GlobalStripControls." branch and a
 * "StripControls." branch. Some controls are bound with Regular converted by
 * UISizes.ScreenStripToSurfaceStrip for the channel view while others keep the screen strip
 * Number, so the order of assignments and builds in Load matters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips;
using PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips.DynamicAutomation;
using PRIRORA.ChannelView.ViewModels.Broadcast.Meters;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIConfig;
using ChannelView.ViewModels.Common.ChannelStrips;
using PRIRORA.ViewModel;
using PRIRORA.ViewModel.Channel;
using PRIRORA.ViewModel.Helper;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
    public class StripViewModel : ContainerViewModel
    {
        private readonly int _channelView;
        private int _number;
        private readonly LedSwitchAssignerControlViewModel _selected;
        private readonly VisibilityTally _barVisibilityTally;
        private readonly InputPanelViewModel _input;
        private readonly StripMeterViewModel _meter;
        private readonly UpperContextPanelsViewModel _upperPanels;
        private readonly LowerContextAreaViewModel _lowerArea;
        private readonly UpperContextButtonsViewModel _selectButtons;
        private readonly FunctionPanelViewModel _functionPanel;
        private readonly ProcessingButtonsViewModel _processingButtons;
        private readonly LedSwitchAssignerControlViewModel _pathLock;
        private readonly DynamicAutomationStateSetterViewModel _pathAutomation;
        private readonly InfoViewModel _info;
        private readonly StripSwitchCombinerViewModel _switchCombiner;
        private readonly LedSwitchAssignerControlViewModel _pathEventsSelected;
        private readonly PathRecallProtectIndicatorViewModel _pathRecallProtectIndicators;
        private readonly BoolLedStateViewModel _pathRecallProtectOn;
        /// <summary>
        /// Static, so every strip instance writes to the same trace source.
        /// </summary>
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("StripViewModel");

        /// <summary>
        /// The setter is public, but the function panel and the bar visibility tally take the value
        /// once in the constructor, while Load reads it on each call; changing it after
        /// construction leaves those two on the old value.
        /// </summary>
        public int Number
        {
            get { return _number; }
            set { _number = value; }
        }

        public LedSwitchAssignerControlViewModel Selected
        {
            get { return _selected; }
        }

        public VisibilityTally BarVisibilityTally
        {
            get { return _barVisibilityTally; }
        }

        public InputPanelViewModel Input
        {
            get { return _input; }
        }

        public StripMeterViewModel Meter
        {
            get { return _meter; }
        }

        /// <summary>
        /// False when the strip was constructed with hasMeter false, since _meter is then never
        /// assigned.
        /// </summary>
        public bool HasMeter
        {
            get { return Meter != null; }
        }

        public UpperContextPanelsViewModel UpperPanels
        {
            get { return _upperPanels; }
        }

        public LowerContextAreaViewModel LowerArea
        {
            get { return _lowerArea; }
        }

        public UpperContextButtonsViewModel SelectButtons
        {
            get { return _selectButtons; }
        }

        public FunctionPanelViewModel FunctionPanel
        {
            get { return _functionPanel; }
        }

        public ProcessingButtonsViewModel ProcessingButtons
        {
            get { return _processingButtons; }
        }

        public LedSwitchAssignerControlViewModel PathLock
        {
            get { return _pathLock; }
        }

        public DynamicAutomationStateSetterViewModel PathAutomation
        {
            get { return _pathAutomation; }
        }

        public InfoViewModel Info
        {
            get { return _info; }
        }

        public StripSwitchCombinerViewModel SwitchCombiner
        {
            get { return _switchCombiner; }
        }

        public LedSwitchAssignerControlViewModel PathEventsSelected
        {
            get { return _pathEventsSelected; }
        }

        public PathRecallProtectIndicatorViewModel PathRecallProtectIndicators
        {
            get { return _pathRecallProtectIndicators; }
        }

        public BoolLedStateViewModel PathRecallProtectOn
        {
            get { return _pathRecallProtectOn; }
        }

        public StripViewModel(int number, bool hasMeter, int channelView)
        {
            _channelView = channelView;
            // Set before AddChildren because FunctionPanelViewModel takes Number as an argument.
            Number = number;
            AddChildren(
                _selectButtons = new UpperContextButtonsViewModel(_channelView),
                _input = new InputPanelViewModel(_channelView),
                _upperPanels = new UpperContextPanelsViewModel(),
                _lowerArea = new LowerContextAreaViewModel(),
                _functionPanel = new FunctionPanelViewModel(Number),
                _processingButtons = new ProcessingButtonsViewModel(_channelView),
                _info = new InfoViewModel(),
                _selected = new LedSwitchAssignerControlViewModel(),
                _pathLock = new LedSwitchAssignerControlViewModel(),
                _pathAutomation = new DynamicAutomationStateSetterViewModel(),
                _switchCombiner = new StripSwitchCombinerViewModel(LedColourType.GreenAmber),
                _pathEventsSelected = new LedSwitchAssignerControlViewModel(),
                _pathRecallProtectIndicators = new PathRecallProtectIndicatorViewModel(),
                _pathRecallProtectOn = new BoolLedStateViewModel()
                );

            // The meter is added in a separate AddChildren call, after the fixed children, and
            // only when requested.
            if (hasMeter)
            {
                AddChildren(_meter = new StripMeterViewModel());
            }

            // The tally is not added as a child; it uses the unconverted Number with Index
            // regularity, like the first builds in the "StripControls." branch of Load.
            _barVisibilityTally = new VisibilityTally("StripControls.ChannelBarVisibility", AssignerRegularity.Index, Number, 0);
            // Must run after all children exist, because each subscription dereferences a child or
            // one of its members.
            HookUpEvents();
        }

        private void HookUpEvents()
        {
            UpperPanels.BusPanelFeedListChanged += OnBusPanelFeedListChanged;
            SelectButtons.BusButtonSelectionChange += OnBusButtonSelectionChange;
            SelectButtons.FadersButton.BoolLedStateChanged += OnOtherSelectionChange;
            Input.Selected.BoolLedStateChanged += OnOtherSelectionChange;
            ProcessingButtons.AnyButtonSelectionChange += OnOtherSelectionChange;
            UpperPanels.RoutesOverview.Selected.BoolLedStateChanged += OnOtherSelectionChange;
            PathEventsSelected.BoolLedStateChanged += OnOtherSelectionChange;
        }

        /// <summary>
        /// Reacts only when the sender is an LED switch whose state is now on; switching a bus
        /// button off, or a sender of another type, leaves the bus feed selection unchanged.
        /// </summary>
        private void OnBusButtonSelectionChange(object sender, EventArgs e)
        {
            LedSwitchAssignerControlViewModel wasSelected = sender as LedSwitchAssignerControlViewModel;
            if ((wasSelected != null && wasSelected.BoolLedState))
            {
                LowerArea.BusFeeds.SetSelectionState(true);
            }

        }

        /// <summary>
        /// Shared by the faders button, input selection, processing buttons, routes overview
        /// selection and path events switch; switching any of them on clears the bus feed
        /// selection, while switching one off does nothing.
        /// </summary>
        private void OnOtherSelectionChange(object sender, EventArgs e)
        {
            LedSwitchAssignerControlViewModel wasSelected = sender as LedSwitchAssignerControlViewModel;
            if ((wasSelected != null && wasSelected.BoolLedState))
            {
                LowerArea.BusFeeds.SetSelectionState(false);
            }
        }

        /// <summary>
        /// A sender that is not a PathBusFeedListViewModel reaches SetFeedList as null.
        /// </summary>
        private void OnBusPanelFeedListChanged(object sender, EventArgs e)
        {
            LowerArea.BusFeeds.SetFeedList(sender as PathBusFeedListViewModel);
        }

        /// <summary>
        /// Presses the path events switch, the same control whose BoolLedStateChanged is hooked to
        /// OnOtherSelectionChange.
        /// </summary>
        public void SelectPathEventsView()
        {
            _pathEventsSelected.SendPress();
        }

        public override void Load()
        {
            base.Load();
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, string.Format("StripViewModel loading for ChannelView {0}", _channelView));
            // Regular starts as the screen strip Number; for example, strip 3 loads with Regular 3
            // until a branch converts it.
            using (var stripScope = new AssignerScope
                {
                    Regularity = AssignerRegularity.Index,
                    Regular = Number,
                })
            {
                // The extended scope adds the "GlobalStripControls." prefix; its Regular is
                // replaced by the surface strip for this channel view before anything is bound, so
                // both controls in this branch use the converted value.
                using (var globalStripScope = stripScope.Extend("GlobalStripControls."))
                {
                    globalStripScope.Regular = UISizes.ScreenStripToSurfaceStrip(globalStripScope.Regular, _channelView);
                    TraceSource.TraceEvent(TraceEventType.Verbose, 0, string.Format("globalStripScope is using Regular {0}", globalStripScope.Regular));
                    _switchCombiner.LoadInScope(globalStripScope);

                    globalStripScope.BuildAssignerControl(_pathRecallProtectOn, "PathRecallProtectOn");
                }

                // This branch binds in two phases: children and the two selection switches first
                // with the screen strip Number, then PathLock and the recall protect indicators
                // after Regular is converted.
                using (var channelBarScope = stripScope.Extend("StripControls."))
                {
                    LoadAllScopedChildren(channelBarScope);
                    channelBarScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                        {
                            {_selected, "Selected"},
                            {_pathEventsSelected, "PathEvents.Selected"},
                        });

                    // Moving this assignment above the earlier builds would give the scoped
                    // children, Selected and PathEvents.Selected the surface strip number instead
                    // of the screen one.
                    channelBarScope.Regular = UISizes.ScreenStripToSurfaceStrip(channelBarScope.Regular, _channelView);
                    TraceSource.TraceEvent(TraceEventType.Verbose, 0, string.Format("stripScope is using Regular {0} only for PathLock and Path Recall protect indicators.", channelBarScope.Regular));
                    channelBarScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                        {
                            {_pathLock, "PathLock"},
                            {_pathRecallProtectIndicators, "PathRecallProtectIndicators"},
                        });
                }
            }
        }
    }
}
