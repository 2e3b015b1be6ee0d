/*
 * Code-behind that passes each licence button click to the matching method on the
 * LicenceDetailsViewModel held in DataContext. No handler holds any logic or state of its own. If
 * DataContext is null or of another type, the click does nothing.
 */
using System.Windows.Controls;
using System.Windows;
using PRIRORA.ViewModel.Licence;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Licence
{
    /// <summary>
    /// Interaction logic for LicenceDetailsView.xaml
    /// </summary>
    public partial class LicenceDetailsView : UserControl
    {
        public LicenceDetailsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The `as` cast with ?. means a click before a view model is assigned throws nothing;
        /// every handler below uses the same pattern.
        /// </summary>
        private void ExportButton_OnClick(object sender, RoutedEventArgs e)
        {
            (DataContext as LicenceDetailsViewModel)?.ExportLicenceDetails();
        }

        /// <summary>
        /// Whatever importing involves happens inside the view model method; this handler only
        /// forwards the click.
        /// </summary>
        private void ImportLicenceButton_OnClick(object sender, RoutedEventArgs e)
        {
            (DataContext as LicenceDetailsViewModel)?.ImportLicenceDetails();
        }

        private void ExportConsoleIdButton_OnClick(object sender, RoutedEventArgs e)
        {
            (DataContext as LicenceDetailsViewModel)?.ExportConsoleId();
        }

        /// <summary>
        /// Expired and invalid licences are removed by separate view model methods, each reached
        /// through its own handler.
        /// </summary>
        private void DeleteExpiredLicencesButton_OnClick(object sender, RoutedEventArgs e)
        {
            (DataContext as LicenceDetailsViewModel)?.DeleteExpiredLicences();
        }

        private void DeleteInvalidLicencesButton_OnClick(object sender, RoutedEventArgs e)
        {
            (DataContext as LicenceDetailsViewModel)?.DeleteInvalidLicences();
        }
    }
}
