using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Controls;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.GUIUtils.Validation;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.DisplayUtils;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// Edits a real number as text with units without a bound control. Callers push in the prepare
    /// data and values, and this class raises RealValueChanged when a parse succeeds.
    /// </summary>
    public class InputRealValueDisplayStringViewModel : ViewModel
    {
        private readonly CharacterSet _characterSet;
        private readonly List<ValidationRule> _validationRules;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("InputRealValueDisplayStringVM", SourceLevels.Warning);

        public InputRealValueDisplayStringViewModel(bool acceptUnchangedValues = false)
        {
            _characterSet = CharacterSet.Symbols;

            _validationRules = new List<ValidationRule>
            {
                new InputRealValueDisplayStringValidation(this)
            };

            // MatchDisplay is the default linking mode. This class only stores it, for the view to
            // read.
            LinkingMode = RealValueLinkingMode.MatchDisplay;
            _acceptUnchangedValues = acceptUnchangedValues;
        }

        private string _inputText = string.Empty;

        /// <summary>
        /// User entered string
        /// call UpdateRealValue if a valid number is typed in
        /// </summary>
        public string InputText
        {
            get { return _inputText; }
            set
            {
                // When acceptUnchangedValues is true, re-entering the same text parses again and
                // raises RealValueChanged again.
                if (value == _inputText && !_acceptUnchangedValues) return;
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "InputText set to {0}", value);
                _inputText = value;
                OnPropertyChanged("InputText");
                // This runs after the change notification, so a failed parse resets the text
                // straight after the view saw the bad input.
                UpdateRealValue();
            }
        }

        /// <summary>
        /// Numerical data value (e.g., 27.98)
        /// </summary>
        public double RealValue
        {
            get { return _realValue; }
            set
            {
                // There is no equality check, so every set raises both notifications even when the
                // value is the same.
                _realValue = value;
                s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("RealValue set to {0}", value));
                OnPropertyChanged("RealValue");
                OnRealValueChanged();
            }
        }

        private string _displayUnits;

        /// <summary>
        /// Units to display. For example, "m/s"
        /// </summary>
        public string DisplayUnit
        {
            get { return _displayUnits; }
            private set
            {
                if (value == _displayUnits) return;
                _displayUnits = value;
                OnPropertyChanged("DisplayUnit");
            }
        }

        private RealValueLinkingMode _linkingMode;

        /// <summary>
        /// Describes whether the displayed value should continually be updated
        /// </summary>
        public RealValueLinkingMode LinkingMode
        {
            get { return _linkingMode; }
            set
            {
                if (value == _linkingMode) return;
                _linkingMode = value;
                OnPropertyChanged("LinkingMode");
            }
        }

        #region methods

        /// <summary>
        /// Full characters to be used for characterset of any edit control
        /// </summary>
        public CharacterSet CharacterSet
        {
            get { return _characterSet; }
        }

        /// <summary>
        /// Validation rules for any edit control
        /// </summary>
        public List<ValidationRule> ValidationRules
        {
            get { return _validationRules; }
        }

        private RealPrepareEventArgs _realPrepareEventArgs = null;

        /// <summary>
        /// Set RealPrepareEventArgs used for formatting RealValues
        /// </summary>
        public void SetPrepare(RealPrepareEventArgs realPrepareEventArgs)
        {
            _realPrepareEventArgs = realPrepareEventArgs;
            // A null prepare is stored, which makes later parses and validation fail until a valid
            // prepare arrives.
            if (realPrepareEventArgs == null)
            {
                return;
            }
            // Non-valid output blanks both the fallback text and the visible text. DisplayUnit is
            // not touched here.
            if (realPrepareEventArgs.OutputValid != OutputValidity.Valid)
            {
                _inputTextFromRealValue = string.Empty;
                ResetInputText();
            }
        }

        /// <summary>
        /// Take the incoming realValueEventArgs and convert it into displayable RealValue and DisplayUnit
        /// Must call SetPrepare before using
        /// </summary>
        /// <param name="realValueEventArgs"></param>
        public void SetInitialValue(RealValueEventArgs realValueEventArgs)
        {
            // Reads the field once so one prepare instance is used for the whole format. This
            // method does nothing until SetPrepare has supplied one.
            var realPrepareEventArgs = _realPrepareEventArgs;

            if (realPrepareEventArgs != null)
            {
                if (realPrepareEventArgs.OutputValid == OutputValidity.Valid)
                {
                    var valueDisplayText = realValueEventArgs.RealDisplayString(realPrepareEventArgs);
                    // Only the fallback text is updated. InputText changes only on the next
                    // ResetInputText, e.g. after a failed parse.
                    _inputTextFromRealValue = valueDisplayText.ToString();
                    DisplayUnit = valueDisplayText.UnitsSuffix;
                }
                else
                {
                    _inputTextFromRealValue = string.Empty;
                    DisplayUnit = string.Empty;
                }
            }
        }

        /// <summary>
        /// Fill inputText with the lates value
        /// This is useful for when say, the user enters bad input - then we want to change the inputText back to a valid value
        /// </summary>
        public void ResetInputText()
        {
            // Writes the field directly so that no parse and no RealValueChanged happens. The
            // value may be null before any initial value has been set.
            _inputText = _inputTextFromRealValue;
            OnPropertyChanged("InputText");
        }


        /// <summary>
        /// Returns false with a message when no prepare data exists. fixedInputString is filled
        /// only when attemptFix is set, parsing fails and the parser still produced a real value.
        /// </summary>
        public bool ValidateInputString(string inputString, out string errorMessage, bool attemptFix, out string fixedInputString)
        {
            bool result = false; // assume input isn't valid
            fixedInputString = string.Empty;
            var realPrepareEventArgs = _realPrepareEventArgs;
            if (realPrepareEventArgs == null)
            {
                errorMessage = "No prepare data available";
                return result;
            }

            ValueEventArgs valueEventArgs;
            bool parseSuccessful = ValueDisplayStringParser.ParseString(inputString, realPrepareEventArgs, out valueEventArgs);
            if (parseSuccessful)
            {
                errorMessage = string.Empty;
                result = true;
            }
            else
            {
                // input is in someway bad - determine why (or at least give the generic message)
                errorMessage = string.Format("Input string not valid for {0}", realPrepareEventArgs);
                // A failed parse can still give partial arguments, and these are reformatted into
                // a suggested string.
                if (attemptFix && valueEventArgs != null)
                {
                    var realValueEventArgs = valueEventArgs as RealValueEventArgs;
                    if (realValueEventArgs != null)
                    {
                        var displayText = realValueEventArgs.RealDisplayString(realPrepareEventArgs);
                        fixedInputString = displayText.ToString();
                    }
                }
            }
            
            return result;
        }

        #endregion methods

        #region events

        /// <summary>
        /// Fires whenever a valid new RealValue is entered
        /// </summary>
        public event EventHandler RealValueChanged;

        protected virtual void OnRealValueChanged()
        {
            var handler = RealValueChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        #endregion events

        private string _inputTextFromRealValue;
        private double _realValue;


        private void UpdateRealValue()
        {
            ValueEventArgs valueEventArgs;
            bool parseSuccessful = ValueDisplayStringParser.ParseString(InputText, _realPrepareEventArgs, out valueEventArgs);
            if (parseSuccessful)
            {
                // A successful parse that gives a non-real value leaves RealValue unchanged.
                var realValueEventArgs = valueEventArgs as RealValueEventArgs;
                if (realValueEventArgs != null)
                {
                    RealValue = realValueEventArgs.RealValue;
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "RealValue cannot be set to " + InputText);
                // set InputText back to the text of RealValue
                ResetInputText();
            }
        }

        private readonly bool _acceptUnchangedValues;

        /// <summary>
        /// Wrapper class for calling ValidateInputString and refreshing the ValidationResult AKA invoke the ValidationRule
        /// This is so native validation display will work for the user for this control
        /// </summary>
        class InputRealValueDisplayStringValidation : ValidationRule, IFixableValidationRule
        {
            private readonly InputRealValueDisplayStringViewModel _argHandler;

            public InputRealValueDisplayStringValidation(InputRealValueDisplayStringViewModel argHandler)
            {
                _argHandler = argHandler;
            }

            /// <summary>
            /// The ValidationRule used for binding. It reports but never fixes, so attemptFix is
            /// false.
            /// </summary>
            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                if (value == null)
                {
                    return new ValidationResult(false, "value is null");
                }
                string errorMessage;
                string validatedText;
                bool isValid = _argHandler.ValidateInputString(value.ToString(), out errorMessage, false, out validatedText);
                return new ValidationResult(isValid, errorMessage);
            }

            /// <summary>
            /// Fixes text so it can be changed to a valid value
            /// </summary>
            public string FixText(string text)
            {
                string errorMessage;
                string validatedText;
                bool isValid = _argHandler.ValidateInputString(text, out errorMessage, true, out validatedText);
                if (!isValid)
                {
                    // Falls back to the original text when no suggestion could be made.
                    return string.IsNullOrEmpty(validatedText) ? text : validatedText;
                }
                return text;
            }
        }

    }
}
