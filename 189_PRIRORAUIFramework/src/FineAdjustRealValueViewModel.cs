using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.UIFramework
{
    /// <summary>
    /// A variant of a real-valued RangeControl view model that uses a fine-grain slider
    /// and controls an existing coarse real-valued slider.
    /// </summary>
    public class FineAdjustRealValueViewModel : RealValueViewModel
    {
        // The coarse slider view model that we are co-controlling.
        private readonly RealValueViewModel m_coarseVm;

        /// <summary>
        /// base(false) is passed to RealValueViewModel; its meaning is defined there.
        /// </summary>
        public FineAdjustRealValueViewModel(RealValueViewModel coarseVm)
            : base(false)
        {
            // The fine adjustment defaults to zero.
            m_coarseVm = coarseVm;
            // The fine slider has no real value of its own, so its default is always zero.
            GetDefaultValue = () => 0.0;
            // Set requests on the fine slider only update its own display; the real change is sent
            // through the coarse view model.
            RequestSetValue = InvokeCoarseChangeRequest;
        }

        #region IViewModel

        /// <summary>
        /// Start monitoring external changes to the value.
        /// </summary>
        public override void StartProcessingInput()
        {
            // Starts or stops input on both sliders together so they never disagree about
            // monitoring.
            base.StartProcessingInput();
            m_coarseVm.StartProcessingInput();
        }

        /// <summary>
        /// Stop monitoring external changes to the value.
        /// </summary>
        public override void StopProcessingInput()
        {
            base.StopProcessingInput();
            m_coarseVm.StopProcessingInput();
        }

        #endregion

        #region RealValueViewModel

        #region Change Requests

        /// <summary>
        /// Request a change to the value of all sliders, using a fine-grain mapping.
        /// </summary>
        protected override void UpdateControlPositionAndValue(double newControlPosition)
        {
            // Get the new change in control position and value in fine-grain slider
            // coordinates.
            double newFineControlPosition = newControlPosition.RangeLimit(0.0, 10.0);

            // Works in value units: the fine slider's change of value is applied one-for-one to
            // the coarse value.
            double oldFineValue = ControlPositionToValue(ControlPosition);
            double oldCoarseValue = m_coarseVm.InputValue;

            double oldFineNewFineValueDiff = ControlPositionToValue(newFineControlPosition) - oldFineValue;
            double oldCoarseNewFineValueDiff = oldFineNewFineValueDiff;

            // Offset the old coarse value by the old coarse-fine value diff, and limit to range.
            // Then recalculate the coarse/fine value diff as the difference between the
            // new/old coarse values.
            double newCoarseValue = (oldCoarseValue + oldCoarseNewFineValueDiff).RangeLimit(
                m_coarseVm.Minimum, m_coarseVm.Maximum);
            // Recomputes the step after clamping. Example: coarse 9.8, maximum 10, fine step +0.5
            // gives new coarse 10 and an applied step of 0.2, so the fine value also moves only
            // 0.2.
            oldCoarseNewFineValueDiff = newCoarseValue - oldCoarseValue;

            // Once we have the final range-limited coarse/fine value difference, add it to
            // the old fine and coarse values.
            InputValue += oldCoarseNewFineValueDiff;
            // Updated locally before the request so the coarse display does not lag the fine
            // slider.
            m_coarseVm.InputValue = newCoarseValue;

            // Trigger a change to the coarse parameter at its new value.
            m_coarseVm.RequestSetValue(newCoarseValue);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the actual display value. The control position will be updated by the base class.
        /// </summary>
        private void InvokeCoarseChangeRequest(double newValue)
        {
            Display(newValue);
        }

        #endregion

        #endregion
    }
}
