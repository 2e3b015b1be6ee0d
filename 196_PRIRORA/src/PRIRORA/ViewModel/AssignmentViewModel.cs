using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel
{
    /// <summary>
    /// Holds the path's regularity values last handed to the display, and signals both a property
    /// change and a dedicated event when they change.
    /// </summary>
    public class AssignmentViewModel : AssignerControlViewModel
    {
        #region Public Properties

        /// <summary>
        /// The RegularityRegularValueEventArgs last received for display.
        /// </summary>
        public RegularityRegularValueEventArgs Regular
        {
            get => _regular;
            set
            {
                // Equals skips re-raising both notifications when the same arguments arrive again;
                // a null value over a null field is also ignored.
                if (Equals(value, _regular)) return;
                _regular = value;
                OnPropertyChanged(nameof(Regular));
                // Raised after OnPropertyChanged, so bindings on Regular are already notified when
                // event listeners run.
                OnRegularityRegularValueChanged();
            }
        }

        public event System.EventHandler RegularityRegularValueChanged;
        #endregion Public Properties

        #region Private Fields

        private RegularityRegularValueEventArgs _regular;

        #endregion Private Fields

        #region Protected Methods

        /// <summary>
        /// Fires the RegularityRegularValueChanged event.
        /// Called after every property change event that is raised by a change to the Regular property.
        /// </summary>
        protected virtual void OnRegularityRegularValueChanged()
        {
            RegularityRegularValueChanged?.Invoke(this, System.EventArgs.Empty);
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            // Display values of any other type are ignored, leaving Regular unchanged.
            if (e is RegularityRegularValueEventArgs regularityArgs)
            {
                Regular = regularityArgs;
            }
        }

        #endregion Protected Methods
    }
}
