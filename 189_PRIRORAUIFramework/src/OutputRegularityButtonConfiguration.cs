using System.Windows;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework
{
    /// <summary>
    /// Configuration details used to display an OutputRegularityButton.
    /// </summary>
    public class OutputRegularityButtonConfiguration : DynamicPropertyObject
    {
        private bool _isSelected;
        private Visibility _visibility;
        private bool _isEnabled;
        private string _buttonText;

        /// <summary>
        /// Creates a new OutputRegularityButtonConfiguration.
        /// </summary>
        public OutputRegularityButtonConfiguration()
        {
        }

        /// <summary>
        /// Creates an OutputRegularityButtonConfiguration.
        /// </summary>
        public OutputRegularityButtonConfiguration(bool isSelected, Visibility visibility, bool isEnabled, string configurationCode)
        {
            // Visibility and IsEnabled go through notifying setters, but IsSelected and
            // ConfigurationCode have plain setters that never raise PropertyChanged.
            IsSelected = isSelected;
            Visibility = visibility;
            IsEnabled = isEnabled;
            ConfigurationCode = configurationCode;
        }

        /// <summary>
        /// Whether the button is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            // Bindings are not told when this changes, so set it before the object is bound.
            set { _isSelected = value; }
        }

        /// <summary>
        /// A code providing information about the test requiring this configuration.
        /// </summary>
        public string ConfigurationCode
        {
            // Backed by the field named _buttonText; the stored value is the configuration code.
            get { return _buttonText; }
            set { _buttonText = value; }
        }

        /// <summary>
        /// The control's visibility.
        /// </summary>
        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                // Skips notifying when unchanged, so re-applying a configuration raises no events.
                if (value == _visibility)
                {
                    return;
                }
                _visibility = value;
                OnPropertyChanged("Visibility");
            }
        }

        /// <summary>
        /// Whether the control is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (value == _isEnabled)
                {
                    return;
                }
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
    }
}
