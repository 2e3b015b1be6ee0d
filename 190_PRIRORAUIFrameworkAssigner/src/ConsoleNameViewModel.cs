/*
 * Lets the user edit the console's name. The name arrives from a URI string model, CurrentName
 * holds the edit, and SetNameCommand writes it back only when it differs from the last non-empty
 * name received. A nested validation rule rejects names that are not valid Windows host names or
 * that equal the management name model's current input text, which it learns from that model's
 * InputTextChanged event. LoadInScope binds the three child models to their assigner control
 * names.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.UIFramework.Assigner
{
    public class ConsoleNameViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Validation Rules
        public class ConsoleNameValidationRule : ValidationRule
        {
            private string _danteBrooklynName;
            public ConsoleNameValidationRule()
            {
            }
            public string DanteBrooklynName
            {
                get { return _danteBrooklynName; }
                set
                {
                    _danteBrooklynName = value;
                }
            }


            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                // Null input is validated as the empty string, which then goes through the host
                // name check.
                string str = (value ?? string.Empty).ToString();
                if (!HostNameUtils.StringIsValidWindowsHostName(str))
                {
                    return new ValidationResult(false, "Only Alphanumeric and '-' chars allowed.");
                }

                // Checked only after the host name test, so a name that fails both reports the
                // character message; a null DanteBrooklynName never matches.
                if (str.Equals(DanteBrooklynName))
                {
                    return new ValidationResult(false, "Cannot set the name to same as Dante IO device name.");
                }

                return new ValidationResult(true, null);
            }
        }
        #endregion

        private string _currentName;
        private string _originalName;
        private bool _isNameChanged;
        private readonly UriStringViewModel _uriStringModel;
        private readonly ValueDisplayStringViewModel _managementNameModel;
        private readonly ValueDisplayStringViewModel _danteModel;
        private readonly List<ValidationRule> _myValidationRules;
        private readonly ICommand _setNameCommand;
        /// <summary>
        /// The same instance sits in MyValidationRules and receives the name updates, so assigning
        /// a new one after construction would leave the list with the old rule.
        /// </summary>
        private ConsoleNameValidationRule _consoleNameValidationRule = new ConsoleNameValidationRule();

        public ValueDisplayStringViewModel DanteOwnershipName
        {
            get { return _danteModel; }
        }

        public ConsoleNameViewModel()
        {
            _uriStringModel = new UriStringViewModel("");
            _uriStringModel.UriStringChanged += uriStringModel_OnNameChanged;
            _managementNameModel = new ValueDisplayStringViewModel();
            _managementNameModel.InputTextChanged += _consoleName_NameChanged; ;
            _danteModel = new ValueDisplayStringViewModel();
            _myValidationRules = new List<ValidationRule> { _consoleNameValidationRule };
            _setNameCommand = new SimpleCommand { ExecuteDelegate = x => SetNewConsoleName() };
        }

        private void _consoleName_NameChanged(object sender, System.EventArgs e)
        {
            // Keeps the rule's comparison name in step with the management name model's input
            // text.
            _consoleNameValidationRule.DanteBrooklynName = _managementNameModel.InputText;
        }

        private void uriStringModel_OnNameChanged(object sender, System.EventArgs e)
        {
            // CurrentName's setter compares against the old baseline before the baseline is
            // replaced below.
            CurrentName = _uriStringModel.UriString;
            // Each non-empty name from the console becomes the baseline.
            if (!string.IsNullOrEmpty(CurrentName))
            {
                _originalName = CurrentName;
                // The baseline now equals CurrentName, so this sets NameChanged to false.
                NameChanged = !CurrentName.Equals(_originalName);
            }
        }

        public List<ValidationRule> MyValidationRules
        {
            get { return _myValidationRules; }
        }

        public string CurrentName
        {
            get
            {
                return _currentName;
            }
            set
            {
                if (_currentName != value)
                {
                    _currentName = value;
                    OnPropertyChanged("CurrentName");
                    // NameChanged stays false until a baseline exists; with baseline "Desk-A",
                    // typing "Desk-B" gives true and typing "Desk-A" again gives false.
                    NameChanged = !string.IsNullOrEmpty(_originalName) && !_currentName.Equals(_originalName);
                }
            }
        }

        public bool NameChanged
        {
            get { return _isNameChanged; }
            set
            {
                _isNameChanged = value;
                OnPropertyChanged("NameChanged");
            }
        }

        public ICommand SetNameCommand
        {
            get { return _setNameCommand; }
        }

        public void SetNewConsoleName()
        {
            // Nothing is sent without a change; afterwards CurrentName is reread from the URI
            // model so it shows what that model holds.
            if (NameChanged)
            {
                _uriStringModel.UpdateUri(CurrentName);
                CurrentName = _uriStringModel.UriString;
            }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Each child model is built against the assigner control name paired with it.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                                                    {
                                                        { _uriStringModel, "ConsoleNameSetting"},
                                                        { _managementNameModel, "DanteBrooklynName" },
                                                        { DanteOwnershipName,"DanteOwnershipName"}
                                                    });
        }
    }
}
