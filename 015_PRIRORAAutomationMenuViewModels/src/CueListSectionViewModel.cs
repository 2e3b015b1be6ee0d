/*
 * Holds two flags for a cue list section, selected and bypassed. Each raises PropertyChanged and
 * then its own event, only when the value actually changes. Both events pass EventArgs.Empty, so
 * listeners read the new value from the sender.
 */
using System;

namespace PRIRORA.AutomationMenu.ViewModels
{
    public class CueListSectionViewModel : UIFramework.ViewModel, ICueListSection
    {
        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                    // Raised after PropertyChanged, so property bindings are already updated when
                    // event handlers run.
                    OnIsSelectedChanged();
                }
            }
        }

        public event EventHandler IsSelectedChanged;
        protected virtual void OnIsSelectedChanged()
        {
            IsSelectedChanged?.Invoke(this, EventArgs.Empty);
        }

        private bool isBypassed;
        public bool IsBypassed
        {
            get { return isBypassed; }
            set
            {
                // Setting the same value again raises neither notification.
                if (isBypassed != value)
                {
                    isBypassed = value;
                    OnPropertyChanged(nameof(IsBypassed));
                    OnIsBypassedChanged();
                }
            }
        }

        public event EventHandler IsBypassedChanged;
        protected virtual void OnIsBypassedChanged()
        {
            IsBypassedChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
