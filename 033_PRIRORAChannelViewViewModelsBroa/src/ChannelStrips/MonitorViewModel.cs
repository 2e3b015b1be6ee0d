#region Using Directives

using System.Collections.Generic;
using PRIRORA.ChannelView.ViewModels.Common;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

#endregion

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    /// <summary>
    /// This is the monitor view model.
    /// </summary>
    public class MonitorViewModel : ContainerViewModel
    {
        #region Member Data

        private ViewModel currentPanelViewModel;

        private MainMonitorViewModel mainMonitorViewModel;
        private List<StudioMonitorViewModel> studioMonitorViewModels;
        private MiscMonitorViewModel miscMonitorViewModel;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorViewModel" /> class.
        /// </summary>
        public MonitorViewModel()
        {
            // The main and misc panels are added as children first, then the four studio panels.
            AddChildren(
                MainMonitorViewModel = new MainMonitorViewModel(), 
                MiscMonitorViewModel = new MiscMonitorViewModel());
            StudioMonitorViewModels = new List<StudioMonitorViewModel>();

            // Studio panels are numbered one to four, not zero to three.
            for (int i = 1; i <= 4; i++)
            {
                StudioMonitorViewModels.Add(new StudioMonitorViewModel(i));
            }

            AddChildren(StudioMonitorViewModels);

            // The main panel is the panel shown first.
            CurrentPanelViewModel = MainMonitorViewModel;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the current child view model.
        /// </summary>
        public ViewModel CurrentPanelViewModel
        {
            get { return currentPanelViewModel; }
            set
            {
                // Assigning the panel that is already current raises no change notification.
                if (currentPanelViewModel != value)
                {
                    currentPanelViewModel = value;
                    OnPropertyChanged("CurrentPanelViewModel");
                }
            }
        }

        /// <summary>
        /// Gets the main monitor view model.
        /// </summary>
        public MainMonitorViewModel MainMonitorViewModel
        {
            get { return mainMonitorViewModel; }
            private set { mainMonitorViewModel = value; }
        }

        /// <summary>
        /// Gets the studio monitor view models.
        /// </summary>
        public List<StudioMonitorViewModel> StudioMonitorViewModels
        {
            get { return studioMonitorViewModels; }
            private set { studioMonitorViewModels = value; }
        }

        /// <summary>
        /// Gets the misc monitor view model.
        /// </summary>
        public MiscMonitorViewModel MiscMonitorViewModel
        {
            get { return miscMonitorViewModel; }
            private set { miscMonitorViewModel = value; }
        }

        #endregion
    }
}
