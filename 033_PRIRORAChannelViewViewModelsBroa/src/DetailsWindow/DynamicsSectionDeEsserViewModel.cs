/*
 * Builds the view models for a de-esser section, following the same pattern as the compressor with
 * three controls: threshold, ratio and knee. The transfer-function view model wires those
 * controls' real-value view models into the base graph properties and refreshes the graph. The
 * section view model uses its own In switch as the transfer function's in-circuit switch, so that
 * switch both acts as a registered control and gates the graph. Loading extends the scope with a
 * fixed "DeEsser." prefix, loads the children, then registers four switches.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Dynamics;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    public class MmDynamicsSectionDeEsserTransferFunctionViewModel : DynamicsSectionDeEsserTransferFunctionViewModel
    {
        public MmDynamicsSectionDeEsserTransferFunctionViewModel()
            : base(419)
        {
            AddChildren(
                Threshold = new SelectableRealAssignerControlData(),
                Ratio = new SelectableRealAssignerControlData(),
                Knee = new SelectableRealAssignerControlData()
            );

            // These must follow AddChildren, because each control has to exist before its
            // RealValueViewModel is read.
            ThresholdRealVm = Threshold.RealValueViewModel;
            RatioRealVm = Ratio.RealValueViewModel;
            KneeRealVm = Knee.RealValueViewModel;

            // The graph is refreshed once, after all three real view models are in place.
            UpdateGraphOutputValidity();
            UpdateGraphColour();
        }

        public SelectableRealAssignerControlData Threshold { get; private set; }
        public SelectableRealAssignerControlData Ratio { get; private set; }
        public SelectableRealAssignerControlData Knee { get; private set; }

        public override void LoadInScope(AssignerScope assignerScope)
        {
            // The three controls are registered directly in the given scope, with no prefix of
            // their own.
            assignerScope.BuildAssignerControls(new Dictionary <IBuildsAssignerControl, string>
            {
                {Threshold, "Threshold"},
                {Ratio, "Ratio"},
                {Knee, "Knee"}
            });
        }
    }

    public class DynamicsSectionDeEsserViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public LedSwitchAssignerControlViewModel In { get; private set; }

        public LedSwitchAssignerControlViewModel Reset { get; private set; }

        public DynamicsSectionDeEsserFilterViewModel Filter { get; private set; }

        public LedSwitchAssignerControlViewModel PeakMode { get; private set; }
        public MmDynamicsSectionDeEsserTransferFunctionViewModel TransferFunction { get; private set; }

        public LedSwitchAssignerControlViewModel SplitMode { get; private set; }

        public DynamicsSectionDeEsserViewModel()
        {
            // Arguments are evaluated left to right, so In is already assigned when the
            // TransferFunction initializer reads it; reordering them would pass null as the
            // in-circuit switch.
            AddChildren(
                In = new LedSwitchAssignerControlViewModel(),
                Reset = new LedSwitchAssignerControlViewModel(),
                Filter = new DynamicsSectionDeEsserFilterViewModel(),
                PeakMode = new LedSwitchAssignerControlViewModel(),
                TransferFunction = new MmDynamicsSectionDeEsserTransferFunctionViewModel {InCircuitSwitch = In},
                SplitMode = new LedSwitchAssignerControlViewModel()
                );
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Unlike the compressor, which takes its prefix from the constructor, this section
            // always uses the literal "DeEsser." with a trailing dot.
            using (var dynamicsScope = assignerScope.Extend("DeEsser."))
            {
                LoadAllScopedChildren(dynamicsScope);

                // Filter and TransferFunction are not in this dictionary; only the four switches
                // are registered by name.
                dynamicsScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                   { In, "In"},
                   { Reset, "Reset"},
                   { PeakMode, "PeakMode"},
                   { SplitMode, "SplitMode"},
                });
            }
        }
    }
}
