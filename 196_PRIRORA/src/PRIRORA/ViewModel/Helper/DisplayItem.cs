using PRIRORA.UIFramework;

namespace PRIRORA.ViewModel.Helper
{
    /// <summary>
    /// Base for selectable, named list items that raise property changes only when the value
    /// actually differs.
    /// </summary>
    public abstract class DisplayItem : PRIRORA.UIFramework.ViewModel
    {
        /// <summary>
        /// A value indicating if this instance is selected.
        /// </summary>
        protected bool m_isSelected;
        /// <summary>
        /// The name of this instance.
        /// </summary>
        protected string m_name;

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayItem"/> class.
        /// </summary>
        protected DisplayItem()
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return m_isSelected; }
            set
            {
                // The early return stops redundant PropertyChanged events and the re-entrant
                // updates they could trigger.
                if (value == IsSelected)
                {
                    return;
                }
                m_isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// Gets or sets the name of this instance.
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set
            {
                // Strings are compared by value, so assigning an equal name raises no event.
                if (value == m_name)
                {
                    return;
                }
                m_name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
    }
}
