/*
 * Holds the audio-follow-video settings panel: four LED switches and seven real-valued controls,
 * plus a time graph. The five timing controls (delay, rise, on, hold, fall) are mapped to graph
 * parameters. The constructor wires each one so that changes to its value, maximum or validity are
 * pushed into the graph calculator. GraphOutputValidity gathers the validity of those five into
 * one flag. LoadInScope registers all eleven controls under an "AFV." scope.
 */
namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using PRIRORA.NetworkTypes;
    using PRIRORA.UIFramework.Assigner;
    using PRIRORA.DisplayUtils.Graphs;

    public class AfvPanelViewModel : ContainerViewModel, PRIRORA.UIFramework.Assigner.ILoadsInAssignerScope
    {
        private AfvTimeGraphCalc graphCalc;
        private OutputValidity graphValidity;

        /// <summary>
        /// Only the five timing controls appear here, so OnLevel and OffLevel are never pushed to
        /// the graph. The map must be built before ConnectEvents runs, because that method iterates
        /// it.
        /// </summary>
        readonly Dictionary<PRIRORA.DisplayUtils.Graphs.AfvTimeGraphCalc.Parameter, RealAssignerControlViewModel> dictionary;

        public AfvPanelViewModel(AfvEventsViewModel afvEvents)
        {
            AfvEvents = afvEvents;

            GraphCalc = new AfvTimeGraphCalc();
            AddChildren(new UIFramework.ViewModel[] { 
                OnLevelManualMode = new LedSwitchAssignerControlViewModel(),
                AutoOffMode = new LedSwitchAssignerControlViewModel(),
                Enable = new LedSwitchAssignerControlViewModel(),
                Fire = new LedSwitchAssignerControlViewModel(),
                DelayTime = new SelectableRealAssignerControlData(),
                RiseTime = new SelectableRealAssignerControlData(),
                OnTime = new SelectableRealAssignerControlData(),
                HoldTime = new SelectableRealAssignerControlData(),
                FallTime = new SelectableRealAssignerControlData(),
                OnLevel = new SelectableRealAssignerControlData(),
	            OffLevel = new SelectableRealAssignerControlData()});

            dictionary = new Dictionary<AfvTimeGraphCalc.Parameter, RealAssignerControlViewModel> {
	            {AfvTimeGraphCalc.Parameter.DelayTime, DelayTime.RealValueViewModel},
	            {AfvTimeGraphCalc.Parameter.RiseTime, RiseTime.RealValueViewModel},
	            {AfvTimeGraphCalc.Parameter.OnTime, OnTime.RealValueViewModel},
	            {AfvTimeGraphCalc.Parameter.HoldTime, HoldTime.RealValueViewModel},
	            {AfvTimeGraphCalc.Parameter.FallTime, FallTime.RealValueViewModel}};
	        
            ConnectEvents();
            // Sets the starting combined validity, since no validity-changed event has fired yet.
            UpdateGraphOutputValidity();
        }

        #region view model properties

        private AfvEventsViewModel afvEvents;
        public AfvEventsViewModel AfvEvents
        {
            get { return afvEvents; }
            private set { afvEvents = value; }
        }

        private LedSwitchAssignerControlViewModel onLevelManualMode;
        public LedSwitchAssignerControlViewModel OnLevelManualMode
        {
            get { return onLevelManualMode; }
            private set { onLevelManualMode = value; }
        }

        private LedSwitchAssignerControlViewModel autoOffMode;
        public LedSwitchAssignerControlViewModel AutoOffMode
        {
            get { return autoOffMode; }
            private set { autoOffMode = value; }
        }

        private LedSwitchAssignerControlViewModel enable;
        public LedSwitchAssignerControlViewModel Enable
        {
            get { return enable; }
            private set { enable = value; }
        }

        private LedSwitchAssignerControlViewModel fire;
        public LedSwitchAssignerControlViewModel Fire
        {
            get { return fire; }
            private set { fire = value; }
        }

        private SelectableRealAssignerControlData delayTime;
        public SelectableRealAssignerControlData DelayTime
        {
            get { return delayTime; }
            private set { delayTime = value; }
        }

        private SelectableRealAssignerControlData riseTime;
        public SelectableRealAssignerControlData RiseTime
        {
            get { return riseTime; }
            private set { riseTime = value; }
        }

        private SelectableRealAssignerControlData onTime;
        public SelectableRealAssignerControlData OnTime
        {
            get { return onTime; }
            private set { onTime = value; }
        }

        private SelectableRealAssignerControlData holdTime;
        public SelectableRealAssignerControlData HoldTime
        {
            get { return holdTime; }
            private set { holdTime = value; }
        }

        private SelectableRealAssignerControlData fallTime;
        public SelectableRealAssignerControlData FallTime
        {
            get { return fallTime; }
            private set { fallTime = value; }
        }

        private SelectableRealAssignerControlData onLevel;
        public SelectableRealAssignerControlData OnLevel
        {
            get { return onLevel; }
            private set { onLevel = value; }
        }

        private SelectableRealAssignerControlData offLevel;
        public SelectableRealAssignerControlData OffLevel
        {
            get { return offLevel; }
            private set { offLevel = value; }
        }

        public AfvTimeGraphCalc GraphCalc
        {
            get { return graphCalc; }
            set
            {
                // Always raises, even for the same instance. The wired handlers read the field on
                // each call, so later updates reach whichever calculator is current.
                graphCalc = value;
                OnPropertyChanged("GraphCalc");
            }
        }

        public OutputValidity GraphOutputValidity
        {
            get { return graphValidity; }
            set
            {
                // Raises only on a real change, so repeated validity events with no net effect do
                // not notify.
                if (graphValidity != value)
                {
                    graphValidity = value;
                    OnPropertyChanged("GraphOutputValidity");
                }
            }
        }
        #endregion

        void ConnectEvents()
        {
            foreach (var k in dictionary)
            {
                // Copied into locals so each lambda keeps its own parameter and control for this
                // entry.
                var parameter = k.Key;
                var control = k.Value;

                EventHandler valueChangedHandler = (sender, e) => SetGraphValue(parameter, control);
                EventHandler maximumChangedHandler = (sender, e) => SetGraphMax(parameter, control);

                control.Value.InputValueChanged += valueChangedHandler;
                control.Value.MaximumChanged += maximumChangedHandler;
                // A validity change re-pushes the value, because the value sent depends on
                // validity (see the control overload of SetGraphValue).
                control.OutputValidityChanged += valueChangedHandler;
                // Also recomputes the combined flag on every validity change of any of the five
                // controls.
                control.OutputValidityChanged += UpdateGraphOutputValidity;

                // Called directly with null arguments to seed the graph with the current value and
                // maximum, since no event has fired yet.
                valueChangedHandler(null, null);
                maximumChangedHandler(null, null);
            }
            
        }

        void SetGraphValue(AfvTimeGraphCalc.Parameter parameter, double value)
        {
            // Reads the field once into a local, so the null check and the call use the same
            // instance even if GraphCalc is replaced in between.
            var theGraphcalc = graphCalc;
            if (theGraphcalc != null)
                theGraphcalc.SetValue(parameter, value);
        }

        void SetGraphValue(AfvTimeGraphCalc.Parameter parameter, RealAssignerControlViewModel control)
        {
            if (control != null)
                SetGraphValue(parameter, control.OutputValid == OutputValidity.None ? control.Value.Maximum : control.Value.InputValue);
        }

        void SetGraphMax(AfvTimeGraphCalc.Parameter parameter, RealAssignerControlViewModel control)
        {
            var theGraphCalc = graphCalc;
            if (theGraphCalc != null && control != null)
            {
                // When the output is invalid, the plotted value follows the new maximum. This
                // keeps it consistent with the control overload of SetGraphValue.
                theGraphCalc.SetMax(parameter, control.Value.Maximum);
                if (control.OutputValid == OutputValidity.None)
                    SetGraphValue(parameter, control.Value.Maximum);
            }
        }

        /// <summary>
        /// The default arguments let this serve both as an EventHandler and as a plain call from
        /// the constructor.
        /// </summary>
        void UpdateGraphOutputValidity(object sender = null, EventArgs e = null)
        {
            // Any one invalid timing control makes the whole graph None; it is Valid only when
            // none of the five is None.
            GraphOutputValidity = dictionary.Values.Any(k => k.OutputValid == OutputValidity.None) ? OutputValidity.None : OutputValidity.Valid;
        }

        #region ILoadsInAssignerScope

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The extended scope is disposed after registration ends, so the "AFV." extension
            // covers only these eleven controls.
            using (var scope = assignerScope.Extend("AFV."))
            {
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, String> {
                    { OnLevelManualMode, "OnLevelManualMode" },
                    { AutoOffMode, "AutoOffMode" },
                    { Enable, "Enable" },
                    { Fire, "Fire" },
                    { DelayTime, "DelayTime" },
                    { RiseTime, "RiseTime" },
                    { OnTime, "OnTime" },
                    { HoldTime, "HoldTime" },
                    { FallTime, "FallTime" },
                    { OnLevel, "OnLevel" },
                    { OffLevel, "OffLevel" }
                });
            }
        }

        #endregion
    }
}
