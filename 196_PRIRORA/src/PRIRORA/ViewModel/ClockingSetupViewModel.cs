/*
 * Groups the timecode source selector, the frame rate selector and two LED indicators under one
 * container, and wires three of them to assigner controls. The constructor creates all four and
 * registers them with AddChildren. LoadInScope then extends the caller's scope with
 * "ClockingSetup." and builds the source selector and both LEDs from it. FrameRateSelection is a
 * child, but this method gives it no assigner control name.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;


namespace PRIRORA.ViewModel
{
    /// <summary>
    /// Wrapper around the ViewModels that describe timecode status and frame rate selection.
    /// </summary>
    public sealed class ClockingSetupViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Private Fields

        private TimecodeSourceSelectionViewModel _timecodeSourceSelection;
        private FrameRateSelectionViewModel _frameRateSelection;
        private readonly LedAssignerControlViewModel _validTimecodeReceived;
        private readonly LedAssignerControlViewModel _actualAndRequestedFrameRatesDiffer;

        #endregion //Private Fields

        #region Public Properties

        /// <summary>
        /// Each assignment inside the argument list stores the new object and also passes it as an
        /// argument, so the properties and readonly fields are set before AddChildren receives
        /// them.
        /// </summary>
        public ClockingSetupViewModel() =>
            AddChildren(
                TimecodeSourceSelection = new TimecodeSourceSelectionViewModel(),
                FrameRateSelection = new FrameRateSelectionViewModel(),
                _validTimecodeReceived = new LedAssignerControlViewModel(),
                _actualAndRequestedFrameRatesDiffer = new LedAssignerControlViewModel());

        public TimecodeSourceSelectionViewModel TimecodeSourceSelection
        {
            get => _timecodeSourceSelection;
            private set => _timecodeSourceSelection = value;
        }

        public FrameRateSelectionViewModel FrameRateSelection
        {
            get => _frameRateSelection;
            private set => _frameRateSelection = value;
        }

        public LedAssignerControlViewModel ValidTimecodeReceived => _validTimecodeReceived;

        public LedAssignerControlViewModel ActualAndRequestedFrameRatesDiffer => _actualAndRequestedFrameRatesDiffer;

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// The source selector is built under "InputSelectButton" rather than its property name,
        /// while both LEDs use their property names.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope) => Extensions.BuildAssignerControls(
            assignerScope.Extend("ClockingSetup."),
            new Dictionary<IBuildsAssignerControl, string>
            {
                {TimecodeSourceSelection, "InputSelectButton"},
                {ValidTimecodeReceived, "ValidTimecodeReceived"},
                {ActualAndRequestedFrameRatesDiffer, "ActualAndRequestedFrameRatesDiffer"}
            });

        #endregion //Public Methods
    }
}
