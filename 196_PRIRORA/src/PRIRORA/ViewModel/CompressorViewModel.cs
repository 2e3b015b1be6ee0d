/*
 * Holds the compressor section's switch, meter, parameter controls, timing view and
 * transfer-function view as children of one container. The constructor builds all of them and
 * hands the in-circuit switch to the timing and transfer-function views, so those two share one
 * switch instance. LoadInScope opens a scope extended with "Compressor.", loads all scoped
 * children through LoadAllScopedChildren, and then builds assigner controls for six of the
 * children by their property names. The extended scope is disposed when loading is done.
 */
using System.Collections.Generic;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Dynamics;

namespace PRIRORA.ViewModel
{
    /// <summary>
    /// The ViewModel for the compressor section.
    /// </summary>
    public class CompressorViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Private Fields

        private LedSwitchAssignerControlViewModel _in;
        private MeterViewModel _meter;
        private RealAssignerControlViewModel _threshold;
        private RealAssignerControlViewModel _knee;
        private RealAssignerControlViewModel _ratio;
        private SelectableRealAssignerControlData _makeupGain;
        private CompGateTimingViewModel _timing;
        private FpDynamicsSectionCompTransferFunctionViewModel _transferFunction;

        #endregion Private Fields

        #region Initialise

        public CompressorViewModel()
        {
            // Arguments are evaluated left to right, so In is already assigned when the Timing and
            // TransferFunction initialisers read it. Moving the In line after them would hand both
            // views a null switch.
            AddChildren(
                In = new LedSwitchAssignerControlViewModel(),
                Meter = new MeterViewModel(),
                Threshold = new RealAssignerControlViewModel(),
                Knee = new RealAssignerControlViewModel(),
                Ratio = new RealAssignerControlViewModel(),
                MakeupGain = new SelectableRealAssignerControlData(),
                Timing = new CompGateTimingViewModel(default(DynTimePlotType)) { InCircuitSwitch = In },
                TransferFunction = new FpDynamicsSectionCompTransferFunctionViewModel() { InCircuitSwitch = In});
        }

        #endregion Initialise

        #region Public Properties

        public LedSwitchAssignerControlViewModel In
        {
            get => _in;
            private set => _in = value;
        }

        public MeterViewModel Meter
        {
            get => _meter;
            private set => _meter = value;
        }

        public RealAssignerControlViewModel Threshold
        {
            get => _threshold;
            private set => _threshold = value;
        }

        public RealAssignerControlViewModel Knee
        {
            get => _knee;
            private set => _knee = value;
        }

        public RealAssignerControlViewModel Ratio
        {
            get => _ratio;
            private set => _ratio = value;
        }

        public SelectableRealAssignerControlData MakeupGain
        {
            get => _makeupGain;
            private set => _makeupGain = value;
        }

        public CompGateTimingViewModel Timing
        {
            get => _timing;
            private set => _timing = value;
        }

        public FpDynamicsSectionCompTransferFunctionViewModel TransferFunction
        {
            get => _transferFunction;
            private set => _transferFunction = value;
        }

        #endregion Public Properties

        #region Public Methods

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The using block disposes the extended scope once both loading steps have finished
            // with it.
            using (var scopedAssignerScope = assignerScope.Extend("Compressor."))
            {
                // This call runs before the explicit build below. Timing and TransferFunction have
                // no entry in that dictionary, so any scoped loading they get comes from this
                // call.
                LoadAllScopedChildren(scopedAssignerScope);
                // Each key must be a distinct view model, because the collection initialiser calls
                // Dictionary.Add and a repeated key throws.
                Extensions.BuildAssignerControls(
                    scopedAssignerScope,
                    new Dictionary<IBuildsAssignerControl, string>
                    {
                        {In, nameof(In)},
                        {Meter, nameof(Meter)},
                        {Threshold, nameof(Threshold)},
                        {Knee, nameof(Knee)},
                        {Ratio, nameof(Ratio)},
                        {MakeupGain, nameof(MakeupGain)},
                    });
            }
        }

        #endregion Public Methods
    }
}
