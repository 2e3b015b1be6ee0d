/*
 * Code-behind for a list control that acknowledges a status message as soon as the user selects
 * it.
 */
using System.Windows.Controls;
using PRIRORA.ViewModel.StatusMessage;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.StatusStrip.Controls
{
	/// <summary>
	/// Interaction logic for MessageHistoryDisplay.xaml
	/// </summary>
	public partial class MessageHistoryDisplay : UserControl
	{
		public MessageHistoryDisplay()
		{
			InitializeComponent();
		}

		private void StatusBarListEntry_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Only a PriroraListBox selection holding a StatusMessageItemViewModel is
			// acknowledged; other senders, item types or a null selection are ignored.
			if (sender is PriroraListBox lst)
			{
				if ((lst.SelectedItem is StatusMessageItemViewModel vm))
				{
					vm.AcknowledgeEntry();
				}
			}
		}
	}
}
