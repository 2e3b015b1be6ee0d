/*
 * Base view model for page navigation entries, holding the bindable name, existence and selection
 * flags, and a select command. Each setter raises a property notification only when the value
 * really changes. The command is set once by the constructor, and subclasses may replace it
 * through the protected setter.
 */
using System.Windows.Input;
using AttachedCommandBehavior;

namespace PRIRORA.UIFramework.Assigner
{
    public abstract class PageNavigationViewModel : ViewModel
    {
        private bool _exists;
        private string _name;
        private bool _isSelectable;
        private bool _isSelected;

        protected PageNavigationViewModel(SimpleCommand selectCmd)
        {
            SelectCommand = selectCmd;
        }

        public bool Exists
        {
            get => _exists;
            set
            {
                if (_exists != value)
                {
                    _exists = value;
                    OnPropertyChanged(nameof(Exists));
                }
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public bool IsSelectable
        {
            get => _isSelectable;
            set
            {
                if (_isSelectable != value)
                {
                    _isSelectable = value;
                    OnPropertyChanged(nameof(IsSelectable));
                }
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        /// <summary>
        /// Takes the SimpleCommand passed to the constructor, exposed as ICommand for binding. It
        /// can be null if null was passed.
        /// </summary>
        public ICommand SelectCommand { get; protected set; }
    }
}
