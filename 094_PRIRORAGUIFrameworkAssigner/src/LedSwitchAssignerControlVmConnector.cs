/*
 * Connects a BitmapButton to an LED switch view model in both directions. The Send methods pass
 * press and release requests to the view model, and the view model's LED-state and output-validity
 * events set the button's Checked and IsEnabled values. SetDataContext attaches a view model,
 * first unsubscribing from any previous one, so only the attached view model's events reach the
 * button. Sends are dropped when no view model is attached or its input is not valid.
 */
namespace PRIRORA.GUIFramework.Assigner
{
    using System;
    using UIFramework.Assigner;
    using WpfCustomControls;

    /// <summary>
    /// An LED button thats connected to a LedSwitchAssignerControlViewModel.
    /// </summary>
    public class LedSwitchAssignerControlVmConnector
    {
        private readonly BitmapButton _bmpButton;
        private LedSwitchAssignerControlViewModel _dataContext;

        public LedSwitchAssignerControlVmConnector(BitmapButton bmpButton)
        {
            _bmpButton = bmpButton;
        }

        /// <summary>
        /// Passing null detaches the current view model, and the button keeps its last Checked and
        /// IsEnabled values because nothing resets them here.
        /// </summary>
        public void SetDataContext(LedSwitchAssignerControlViewModel dc)
        {
            if (_dataContext != null)
            {
                DeInitButtonControl();
            }

            _dataContext = dc;
            if (_dataContext != null)
            {
                InitButtonControl();
            }
        }

        public void SendPressAndRelease()
        {
            if (_dataContext != null && _dataContext.InputValid == NetworkTypes.InputValidity.InputValid)
            {
                _dataContext.SendPress();
            }
        }

        public void SendPress()
        {
            if (_dataContext != null && _dataContext.InputValid == NetworkTypes.InputValidity.InputValid)
            {
                _dataContext.SendPrePress();
            }
        }

        public void SendRelease()
        {
            if (_dataContext != null && _dataContext.InputValid == NetworkTypes.InputValidity.InputValid)
            {
                _dataContext.SendRelease();
            }
        }

        private void HandleOutputValidityChanged(object sender, EventArgs eventArgs)
        {
            // The button is enabled only when output validity is OutputValid, and any other
            // validity value disables it.
            _bmpButton.IsEnabled = _dataContext.OutputValid == NetworkTypes.OutputValidity.OutputValid;
        }

        private void HandleLedStateChanged(object sender, EventArgs eventArgs)
        {
            _bmpButton.Checked = _dataContext.BoolLedState;
        }

        /// <summary>
        /// Subscribing does not copy the current LED state or validity onto the button, so the
        /// button first changes when one of these events is raised.
        /// </summary>
        private void InitButtonControl()
        {
            _dataContext.BoolLedStateChanged += HandleLedStateChanged;
            _dataContext.OutputValidityChanged += HandleOutputValidityChanged;
        }

        private void DeInitButtonControl()
        {
            _dataContext.BoolLedStateChanged -= HandleLedStateChanged;
            _dataContext.OutputValidityChanged -= HandleOutputValidityChanged;
        }
    }
}
