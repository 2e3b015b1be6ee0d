/*
 * Mirrors a text value for an assigner control. Text display args set StringDisplay, which raises
 * PropertyChanged and then StringDisplayChanged, while Send pushes text back out through
 * EventAssignerControl.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    public class StringAssignerControlViewModel : AssignerControlViewModel
    {
        private string _stringDisplay;
        public string StringDisplay
        {
            get { return _stringDisplay; }
            set
            {
                // Identical text, including null to null, raises nothing.
                if (value == _stringDisplay) return;
                _stringDisplay = value;
                OnPropertyChanged("StringDisplay");
                OnStringDisplayChanged(new TextValueEventArgs(value));
            }
        }

        public event EventHandler<TextValueEventArgs> StringDisplayChanged;
        
        private void OnStringDisplayChanged(TextValueEventArgs e)
        {
            StringDisplayChanged?.Invoke(this, e);
        }

        protected override void HandleDisplay(ValueEventArgs args)
        {
            var sve = args as TextValueEventArgs;
            if (sve != null)
            {
                StringDisplay = sve.TxtValue; // OnPropertyChanged is in Setter above
            }
        }

        public void Send(object value)
        {
            if (EventAssignerControl != null)
            {
                // Non-string values and a missing control are ignored; StringDisplay is not
                // updated here, only by a later display.
                if (value is string)
                {
                    EventAssignerControl.Send(new TextValueEventArgs((string) value));
                }
            }
        }

        public StringAssignerControlViewModel()
        {
            _stringDisplay = null;
        }
    }
}
