/*
 * Code-behind for a group box whose buttons forward backup and export actions to the DataVm of a
 * SystemViewModel DataContext and open an about window. The about window is created once per view,
 * is owned by the main window, and receives its view model lazily on the first open.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.FrontPanel.Shared.Controls;
using PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig;

namespace PRIRORA.SetupMenu.Controls.Broadcast.SystemConfig
{
	public partial class DataGroupBoxView : GroupBox
	{	
		private readonly AboutWindow _aboutWindow;

		public DataGroupBoxView()
		{
			InitializeComponent();
			// One window instance is reused across clicks; Topmost false keeps it from staying
			// above other windows.
			_aboutWindow = new AboutWindow { Owner = Application.Current.MainWindow, Topmost = false};
		}

		/// <summary>
		/// Each data button silently does nothing when DataContext is not a SystemViewModel.
		/// </summary>
		private void BackupConsoleDataButton_OnClick(object sender, RoutedEventArgs e)
		{
			SystemViewModel systemVm = DataContext as SystemViewModel;
			if (systemVm != null)
				systemVm.DataVm.BackupConsoleData();
		}

		private void BackupMbDataButton_OnClick(object sender, RoutedEventArgs e)
		{
			SystemViewModel systemVm = DataContext as SystemViewModel;
			if (systemVm != null)
				systemVm.DataVm.BackupMbData();
		}

		private void ExportDocsButton_OnClick(object sender, RoutedEventArgs e)
		{
			SystemViewModel systemVm = DataContext as SystemViewModel;
			if (systemVm != null)
				systemVm.DataVm.ExportDocs();
		}

		private void AboutButton_OnClick(object sender, RoutedEventArgs e)
		{
			//try to assign the viewmodel
			if (_aboutWindow.DataContext == null)
			{
				// The view model is assigned only while the window has none, so later DataContext
				// changes on this view do not reach it. If DataContext is not a SystemViewModel,
				// the window still opens without one, and the next click tries again.
				SystemViewModel systemVm = DataContext as SystemViewModel;
				if (systemVm != null)
					_aboutWindow.DataContext = systemVm.AboutWindowViewModel;
			}

			_aboutWindow.Show();
		}
	}
}
