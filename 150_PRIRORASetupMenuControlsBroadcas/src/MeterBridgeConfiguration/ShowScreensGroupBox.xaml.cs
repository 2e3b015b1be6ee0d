/*
 * The Apply button tells the bound global-settings view model's ScreenIndeces object to apply its
 * values.
 */
using System.Windows;
using PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration;

namespace PRIRORA.SetupMenu.Controls.Broadcast.MeterBridgeConfiguration
{
	/// <summary>
	/// Interaction logic for ShowScreensGroupBox.xaml
	/// </summary>
	public partial class ShowScreensGroupBox
	{
		public ShowScreensGroupBox()
		{
			InitializeComponent();
		}

		private void ApplyButton_OnClick(object sender, RoutedEventArgs e)
		{
			var viewModel = DataContext as MeterBridgeGlobalSettingsViewModel;
			// A null or non-matching DataContext makes the click do nothing.
			if (viewModel != null)
			{
				viewModel.ScreenIndeces.Apply();
			}
		}
	}
}
