/*
 * Handles the rename button by opening the on-screen keyboard attached to the rename text box,
 * passing a preset text built from the file-browser view model.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Markup;
using PRIRORA.UIFramework.FileBrowser;
using PRIRORA.VirtualKeyboard;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
	/// <summary>
	/// Interaction logic for FileBrowserEditButtonsView.xaml
	/// </summary>
	[SuppressMessage("ReSharper", "StyleCop.SA1649", Justification = "This filename is appropriate.")]
	public partial class FileBrowserEditButtonsView : IComponentConnector
	{
		public FileBrowserEditButtonsView()
		{
			InitializeComponent();
		}

		[SuppressMessage("ReSharper", "UnusedParameter.Local", Justification = "Compliant with interface.")]
		private void RenameButton_OnClick(object sender, RoutedEventArgs e)
		{
			var context = DataContext as DualPaneFileBrowserViewModel;
			// Stays null when the DataContext is not a DualPaneFileBrowserViewModel, so the
			// keyboard then opens without preset text.
			string presetText = null;
			if (context != null)
			{
				presetText = "Rename '" + context.RenameStr + "'";
			}
			KeyboardWindow.ShowKeyboard(RenameTextBox, null, KeyboardWindow.VirtualKeyboardPositioningMode.AttachToControl, presetText, false);
		}
	}
}
