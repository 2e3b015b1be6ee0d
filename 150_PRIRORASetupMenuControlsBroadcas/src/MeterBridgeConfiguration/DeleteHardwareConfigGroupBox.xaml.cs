/*
 * Forwards the delete button's click to the bound global-settings view model, which deletes the
 * hardware configuration.
 */
using System.Windows;
using PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration;

namespace PRIRORA.SetupMenu.Controls.Broadcast.MeterBridgeConfiguration
{
	public partial class DeleteHardwareConfigGroupBox
	{
		public DeleteHardwareConfigGroupBox()
		{
			InitializeComponent();
		}

		private void DeleteHardwareConfigButtonClickHandler(object sender, RoutedEventArgs e)
		{
			var viewModel = DataContext as MeterBridgeGlobalSettingsViewModel;
			// A null or non-matching DataContext makes the click do nothing.
			if (viewModel != null)
			{
				viewModel.DeleteHardwareConfig();
			}
		}
	}
}
