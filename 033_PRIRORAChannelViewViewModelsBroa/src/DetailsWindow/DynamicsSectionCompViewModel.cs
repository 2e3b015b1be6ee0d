/*
 * Builds the view models for a compressor section of a dynamics details window. The
 * transfer-function view model creates four selectable real-value controls, hands their real-value
 * view models to the base class's graph properties, and then refreshes the graph's validity and
 * colour. The section view model owns its switches, a filter, the transfer function and a timing
 * view model. It gives the caller's in-circuit switch to both the transfer function and the timing
 * view model. When loading, it first loads its scoped children inside an extended scope, then
 * registers its own three switches by name.
 */
using System.Collections.Generic;
using PRIRORA.DisplayUtils;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Dynamics;
using PRIRORA.ViewModel;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    public class MmDynamicsSectionCompTransferFunctionViewModel : DynamicsSectionCompTransferFunctionViewModel
    {
        public MmDynamicsSectionCompTransferFunctionViewModel()
            : base(419)
        {
            // The controls are created and assigned as arguments, so the properties are already
            // set when the RealValueViewModel reads below run.
            AddChildren(
                Threshold = new SelectableRealAssignerControlData(),
                Ratio = new SelectableRealAssignerControlData(),
                Knee = new SelectableRealAssignerControlData(),
                MakeUp = new SelectableRealAssignerControlData()
            );

            ThresholdRealVm = Threshold.RealValueViewModel;
            RatioRealVm = Ratio.RealValueViewModel;
            KneeRealVm = Knee.RealValueViewModel;
            MakeUpRealVm = MakeUp.RealValueViewModel;

            // This runs only after all four real view models are assigned, so the graph updates
            // see the new controls rather than unset values.
            UpdateGraphOutputValidity();
            UpdateGraphColour();
        }

        public SelectableRealAssignerControlData Threshold { get; private set; }
        public SelectableRealAssignerControlData Ratio { get; private set; }
        public SelectableRealAssignerControlData Knee { get; private set; }
        public SelectableRealAssignerControlData MakeUp { get; private set; }

        public override void LoadInScope(AssignerScope assignerScope)
        {
            // Only this object's four controls are registered, in the scope passed in, without
            // extending it.
            assignerScope.BuildAssignerControls(new Dictionary <IBuildsAssignerControl, string>
            {
                {Threshold, "Threshold"},
                {Ratio, "Ratio"},
                {Knee, "Knee"},
                {MakeUp, "MakeUp"}
            });
        }
    }

    public class DynamicsSectionCompViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Prefix given to the constructor and used to extend the assigner scope during loading.
        /// </summary>
        private readonly string _containerName;

        public LedSwitchAssignerControlViewModel UseExtKey { get; private set; }

        public DynamicsSectionCompGateFilterViewModel Filter { get; private set; }

        public LedSwitchAssignerControlViewModel PeakMode { get; private set; }
        public MmDynamicsSectionCompTransferFunctionViewModel TransferFunction { get; private set; }

        public LedSwitchAssignerControlViewModel AutoMakeUp { get; private set; }

        public CompGateTimingViewModel Timing { get; private set; }

        /// <summary>
        /// The in-circuit switch is not added as a child here. The same instance is handed to both
        /// the transfer function and the timing view model.
        /// </summary>
        public DynamicsSectionCompViewModel(string addedControlNamePrefix, LedSwitchAssignerControlViewModel inCircuitSwitch)
        {
            _containerName = addedControlNamePrefix;
            AddChildren(
                UseExtKey = new LedSwitchAssignerControlViewModel(),
                Filter = new DynamicsSectionCompGateFilterViewModel(),
                PeakMode = new LedSwitchAssignerControlViewModel(),
                TransferFunction = new MmDynamicsSectionCompTransferFunctionViewModel {InCircuitSwitch = inCircuitSwitch},
                AutoMakeUp = new LedSwitchAssignerControlViewModel(),
                Timing = new CompGateTimingViewModel(DynTimePlotType.StartOpen) { InCircuitSwitch = inCircuitSwitch }
                );
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The using statement disposes the extended scope after both the child loading and the
            // switch registration.
            using (var dynamicsScope = assignerScope.Extend(_containerName))
            {
                LoadAllScopedChildren(dynamicsScope);

                // Only the three LED switches are registered here; Filter, TransferFunction and
                // Timing do not appear in this dictionary.
                dynamicsScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    {UseExtKey, "UseExtKey"},
                    {PeakMode, "PeakMode"},
                    {AutoMakeUp, "AutoMakeUp"},
                });
            }
        }
    }
}
