using PRIRORA.NetworkTypes;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace PRIRORA.UIFramework.Assigner.Effects.Delay
{
    public class DelayModeValueSwitchViewModel : ViewModel
    {
        #region Public

        /// <summary>
        /// Creates a set of buttons for set of DelayMode values
        /// </summary>
        /// <param name="uiName">String for display of UI title</param>
        /// <param name="selectCommand">A command sent when a mode is selected</param>
        /// <param name="allowedModes">Sets of modes e.g. (DelayMode.Samples, DelayMode.Durations, DelayMode.Standard1, DelayMode.Standard2)</param>
        public DelayModeValueSwitchViewModel(string uiName, ICommand selectCommand, params DelayMode[] allowedModes)
        {
            UIName = uiName;
            Buttons = new List<ButtonViewModel>();
            // At least one mode is required: First() below throws on an empty list.
            _allowedValues = allowedModes.ToList();
            _allowedValues.ForEach(AddButton);
            // Default next mode is the first allowed mode, used when no button is selected.
            _nextDelayModeState = _allowedValues.First();
            UISelectNextValueCommand = selectCommand;
            UpdateUI();
        }

        /// <summary>
        /// Handle to the UI title
        /// </summary>
        public string UIName
        {
            get => _uiTitle;
            private set => _uiTitle = value;
        }

        /// <summary>
        /// Is the control enabled?
        /// </summary>
        public bool ValidEnumSelected
        {
            get => _validValue;
            set
            {
                if (value != _validValue)
                {
                    _validValue = value;
                    OnPropertyChanged(nameof(ValidEnumSelected));
                }
            }

        }

        /// <summary>
        /// Handle to the whether a command is valid
        /// </summary>
        public bool CommandValid
        {
            get => _commandValid;
            set
            {
                if (value != _commandValid)
                {
                    _commandValid = value;
                    UpdatedDisplayEnabled();
                    OnPropertyChanged(nameof(CommandValid));
                }
            }
        }

        /// <summary>
        /// Set the selected DelayMode
        /// </summary>
        public ICommand UISelectNextValueCommand { get; private set;  }

        /// <summary>
        /// Handle to the buttons in the set
        /// </summary>
        public List<ButtonViewModel> Buttons
        {
            get => _buttons;
            private set => _buttons = value;
        }

        /// <summary>
        /// Return the next DelayMode to be sent in a command
        /// </summary>
        public DelayMode GetNextDelayMode()
        {

            var nextDelayModeState = _nextDelayModeState;
            // With no button selected, the first allowed mode is returned.
            if ( Buttons.FirstOrDefault(x => x.State) is ButtonViewModel selectedButton)
            {
                // Find returns the first allowed mode above the current one, so the order of the
                // constructor arguments matters. With no larger mode Find yields
                // default(DelayMode), which is kept only if it is itself an allowed mode.
                var newState = _allowedValues.Find(IsGreaterThanDelayMode);
                if (_allowedValues.Contains(newState))
                {
                    nextDelayModeState = newState;
                }
            }
            return nextDelayModeState;
        }

        /// <summary>
        /// Called when a state change is received from the server
        /// </summary>
        public void UpdateFromControlValue(DelayMode curDelayModeValue)
        {
            _delayModeValue = curDelayModeValue;
            UpdateUI();
        }
        #endregion

        #region Private

        // Helper function to update the display buttons
        private void UpdateUI()
        {
            Buttons.ForEach(SetButtonSelection);
            UpdatedDisplayEnabled();
        }

        // Helper function to update the display enable
        private void UpdatedDisplayEnabled()
        {
            // Enabled only when a button in this set matches the current mode and the command is
            // valid; a mode from the other set disables this one.
            ValidEnumSelected = Buttons.Any(x=>x.State) && CommandValid;
        }

        #endregion

        #region PrivateHelpers

        // Add a button to the button set that corresponds to a DelayMode
        private void AddButton(DelayMode mode)
        {
            Buttons.Add(new ButtonViewModel(mode));
        }

        // Used by the "Find" query for the next value to set
        private bool IsGreaterThanDelayMode(DelayMode mode)
        {
            return mode > _delayModeValue;
        }

        // Update the selected state of a button
        private void SetButtonSelection(ButtonViewModel viewModel)
        {
            // Exactly one button is selected when the current mode is in this set, and none
            // otherwise.
            viewModel.State = viewModel.ModeValue.Equals(_delayModeValue);
        }

        #endregion

        #region FieldsAndProperties

        /// <summary>
        /// Controls the display state of one DelayMode value button
        /// </summary>
        public class ButtonViewModel : ViewModel
        {
            /// <summary>
            /// Constructor for a button that references a specific DelayMode
            /// </summary>
            public ButtonViewModel(DelayMode mode)
            {
                ModeValue = mode;
            }

            /// <summary>
            /// Set the button selection state
            /// </summary>
            public bool State
            {
                get => _uiSelected;
                set
                {
                    if (value != _uiSelected)
                    {
                        _uiSelected = value;
                        OnPropertyChanged(nameof(State));
                    }
                }
            }

            /// <summary>
            /// Handle to the DelayMode that this button enumerates
            /// </summary>
            public DelayMode ModeValue
            {
                get => _modeValue;
                private set => _modeValue = value;
            }

            private bool _uiSelected;
            private DelayMode _modeValue;
        }

        // UI title
        private string _uiTitle;
        // Indicates the enable state of the buttons
        private bool _validValue;
        // Indicates, if enabled, whether the enable state of buttons can be changed via the internal UI
        private bool _commandValid;
        // Indicates the current state of the DelayMode
        private DelayMode _delayModeValue;
        // A button up or down sets the next DelayMode value to this value. Not used in the SUI wrapper , GUI.cs
        private readonly DelayMode _nextDelayModeState;
        // Buttons that form the UX for this control
        private List<ButtonViewModel> _buttons;
        // The list of allowed modes - filled for constructor parameters
        private readonly List<DelayMode> _allowedValues;

        #endregion
    }
}
