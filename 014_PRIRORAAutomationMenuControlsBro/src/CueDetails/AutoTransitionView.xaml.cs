// ReSharper disable once RedundantUsingDirective
using System.Windows.Controls;
using System.Windows;

namespace PRIRORA.AutomationMenu.Controls.Broadcast.CueDetails
{
    /// <summary>
    /// Interaction logic for AutoTransitionView.xaml
    /// </summary>
    public partial class AutoTransitionView : UserControl
    {
        public AutoTransitionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Calls Apply only when the DataContext is an AutoTransitionViewModel; with any other or a
        /// null DataContext the click does nothing.
        /// </summary>
        private void ApplyButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is ViewModels.AutoTransitionViewModel)
            {
                (DataContext as ViewModels.AutoTransitionViewModel).Apply();
            }

        }

        /// <summary>
        /// Uses the same DataContext check as the apply handler, but asks the view model to clear
        /// its time.
        /// </summary>
        private void ClearTimeButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is ViewModels.AutoTransitionViewModel)
            {
                (DataContext as ViewModels.AutoTransitionViewModel).ClearTime();
            }

        }
    }
}
