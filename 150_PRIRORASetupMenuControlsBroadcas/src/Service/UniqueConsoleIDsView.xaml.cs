using System.Windows;
using System.Windows.Controls;
using PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Service
{
    /// <summary>
    /// View Part for UniqueConsoleIDsView
    /// </summary>
    public partial class UniqueConsoleIDsView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UniqueConsoleIDsView" /> class.
        /// </summary>
        public UniqueConsoleIDsView()
        {
            this.InitializeComponent();
        }

        private void ExidButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The export runs only when the data context is a ServiceViewModel; otherwise the
            // click does nothing.
            if (this.DataContext is ServiceViewModel vm)
            {
                // The click only forwards to the view model, which owns the export itself.
                vm.ExportUniqueConsoleIdData();
            }
        }
    }
}
