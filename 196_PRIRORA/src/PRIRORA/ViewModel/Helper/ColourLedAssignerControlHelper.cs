using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Helper
{
    /// <summary>
    /// A ViewModel class for this UI control
    /// </summary>
    public class ColourLedAssignerControlHelper : PRIRORA.UIFramework.ViewModel
    {
        /// <summary>
        /// The instance of <see cref="LedColourType"/> which determines the colour output by the LED indicator when
        /// in the On state.
        /// </summary>
        private LedColourType m_onColour;
        /// <summary>
        /// Backing store for LedAssignerControlViewModel, whose setter raises no change
        /// notification.
        /// </summary>
        private LedAssignerControlViewModel m_ledAssignerControlViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ColourLedAssignerControlHelper"/> class.
        /// </summary>
        public ColourLedAssignerControlHelper()
        {
            // The LED view model is created up front, so the property is never null unless
            // something replaces it later.
            LedAssignerControlViewModel = new LedAssignerControlViewModel();
            // The default on-colour is red, and this assignment raises a property change during
            // construction.
            OnColour = LedColourType.Red;
        }

        /// <summary>
        /// Gets or sets the instance of <see cref="LedColourType"/> which determines the colour output by the LED indicator when
        /// in the On state.
        /// </summary>
        public LedColourType OnColour
        {
            get { return m_onColour; }
            set
            {
                m_onColour = value;
                OnPropertyChanged(nameof(OnColour));
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="PRIRORA.UIFramework.Assigner.LedAssignerControlViewModel"/> instance which provides an interface that 
        /// allows current state to be observed and lets the user assign this instance to other states.
        /// </summary>
        public LedAssignerControlViewModel LedAssignerControlViewModel
        {
            get { return m_ledAssignerControlViewModel; }
            // No change notification is raised here, so swapping the instance after binding will
            // not refresh the view.
            set { m_ledAssignerControlViewModel = value; }
        }
    }
}
