/*
 * Models the automix section of a channel details window as a container of assigner controls:
 * switches, two meters, a weight value, a group selector and, for each automix group index, a
 * depth value plus two selector switches. The current Group value picks which per-group depth
 * control Depth exposes. AlterDepth switches between editing weight and editing depth. Turning it
 * on presses the depth selectors for the current group, turning it off presses the weight
 * selectors, and group changes or loss of group validity keep that selection in step. LoadInScope
 * binds every control to its name under an "AutomixControl." scope.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
	public class AutomixPanelViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
	    public AutomixPanelViewModel()
	    {
	        // Arguments are evaluated left to right, so In, Reset, IsSlave and AllocateDsp are
	        // already assigned when the list for InMultiSwitch is built; moving InMultiSwitch
	        // above them would put nulls into that list.
	        AddChildren(
	            In = new LedSwitchAssignerControlViewModel(),
	            Reset = new LedSwitchAssignerControlViewModel(),
                IsSlave = new LedSwitchAssignerControlViewModel(), 
                AllocateDsp = new LedSwitchAssignerControlViewModel(), 
                InMultiSwitch = new MultiSwitchViewModel(new List<LedSwitchAssignerControlViewModel>(){In, Reset, IsSlave, AllocateDsp}),
	            GateGainMeter = new MeterViewModel(),
	            AutoGainMeter = new MeterViewModel(),
	            Weight = new SelectableRealAssignerControlData(),
	            SelectBayParamWeightSubPage = new LedSwitchAssignerControlViewModel(),
	            SelectBayFPWeight = new LedSwitchAssignerControlViewModel(),
	            Group = new RealAssignerControlViewModel(),
                IndGain = new LedSwitchAssignerControlViewModel()
            );

	        // One depth control and two selector switches are created per index from the automix
	        // group regularities, keyed by that index so the Group value can look them up
	        // directly.
	        this.AutomixGroupRange = AssignerRegularityHelper.AllRegulars(AssignerRegularity.AutomixGroup);
	        this.depthControls = new Dictionary<int,SelectableRealAssignerControlData>();
	        this.depthSubPageSelectors = new Dictionary<int,LedSwitchAssignerControlViewModel>();
	        this.fpDepthSelectors = new Dictionary<int,LedSwitchAssignerControlViewModel>();
	        foreach (var index in this.AutomixGroupRange)
	        {
                this.depthControls[index] = new SelectableRealAssignerControlData();
                this.depthSubPageSelectors[index] = new LedSwitchAssignerControlViewModel();
                this.fpDepthSelectors[index] = new LedSwitchAssignerControlViewModel();
	        }
	        this.AddChildren(this.depthControls.Values);
	        this.AddChildren(this.depthSubPageSelectors.Values);
	        this.AddChildren(this.fpDepthSelectors.Values);
            
	        // Subscribed only after Group exists; these handlers keep Depth and the pressed
	        // selectors following the group value and its validity.
	        this.Group.Value.ValueChanged += OnGroupValueChanged;
	        this.Group.OutputValidityChanged += OnGroupCrossValidityChanged;
	    }

	    public LedSwitchAssignerControlViewModel In { get; private set; }

        public LedSwitchAssignerControlViewModel Reset { get; private set; }

        public LedSwitchAssignerControlViewModel IsSlave { get; private set; }

        public LedSwitchAssignerControlViewModel AllocateDsp { get; private set; }

        public MultiSwitchViewModel InMultiSwitch { get; private set; }

        public MeterViewModel GateGainMeter { get; private set; }

        public MeterViewModel AutoGainMeter { get; private set; }

        public SelectableRealAssignerControlData Weight { get; private set; }

        public RealAssignerControlViewModel Group { get; private set; }

        public LedSwitchAssignerControlViewModel IndGain { get; private set; }

        public IEnumerable<int> AutomixGroupRange { get; private set; }

        public LedSwitchAssignerControlViewModel SelectBayParamWeightSubPage { get; private set; }

        public LedSwitchAssignerControlViewModel SelectBayFPWeight { get; private set; }


        /// <summary>
        /// Truncates the Group value to an int key, and a value with no matching group index gives
        /// null rather than throwing; for example a value of 2.0 returns the depth control built
        /// for index 2.
        /// </summary>
        public SelectableRealAssignerControlData Depth
		{
		    get
		    {
		        if (!this.depthControls.ContainsKey((int) this.Group.Value.Value))
		        {
		            return null;
		        }
		        return this.depthControls[(int) this.Group.Value.Value];
		    }
		}


        /// <summary>
        /// Backing field, read directly by OnGroupValueChanged so the handler does not go through
        /// the setter's validity check.
        /// </summary>
        private bool alterDepth;

        private readonly Dictionary<int, SelectableRealAssignerControlData> depthControls;

        private readonly Dictionary<int, LedSwitchAssignerControlViewModel> depthSubPageSelectors;

        private readonly Dictionary<int, LedSwitchAssignerControlViewModel> fpDepthSelectors;

        public bool AlterDepth
        {
            get { return this.alterDepth; }
            set
            {
                // Only a real change is accepted, and turning on also needs Group output to be
                // Valid; turning off is allowed at any validity so the panel can fall back to
                // weight editing.
                if ((value != this.alterDepth) && (this.Group.OutputValid == OutputValidity.Valid || !value))
                {
                    this.alterDepth = value;
                    this.OnPropertyChanged("AlterDepth");
                    // Pressing both the parameter sub-page selector and the front-panel selector
                    // moves both bays to the current group's depth; the else branch moves them
                    // back to weight.
                    if (this.alterDepth)
                    {
                        var depthIndex = (int) Group.Value.Value;
                        this.depthSubPageSelectors[depthIndex].SendPress();
                        this.fpDepthSelectors[depthIndex].SendPress();
                    }
                    else
                    {
                        SelectBayParamWeightSubPage.SendPress();
                        SelectBayFPWeight.SendPress();
                    }
                }
            }
        }

        /// <summary>
        /// Forces the panel out of depth editing whenever the group value stops being valid, which
        /// also presses the weight selectors through the setter.
        /// </summary>
        private void OnGroupCrossValidityChanged(object sender, EventArgs e)
        {
            if (this.Group.OutputValid != OutputValidity.Valid)
            {
                this.AlterDepth = false;
            }
        }

        /// <summary>
        /// Signals that Depth now resolves to a different control, and while depth editing is on
        /// re-presses the selectors for the new group so the bays follow it.
        /// </summary>
        private void OnGroupValueChanged(object sender, EventArgs e)
        {
            this.OnPropertyChanged("Depth");
            if (this.alterDepth)
            {
                var depthIndex = (int)Group.Value.Value;
                this.depthSubPageSelectors[depthIndex].SendPress();
                this.fpDepthSelectors[depthIndex].SendPress();
            }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            using (var automixControlScope = assignerScope.Extend("AutomixControl."))
            {
                automixControlScope.BuildAssignerControls(
                    new Dictionary<IBuildsAssignerControl, string>
                    { {this.In, "In"}
                    , {this.Reset, "Reset"}
                    , {this.IsSlave, "IsSlave"}
                    , {this.AllocateDsp, "AllocateDsp"}
                    , {this.GateGainMeter, "GateGainMeter"}
                    , {this.AutoGainMeter, "AutoGainMeter"}
                    , {this.Weight, "Weight"}
                    , {this.SelectBayParamWeightSubPage, "SelectBayParamWeightSubPage"}
                    , {this.SelectBayFPWeight, "SelectBayFPWeight"}
                    , {this.Group, "Group"}
                    , {this.IndGain, "IndGain"}
                    });
                // Per-group controls get the index appended to their name, so index 3 binds as
                // "Depth3", "SelectBayParamDepthSubPage3" and "SelectBayFPDepth3".
                foreach (var i in AutomixGroupRange)
                {
                    automixControlScope.BuildAssignerControl(this.depthControls[i], "Depth" + i);
                    automixControlScope.BuildAssignerControl(this.depthSubPageSelectors[i], "SelectBayParamDepthSubPage" + i);
                    automixControlScope.BuildAssignerControl(this.fpDepthSelectors[i], "SelectBayFPDepth" + i);
                }
            }
        }
	    
        /// <summary>
        /// Goes through the AlterDepth setter, so a toggle to on is ignored while Group output is
        /// not valid.
        /// </summary>
        public void ToggleAlterDepth()
	    {
	        this.AlterDepth = !this.AlterDepth;
        }
    }
}
