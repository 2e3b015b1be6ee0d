using System.Windows;
using PRIRORA.ViewModel.Events;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement.DestinationSettings
{
    /// <summary>
    /// Represents the way to configure the <see cref="AfvEventDestinationSettings"/> component.
    /// </summary>
    public partial class AfvEventDestinationSettingsView
    {
        /// <summary>
        /// Creates a new instance of AfvEventDestinationSettingsView class.
        /// </summary>
        public AfvEventDestinationSettingsView()
        {
            InitializeComponent();
        }

        private void InvertedButton_OnClick(object sender, RoutedEventArgs e)
        {
            AfvEventDestinationSettings settings = DataContext as AfvEventDestinationSettings;
            PriroraButton button = sender as PriroraButton;
            if (settings != null && button != null)
            {
                // The button's DataContext must be a bool, namely the inverted option that button
                // stands for.
                settings.SendNewSettingsFromOptions((bool)button.DataContext);
            }
        }
    }
}
