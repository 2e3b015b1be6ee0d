/*
 * Title label view model that notices when a temporary text value is being displayed and saves the
 * text that was shown before it. Before each display update it decides, from the event type alone,
 * whether to start or end temporary mode, and then it always passes the event to the base display.
 */
using PRIRORA.NetworkTypes;

using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.QuickControlLabels.Data {
    public class QuickControlTitleLabelViewModel : LabelDisplayViewModel
    {
        private bool _isLabelTempValue;
        private string _PreTempLabelDisplayText;

        public QuickControlTitleLabelViewModel()
        {
        }

        public bool IsLabelTempValue
        {
            get
            {
                return _isLabelTempValue;
            }
            private set
            {
                // Raises the change notification only when the value actually differs.
                if (_isLabelTempValue == value)
                    return;
                _isLabelTempValue = value;

                OnPropertyChanged("IsLabelTempValue");
            }
        }

        public string PreTempLabelDisplayText
        {
            get
            {
                return _PreTempLabelDisplayText;
            }
            set
            {
                _PreTempLabelDisplayText = value;
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            // Trace: normal → temp event sets the flag and saves the text; temp → temp keeps the
            // saved text; temp → normal clears the flag and the saved text.
            if (IsLabelTempValue)
            {
                // Is temp value currently being displayed & do we want to cancel it?
                if (!(e is TempTextValueEventArgs))
                {
                    // Then we want to switch off the temp value being displayed
                    IsLabelTempValue = false;
                    PreTempLabelDisplayText = string.Empty;
                }
            }
            else
            {
                // Do we want to display a temp value?
                IsLabelTempValue = e is TempTextValueEventArgs;
                if (IsLabelTempValue)
                {
                    // Captured before base.HandleDisplay replaces the text, so it holds the
                    // pre-temp value.
                    PreTempLabelDisplayText = base.LabelDisplayText;
                }
            }

            // Runs in every case, so the temp text itself is still displayed.
            base.HandleDisplay(e);
        }
    }
}
