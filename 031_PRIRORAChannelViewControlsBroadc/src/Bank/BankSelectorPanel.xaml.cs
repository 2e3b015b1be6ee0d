/*
 * Code-behind whose layers button flips its Checked state on each click; CloseBankSelector always
 * clears it.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.Bank
{
	/// <summary>
	/// Interaction logic for BankSelectorPanel.xaml
	/// </summary>
	public partial class BankSelectorPanel : UserControl
	{
		public BankSelectorPanel()
		{
			InitializeComponent();
		}

		private void LayersButton_OnClick(object sender, RoutedEventArgs e)
		{
			LayersButton.Checked = !LayersButton.Checked;
		}

		public void CloseBankSelector()
		{
			// Assigns false rather than toggling, so repeated calls leave it unchecked.
			LayersButton.Checked = false;
		}
	}
}
