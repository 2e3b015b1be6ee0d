/*
 * Code-behind for an export panel. The export button opens the shared on-screen keyboard on the
 * file name text box. While the panel is visible, it listens for that keyboard closing, and a
 * close reporting false empties the text box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.NetworkTypes;
using PRIRORA.VirtualKeyboard;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.SystemConfig
{
	public partial class OfflineConfigGroupBoxView : UserControl
	{
		public OfflineConfigGroupBoxView()
		{
			InitializeComponent();

			// The subscription to KeyboardWindow.Instance follows visibility: it is added when the
			// panel is shown and removed when hidden, so a hidden panel does not react to keyboard
			// closes.
			IsVisibleChanged += OnIsVisibleChanged;
		}

		private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			if (IsVisible)
				KeyboardWindow.Instance.KeyboardClosed += OnKeyboardClosed;
			else
				KeyboardWindow.Instance.KeyboardClosed -= OnKeyboardClosed;
		}

		private void OnKeyboardClosed(object sender, EventArgs eventArgs)
		{
			// Only BoolValueEventArgs carrying false clear the text; other argument types, or
			// true, leave the typed name in place.
			BoolValueEventArgs closedEventArgs = eventArgs as BoolValueEventArgs;
			if (closedEventArgs != null && !closedEventArgs.BoolValue)
				FileNameTextBox.Text = "";
		}

		private void ExportButton_OnClick(object sender, RoutedEventArgs e)
		{
			KeyboardWindow.ShowKeyboard(FileNameTextBox, cancelChanges: false, prompt: "Export Selected Settings to File");
		}
	}
}
