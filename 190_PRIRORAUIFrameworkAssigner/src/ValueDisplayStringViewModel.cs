using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.AssignerLib;
using AttachedCommandBehavior;
using PRIRORA.DisplayUtils;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.GUIUtils.Validation;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// A bound edit control that formats values from the control as text and parses user text back
    /// into values to send.
    /// </summary>
    public class ValueDisplayStringViewModel : AssignerControlViewModel
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ValueDisplayStringVM", SourceLevels.Error, !ProcessUtil.IsInDesignMode);

        public ValueDisplayStringViewModel()
        {
            // Units are included by default, e.g. "42.7 %".
            InputTextIncludesUnits = true;
            ValidationRules = new List<ValidationRule>
            {
                new ValueDisplayStringValidation(this)
            };

            CreateCommands();
        }

        private void CreateCommands()
        {
            // Both commands have no CanExecute delegate.
            ResetText = new SimpleCommand { ExecuteDelegate = ExecuteResetText };
            SubmitInputText = new SimpleCommand { ExecuteDelegate = ExecuteSubmitInputText };
        }

        private void ExecuteResetText(object parameter)
        {
            ResetTextToDefault();
        }

        private void ExecuteSubmitInputText(object parameter)
        {
            SubmitInput();
        }

        /// <summary>
        /// Determines whether InputText should contain units (i.e., UnitsSuffix)
        /// If true, format: "<value> <UnitsSuffix>", e.g. "42.7 %"
        /// If false, format: "<value>", e.g. "42.7"
        /// </summary>
        public bool InputTextIncludesUnits
        {
            get { return _inputTextIncludesUnits; }
            set
            {
                _inputTextIncludesUnits = value;
                OnPropertyChanged("InputTextIncludesUnits");
            }
        }

        private ValueDisplayStringGenerator ValueDisplayStringGenerator
        {
            get { return _valueDisplayStringGenerator; }
            set { _valueDisplayStringGenerator = value; }
        }

        /// <summary>
        /// Edit control text to be formatted for display and input by the user. For example, "43.2 kg" for KilogramsRealValueEventArgs
        /// When typed in manually by the user, this will be validated, parsed, and used to create a new ValueEventArgs to Send off to architecture
        /// </summary>
        public string InputText
        {
            get { return _inputText; }
            set
            {
                if (value == _inputText) return;
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "InputText set to {0}", value);
                _inputText = value;
                base.OnPropertyChanged("InputText");
                OnInputTextChanged();

                // Every user change is submitted at once, so a bad entry reverts straight away
                // through UpdateInputText.
                SubmitInput();
            }
        }

        private string _displayUnit;
        /// <summary>
        /// Convenience property to get the UnitsSuffix of the InputText
        /// </summary>
        public string DisplayUnit
        {
            get { return _displayUnit; }
            private set
            {
                if (value == _displayUnit) return;
                _displayUnit = value;
                OnPropertyChanged("DisplayUnit");
            }
        }

        private CharacterSet _characterSet;
        /// <summary>
        /// Determines what characterSet to expect for InputText
        /// CharacterSet.None (default) will present no special input handling
        /// CharacterSet.Numbers is intended for straight up number entry - this allows up to 12 characters
        /// CharacterSet.Symbols should be used for anything with a UnitSuffix
        /// </summary>
        public CharacterSet CharacterSet
        {
            get { return _characterSet; }
            set
            {
                if (value == _characterSet) return;
                _characterSet = value;
                base.OnPropertyChanged("CharacterSet");
            }
        }

        #region methods

        /// <summary>
        /// Toggles InputText value between display text and input text
        /// Display: can contain non editable chars
        /// Input: Can only be editable chars
        /// </summary>
        public bool DisplayTextForInput
        {
            get { return _displayTextForInput; }
            set
            {
                if (value == _displayTextForInput) return;
                _displayTextForInput = value;
                // Switches between the two cached strings without sending anything.
                UpdateInputText();
            }
        }

        /// <summary>
        /// Reset the text to its default
        /// </summary>
        public ICommand ResetText { get; private set; }

        /// <summary>
        /// Send InputText
        /// </summary>
        public ICommand SubmitInputText { get; private set; }

        private List<ValidationRule> _validationRules;
        /// <summary>
        /// Validation rules for edit control
        /// </summary>
        public List<ValidationRule> ValidationRules
        {
            get { return _validationRules; }
            private set { _validationRules = value; }
        }

        #endregion methods

        #region overrides

        /// <summary>
        /// Create the ValueDisplayStringGenerator (since we have EventAssignerControl at this point)
        /// </summary>
        protected override void HandleAssignerControlBuilt()
        {
            base.HandleAssignerControlBuilt();
            var assignerControl = EventAssignerControl;
            // The generator needs the built control, so HandleDisplay before this point would
            // dereference null.
            ValueDisplayStringGenerator = new ValueDisplayStringGenerator(assignerControl);
        }

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            _prepareEventArgs = e;
            if (e != null)
            {
                // Numeric prepares restrict input to numbers, or to symbols when InputText
                // includes a units suffix.
                if (e is IntPrepareEventArgs || e is RealPrepareEventArgs)
                {
                    CharacterSet = InputTextIncludesUnits ? CharacterSet.Symbols : CharacterSet.Numbers;
                }
                else
                {
                    CharacterSet = CharacterSet.None;
                }

                // Non-valid output blanks the text, but the prepare is still stored so that later
                // displays are also blanked.
                if (e.OutputValid != OutputValidity.Valid)
                {
                    _displayText = string.Empty;
                    _editableText = string.Empty;
                    UpdateInputText();
                }
            }
            
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            var prepareEventArgs = _prepareEventArgs;
            if (prepareEventArgs != null)
            {
                if (prepareEventArgs.OutputValid == OutputValidity.Valid)
                {
                    // Two forms are built: the display form, and the editable form with the final
                    // argument set to true. DisplayTextForInput chooses which one InputText shows.
                    var displayText = ValueDisplayStringGenerator.BuildValueDisplayString(e, prepareEventArgs);
                    var editableDisplayText = ValueDisplayStringGenerator.BuildValueDisplayString(e, prepareEventArgs, null, true);
                    // decide whether we want to display units or not
                    if (InputTextIncludesUnits)
                    {
                        _displayText = displayText.ToString();
                        _editableText = editableDisplayText.ToString();
                    }
                    else
                    {
                        _displayText = displayText.Value;
                        _editableText = editableDisplayText.Value;
                    }
                    DisplayUnit = displayText.UnitsSuffix;
                }
                else
                {
                    _displayText = string.Empty;
                    _editableText = string.Empty;
                    DisplayUnit = string.Empty;
                }
                // Skipped when no prepare has arrived, so values received before Prepare are
                // dropped.
                UpdateInputText();
            }
        }

        #endregion overrides

        private void UpdateInputText()
        {
            // Sets the field directly so the text from the control is not submitted back to it.
            _inputText = DisplayTextForInput ? _editableText : _displayText;
            OnPropertyChanged("InputText");
            OnInputTextChanged();
        }

        /// <summary>
        /// Send default after making sure PrepareEventArgs.DisplayAs is NameEditable
        /// </summary>
        public void ResetTextToDefault()
        {
            var prepareEventArgs = _prepareEventArgs;
            if (prepareEventArgs == null)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    "ResetTextToDefault - control has not been prepared yet.");
            }
            else if (prepareEventArgs.DisplayAs == DisplayAs.NameEditable)
            {
                // Any failure from Send is caught and the shown text is restored instead.
                try
                {
                    var eventAssignerControl = EventAssignerControl;
                    if (eventAssignerControl != null)
                    {
                        // Sends no name, which asks for the default name. Only the NameEditable
                        // display type is handled.
                        var valueEventArgs = new LongNameSetValueEventArgs(string.Empty, NameEditStatus.NoValue);
                        eventAssignerControl.Send(valueEventArgs);
                    }
                }
                catch
                {
                    UpdateInputText();
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    "ResetTextToDefault - PrepareEventArgs DisplayAs type not handled yet.");
            }
        }

        public void SubmitInput()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "SubmitInput using \"{0}\"", InputText);
            var prepareEventArgs = _prepareEventArgs;
            if (prepareEventArgs == null)
            {
                return;
            }
            // For editable names, unedited text is not sent again. This stops the update in
            // HandleDisplay from echoing back.
            if (prepareEventArgs.DisplayAs == DisplayAs.NameEditable && _inputText == _editableText)
            {
                return;
            }

            ValueEventArgs valueEventArgs;
            bool parseSuccessful = ValueDisplayStringParser.ParseString(_inputText, prepareEventArgs, out valueEventArgs);
            if (parseSuccessful)
            {
                if (EventAssignerControl != null)
                {
                    EventAssignerControl.Send(valueEventArgs);
                }
            }
            else
            {
                // if input is invalid, revert back to the previous value
                UpdateInputText();
            }
        }

        public event EventHandler InputTextChanged;
        protected virtual void OnInputTextChanged()
        {
            var handler = InputTextChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Wrapper class for calling ValidateInputString and refreshing the ValidationResult AKA invoke the ValidationRule
        /// This is so native validation display will work for the user for this control
        /// </summary>
        class ValueDisplayStringValidation : ValidationRule, IFixableValidationRule
        {
            private readonly ValueDisplayStringViewModel _argHandler;

            public ValueDisplayStringValidation(ValueDisplayStringViewModel argHandler)
            {
                _argHandler = argHandler;
            }

            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                if (value == null)
                {
                    return new ValidationResult(false, "value is null");
                }
                string errorMessage;
                string validatedText;
                bool valid = _argHandler.ValidateInputString(value.ToString(), out errorMessage, false, out validatedText);
                return new ValidationResult(valid, errorMessage);
            }

            /// <summary>
            /// Fixes text so it can be changed to a valid value
            /// </summary>
            public string FixText(string text)
            {
                string errorMessage;
                string validatedText;
                bool isValid = _argHandler.ValidateInputString(text, out errorMessage, true, out validatedText);
                if (isValid)
                {
                    return text;
                }
                else
                {
                    return !string.IsNullOrEmpty(validatedText) ? validatedText : text;
                }
            }
        }

        /// <summary>
        /// Parses inputString into valueEventArgs using ValueDisplayStringParser.
        /// </summary>
        bool ValidateInputString(string inputString, out string errorMessage, bool attemptFix, out string fixedInputString)
        {
            bool result = false; // assume input isn't valid
            fixedInputString = string.Empty;
            var prepareEventArgs = _prepareEventArgs;

            if (prepareEventArgs != null)
            {
                ValueEventArgs valueEventArgs;
                bool parseSuccessful = ValueDisplayStringParser.ParseString(inputString, prepareEventArgs, out valueEventArgs);
                if (parseSuccessful)
                {
                    errorMessage = string.Empty;
                    result = true;
                }
                else
                {
                    // input is in some way bad - determine why (or at least give the generic message)
                    errorMessage = string.Format("Input string not valid for {0}", prepareEventArgs);
                    if (attemptFix && valueEventArgs != null)
                    {
                        fixedInputString = _valueDisplayStringGenerator.FullDisplayString(valueEventArgs, prepareEventArgs);
                    }
                }
            }
            else
            {
                errorMessage = "No prepare data available";
            }
            
            return result;
        }

        // prepare data used to determine how to parse Values
        private PrepareEventArgs _prepareEventArgs;

        private string _inputText = string.Empty;
        private string _editableText;

        // string to display in the control
        private string _displayText;

        private ValueDisplayStringGenerator _valueDisplayStringGenerator;

        private bool _inputTextIncludesUnits;
        private bool _displayTextForInput;
    }

    /// <summary>
    /// Enum value name control that takes its valid value names from the EnumPrepareEventArgs exposed by IBuildAssignerControl
    /// </summary>
    public class GenericEnumValueNameAssignerControlViewModel : EnumValueNameAssignerControlViewModel
    {
        #region overrides

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            var enumPrepareEventArgs = e as EnumPrepareEventArgs;
            if (enumPrepareEventArgs != null)
            {
                _enumPrepareEventArgs = enumPrepareEventArgs;
                // The names are copied into a fresh collection, so later changes to the prepare's
                // list are not shown.
                ValidValueNames = new System.Collections.ObjectModel.ReadOnlyObservableCollection<string>(new System.Collections.ObjectModel.ObservableCollection<string>(enumPrepareEventArgs.ValidEnumEntryNames));
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            var enumValueEventArgs = e as EnumValueEventArgs;
            if (enumValueEventArgs != null)
            {
                // Values that arrive while output is not valid leave the last name in place.
                if (OutputValid == OutputValidity.Valid)
                {
                    ValueName = enumValueEventArgs.EnumValueName;
                }
            }
        }

        public override void RequestSetValue(string enumValueName)
        {
            var enumPrepareEventArgs = _enumPrepareEventArgs;
            if (enumPrepareEventArgs != null)
            {
                // Names not in the prepared list are logged and dropped. Requests made before any
                // enum prepare are ignored without a trace.
                if (ValidValueNames.Contains(enumValueName))
                {
                    var enumValueEventArgs = EnumValueEventArgs.BuildEnumValueEventArgs(enumPrepareEventArgs.EnumValueEventArgsType, enumValueName);
                    EventAssignerControl.Send(enumValueEventArgs);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "\"{0}\" isn't in ValidValueNames for {1} with prepare data {2}.", enumValueName, GetType(), enumPrepareEventArgs);
                }
            }
        }
        #endregion overrides

        #region member data

        private EnumPrepareEventArgs _enumPrepareEventArgs = null;

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("GenericEnumValueNameAssignerControlViewModel");

        #endregion member data
    }
}
