/*
 * Holds four assigner-backed child view models for fader and tile test and calibration, and binds
 * them to controller functions only while a view is attached. The constructor creates the children
 * and registers them, and LoadInScope builds their assigner controls under fixed names.
 * FirstViewAttached then gives each control's id a named function. LastViewDetached points each id
 * back at the assigner's no-function id before running the base teardown. Attach and detach mirror
 * each other: base work runs first on attach and last on detach.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.AssignerLib;
using static PRIRORA.AssignerLib.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig
{
    public class FaderViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Fields

        private EnumAssignerControlViewModel<TileTestModeType> _tileTestModeTypeVm;
        private ValueDisplayStringViewModel _soakModeFaderMoveCountStringVm;
        private LedSwitchAssignerControlViewModel _calibrateFadersButton;
        private LedSwitchAssignerControlViewModel _tileCalibrationState;

        #endregion

        #region Constructors

        public FaderViewModel()
        {
            // The property setters run inside the array initializer, so the backing fields and the
            // registered children are the same four instances.
            AddChildren(new UIFramework.ViewModel[] {
            TileTestModeTypeVm = new EnumAssignerControlViewModel<TileTestModeType>(),
            SoakModeFaderMoveCountStringVm = new ValueDisplayStringViewModel(),
            CalibrateFadersButton = new LedSwitchAssignerControlViewModel(),
            TileCalibrationState = new LedSwitchAssignerControlViewModel()
        });
        }

        #endregion

        #region Properties

        public EnumAssignerControlViewModel<TileTestModeType> TileTestModeTypeVm
        {
            get { return _tileTestModeTypeVm; }
            private set { _tileTestModeTypeVm = value; }
        }

        public ValueDisplayStringViewModel SoakModeFaderMoveCountStringVm
        {
            get { return _soakModeFaderMoveCountStringVm; }
            private set { _soakModeFaderMoveCountStringVm = value; }
        }

        public LedSwitchAssignerControlViewModel CalibrateFadersButton
        {
            get { return _calibrateFadersButton; }
            private set { _calibrateFadersButton = value; }
        }

        public LedSwitchAssignerControlViewModel TileCalibrationState
        {
            get { return _tileCalibrationState; }
            private set { _tileCalibrationState = value; }
        }

        #endregion

        #region ILoadsInAssignerScope Implementation

        public void LoadInScope(AssignerScope assignerScope)
        {
            // These names are not all the property names. The calibrate button is built as
            // "CalibrateFadersButton.PressButton", and the soak count drops the "Vm" suffix and is
            // built as "SoakModeFaderMoveCountString".
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string> { { TileTestModeTypeVm, "TileTestModeTypeVm" },
				{ CalibrateFadersButton, "CalibrateFadersButton.PressButton" },
				{ SoakModeFaderMoveCountStringVm, "SoakModeFaderMoveCountString" },
				{ TileCalibrationState, "TileCalibrationState" } });
        }

        #endregion

        #region Overrides

        public override void FirstViewAttached()
        {
            base.FirstViewAttached();

            // Each ControlId is bound to a FunctionId with zero for both numeric arguments. Only
            // CalibrateFaders is Public; the other three are Confidential. Tile test mode and
            // calibration state go to the Test location, and the other two go to Calibrate.
            TheAssigner.AssignById(TileTestModeTypeVm.ControlId, AssignerControlLocation.WithController,
                new FunctionId("TileTestMode", AssignerRegularity.Confidential, 0, 0), AssignerFunctionLocation.Test);
            TheAssigner.AssignById(CalibrateFadersButton.ControlId, AssignerControlLocation.WithController,
                new FunctionId("CalibrateFaders", AssignerRegularity.Public, 0, 0), AssignerFunctionLocation.Calibrate);
			TheAssigner.AssignById(SoakModeFaderMoveCountStringVm.ControlId, AssignerControlLocation.WithController,
                new FunctionId("SoakModeFaderMoveCount", AssignerRegularity.Confidential, 0, 0), AssignerFunctionLocation.Calibrate);
            TheAssigner.AssignById(TileCalibrationState.ControlId, AssignerControlLocation.WithController,
                new FunctionId("TileCalibrationState", AssignerRegularity.Confidential, 0, 0), AssignerFunctionLocation.Test);
        }

        /// <summary>
        /// Every control is sent NoFunction.Id with the Test location, even the two that were
        /// attached under Calibrate. Unbinding runs before base.LastViewDetached, so the base
        /// teardown sees controls with no function.
        /// </summary>
        public override void LastViewDetached()
        {
            TheAssigner.AssignById(SoakModeFaderMoveCountStringVm.ControlId, AssignerControlLocation.WithController,
                TheAssigner.NoFunction.Id, AssignerFunctionLocation.Test);
            TheAssigner.AssignById(CalibrateFadersButton.ControlId, AssignerControlLocation.WithController, TheAssigner.NoFunction.Id, AssignerFunctionLocation.Test);
			TheAssigner.AssignById(TileTestModeTypeVm.ControlId, AssignerControlLocation.WithController, TheAssigner.NoFunction.Id, AssignerFunctionLocation.Test);
            TheAssigner.AssignById(TileCalibrationState.ControlId, AssignerControlLocation.WithController, TheAssigner.NoFunction.Id, AssignerFunctionLocation.Test);

            base.LastViewDetached();
        }

        #endregion
    }
}
