/*
 * Builds the gate's transfer-function view model from three selectable real controls (threshold,
 * knee and depth), a plain real control for ratio and an LED switch for invert mode. The
 * constructor adds all five as children, passes them to the base class's graph properties, and
 * then refreshes the graph's validity and colour. Loading registers all five controls by name in
 * the scope it is given.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Dynamics;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    public class MmDynamicsSectionGateTransferFunctionViewModel : DynamicsSectionGateTransferFunctionViewModel
    {
        public MmDynamicsSectionGateTransferFunctionViewModel() : base(419)
        {
            AddChildren(
                Threshold = new SelectableRealAssignerControlData(),
                Knee = new SelectableRealAssignerControlData(),
                Depth = new SelectableRealAssignerControlData(),
                Ratio = new RealAssignerControlViewModel(),
                InvertMode = new LedSwitchAssignerControlViewModel()
            );

            // These assignments must follow AddChildren, which creates the controls they read.
            ThresholdRealVm = Threshold.RealValueViewModel;
            KneeRealVm = Knee.RealValueViewModel;
            DepthRealVm = Depth.RealValueViewModel;
            // Ratio is itself a RealAssignerControlViewModel, so it is assigned directly; the
            // other three expose theirs through RealValueViewModel.
            RatioRealVm = Ratio;
            InvertModeSwitchVm = InvertMode;

            // The graph is refreshed only after all five base properties are set.
            UpdateGraphOutputValidity();
            UpdateGraphColour();
        }

        public SelectableRealAssignerControlData Threshold { get; private set; }
        public SelectableRealAssignerControlData Knee { get; private set; }
        public SelectableRealAssignerControlData Depth { get; private set; }
        public RealAssignerControlViewModel Ratio { get; private set; }

        public LedSwitchAssignerControlViewModel InvertMode { get; private set; }

        /// <summary>
        /// All five controls, including InvertMode, are registered without extending the scope.
        /// </summary>
        public override void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary <IBuildsAssignerControl, string>
            {
                {Threshold, "Threshold"},
                {Knee, "Knee"},
                {Depth, "Depth"},
                {Ratio, "Ratio"},
                {InvertMode, "InvertMode"}
            });
        }
    }
}
