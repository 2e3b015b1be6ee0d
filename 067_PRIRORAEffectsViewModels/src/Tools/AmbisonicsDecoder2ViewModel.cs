/*
 * Holds the controls for an ambisonics decoder tool: fifteen child controls, twelve LED switches
 * and three selectable real values, all created and registered as children in the constructor.
 * LoadInScope takes an assigner scope from its caller. It first loads every scoped child into that
 * scope, then builds one assigner control for each of the fifteen. Each control is built under a
 * name that equals its property name, so those strings must stay in step with the names the scope
 * binds to. The class never picks a regularity itself; that comes entirely from the scope it is
 * given.
 */
namespace PRIRORA.Effects.ViewModels.Tools
{
    using System.Collections.Generic;
    using UIFramework.Assigner;
    using UIFramework;

    /// <summary>
    /// Implementing ILoadsInAssignerScope lets a parent load this view model through LoadInScope,
    /// or pass it in an array to AssignerScope.Load.
    /// </summary>
    public class AmbisonicsDecoder2ViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Each field is assigned inside the AddChildren argument list, so the order of the
        /// children follows the order of the arguments.
        /// </summary>
        public AmbisonicsDecoder2ViewModel()
        {
            AddChildren(
                _fuMaOrder = new LedSwitchAssignerControlViewModel(),
                _acnOrder = new LedSwitchAssignerControlViewModel(),
                _normFuMa = new LedSwitchAssignerControlViewModel(),
                _norm3D = new LedSwitchAssignerControlViewModel(),
                _semiNorm3D = new LedSwitchAssignerControlViewModel(),
                _firstOrder = new LedSwitchAssignerControlViewModel(),
                _secondOrder = new LedSwitchAssignerControlViewModel(),
                _nfcEnable = new LedSwitchAssignerControlViewModel(),
                _nfcDistance = new SelectableRealAssignerControlData(),
                _inPhaseMode = new LedSwitchAssignerControlViewModel(),
                _dualBandMode = new LedSwitchAssignerControlViewModel(),
                _dualBandFreq = new SelectableRealAssignerControlData(),
                _dualBandHfBalance = new SelectableRealAssignerControlData(),
                _multiSpk40 = new LedSwitchAssignerControlViewModel(),
                _multiSpk51 = new LedSwitchAssignerControlViewModel()
            );
        }

        /// <summary>
        /// These switches are bound in LoadInScope under the names FuMaOrder and AcnOrder, and the
        /// code here makes no link between the two.
        /// </summary>
        private readonly LedSwitchAssignerControlViewModel _fuMaOrder;
        public LedSwitchAssignerControlViewModel FuMaOrder
        {
            get { return _fuMaOrder; }
        }

        private readonly LedSwitchAssignerControlViewModel _acnOrder;
        public LedSwitchAssignerControlViewModel AcnOrder
        {
            get { return _acnOrder; }
        }

        /// <summary>
        /// The three normalization switches are independent controls, and no exclusivity between
        /// them is enforced in this class.
        /// </summary>
        private readonly LedSwitchAssignerControlViewModel _normFuMa;
        public LedSwitchAssignerControlViewModel NormFuMa
        {
            get { return _normFuMa; }
        }

        private readonly LedSwitchAssignerControlViewModel _norm3D;
        public LedSwitchAssignerControlViewModel Norm3D
        {
            get { return _norm3D; }
        }

        private readonly LedSwitchAssignerControlViewModel _semiNorm3D;
        public LedSwitchAssignerControlViewModel SemiNorm3D
        {
            get { return _semiNorm3D; }
        }

        /// <summary>
        /// FirstOrder and SecondOrder are separate switches, and their names are the only thing
        /// that ties them together here.
        /// </summary>
        private readonly LedSwitchAssignerControlViewModel _firstOrder;
        public LedSwitchAssignerControlViewModel FirstOrder
        {
            get { return _firstOrder; }
        }

        private readonly LedSwitchAssignerControlViewModel _secondOrder;
        public LedSwitchAssignerControlViewModel SecondOrder
        {
            get { return _secondOrder; }
        }

        private readonly LedSwitchAssignerControlViewModel _nfcEnable;
        public LedSwitchAssignerControlViewModel NfcEnable
        {
            get { return _nfcEnable; }
        }

        /// <summary>
        /// NfcDistance is paired with NfcEnable by name only, and nothing in this class reads one
        /// to gate the other.
        /// </summary>
        private readonly SelectableRealAssignerControlData _nfcDistance;
        public SelectableRealAssignerControlData NfcDistance
        {
            get { return _nfcDistance; }
        }

        private readonly LedSwitchAssignerControlViewModel _inPhaseMode;
        public LedSwitchAssignerControlViewModel InPhaseMode
        {
            get { return _inPhaseMode; }
        }

        private readonly LedSwitchAssignerControlViewModel _dualBandMode;
        public LedSwitchAssignerControlViewModel DualBandMode
        {
            get { return _dualBandMode; }
        }

        /// <summary>
        /// The two real-valued dual-band settings sit beside the DualBandMode switch and are bound
        /// separately by their own names.
        /// </summary>
        private readonly SelectableRealAssignerControlData _dualBandFreq;
        public SelectableRealAssignerControlData DualBandFreq
        {
            get { return _dualBandFreq; }
        }

        private readonly SelectableRealAssignerControlData _dualBandHfBalance;
        public SelectableRealAssignerControlData DualBandHfBalance
        {
            get { return _dualBandHfBalance; }
        }

        /// <summary>
        /// The two multi-speaker switches are the last entries in both the children list and the
        /// build dictionary.
        /// </summary>
        private readonly LedSwitchAssignerControlViewModel _multiSpk40;
        public LedSwitchAssignerControlViewModel MultiSpk40
        {
            get { return _multiSpk40; }
        }

        private readonly LedSwitchAssignerControlViewModel _multiSpk51;
        public LedSwitchAssignerControlViewModel MultiSpk51
        {
            get { return _multiSpk51; }
        }

        /// <summary>
        /// The scope is used twice in order: first LoadAllScopedChildren, then
        /// BuildAssignerControls. Each dictionary key is a distinct instance from the constructor,
        /// so the initializer never meets a duplicate key; listing one control twice would make
        /// Dictionary throw ArgumentException.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            LoadAllScopedChildren(assignerScope);

            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string> {
                { FuMaOrder, "FuMaOrder" },
                { AcnOrder, "AcnOrder" },
                { NormFuMa, "NormFuMa" },
                { Norm3D, "Norm3D" },
                { SemiNorm3D, "SemiNorm3D" },
                { FirstOrder, "FirstOrder" },
                { SecondOrder, "SecondOrder" },
                { NfcEnable, "NfcEnable" },
                { NfcDistance, "NfcDistance" },
                { InPhaseMode, "InPhaseMode" },
                { DualBandMode, "DualBandMode" },
                { DualBandFreq, "DualBandFreq" },
                { DualBandHfBalance, "DualBandHfBalance" },
                { MultiSpk40, "MultiSpk40" },
                { MultiSpk51, "MultiSpk51" }
            }
            );
        }
    }
}
