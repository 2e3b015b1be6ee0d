using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner.Effects;
using System;
using System.Collections.Generic;

namespace PRIRORA.UIFramework.Assigner.Effects.Delay
{
    public class DelayViewModel  : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Public

        /// <summary>
        /// UI control, current DelayMode
        /// </summary>
        public EnumAssignerControlViewModel<DelayMode> DelayMode
        {
            get => _delayMode;
            private set => _delayMode = value;
        }

        /// <summary>
        /// UI control, set of DelayMode selection buttons for time
        /// </summary>
        public DelayModeValueSwitchViewModel TimeDelayModes
        {
            get => _timeDelayModes;
            private set => _timeDelayModes = value;
        }
        /// <summary>
        /// UI control, set of DelayMode selection buttons for distance
        /// </summary>
        public DelayModeValueSwitchViewModel DistanceDelayModes
        {
            get => _distanceDelayModes;
            private set => _distanceDelayModes = value;
        }

        /// <summary>
        /// UI control, decrement value button
        /// </summary>
        public LedSwitchAssignerControlViewModel DelayDec
        {
            get => _delayDec;
            private set => _delayDec = value;
        }

        /// <summary>
        /// UI control, increment value button
        /// </summary>
        public LedSwitchAssignerControlViewModel DelayInc
        {
            get => _delayInc;
            private set => _delayInc = value;
        }

        /// <summary>
        /// UI control, set the delay value
        /// </summary>
        public FineAdjustableRealAssignerControlData DelayValue
        {
            get => _delayValue;
            private set => _delayValue = value;
        }

        /// <summary>
        /// UI control, displays the delay value units (as string)
        /// </summary>
        public ValueDisplayStringViewModel DelayDisplay
        {
            get => _delayDisplay;
            private set => _delayDisplay = value;
        }




        #endregion

        #region Private

        private EnumAssignerControlViewModel<DelayMode> _delayMode;
        private DelayModeValueSwitchViewModel _timeDelayModes;
        private DelayModeValueSwitchViewModel _distanceDelayModes;
        private LedSwitchAssignerControlViewModel _delayDec;
        private LedSwitchAssignerControlViewModel _delayInc;
        private FineAdjustableRealAssignerControlData _delayValue;
        private ValueDisplayStringViewModel _delayDisplay;

        // Command that sends the next allowed time DelayMode value
        private AttachedCommandBehavior.SimpleCommand CreateSelectNextTimeModeCommand()
        {
            // Each press asks the time set for its next mode and sends it as a request; the
            // display changes only when the server value comes back.
            return new AttachedCommandBehavior.SimpleCommand
            {
                ExecuteDelegate = o => SelectNextTimeDelayMode(o)
            };
        }

        // Command that sends the next allowed distance DelayMode value
        private AttachedCommandBehavior.SimpleCommand CreateSelectNextDistanceModeCommand()
        {
            return new AttachedCommandBehavior.SimpleCommand
            {
                ExecuteDelegate = o => SelectNextDistanceDelayMode(o)
            };
        }

        // Fetch the next DelayMode value and send the value
        private void SelectNextTimeDelayMode(object unusedSender)
        {
            DelayMode.RequestSetValue(TimeDelayModes.GetNextDelayMode());
        }

        // Fetch the next DelayMode value and send the value
        private void SelectNextDistanceDelayMode(object unusedSender)
        {
            DelayMode.RequestSetValue(DistanceDelayModes.GetNextDelayMode());
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// Both sets are updated from the single mode value, so at most one set shows a selection.
        /// </summary>
        private void OnDelayModeValueChanged(object unusedSender, EventArgs unusedArgs)
        {
            TimeDelayModes.UpdateFromControlValue(DelayMode.Value);
            DistanceDelayModes.UpdateFromControlValue(DelayMode.Value);
        }

        private void OnDelayModeOutputValidChanged(object unusedSender, EventArgs unusedArgs)
        {
            // Both sets share one validity flag taken from the mode control.
            TimeDelayModes.CommandValid = DelayMode.OutputValid == OutputValidity.Valid;
            DistanceDelayModes.CommandValid = DelayMode.OutputValid == OutputValidity.Valid;
        }
        #endregion

        #region ILoadsInAssignerScope Members

        /// <summary>
        /// Load definitions are from Rack.cs, a wrapper at present
        /// But note:
        /// we need a two Inc/Dec controls because the value in the tree is mangled in a way that appears 
        /// to be in breach of the the EventAssignerControl design, where it is unclear how the UDT interfaces
        /// with the wrapper at this point.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // Children load first, then the controls are built by suffix name under this scope.
            LoadAllScopedChildren(assignerScope);

            // Combined definitions of the ids and UDT value types of the UI controls in this scope
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                {DelayMode,             $"Mode"},
                {DelayDec,              $"Dec"},
                {DelayInc,              $"Inc"},
                {DelayValue,            $"Value"},
                {DelayDisplay,          $"UnitsDisplay"},
            });


        }

        #endregion
    }
}
