/*
 * Code-behind for a general-purpose input action item UserControl; its constructor only loads the
 * XAML-defined content, with no further logic here.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.AutomationMenu.ViewModels;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AutomationMenu.Controls.Broadcast.CueDetails.IOActions
{
	/// <summary>
	/// Interaction logic for GpInputActionItemView.xaml
	/// </summary>
	public partial class GpInputActionItemView : UserControl
	{
		public GpInputActionItemView()
		{
			InitializeComponent();
		}
	}
}
