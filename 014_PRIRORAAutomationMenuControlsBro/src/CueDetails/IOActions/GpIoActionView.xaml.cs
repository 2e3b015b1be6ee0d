/*
 * Code-behind for a general-purpose I/O action UserControl whose only work is loading its
 * XAML-defined content in the constructor.
 */
using System.Windows.Controls;
using PRIRORA.AutomationMenu.ViewModels;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AutomationMenu.Controls.Broadcast.CueDetails.IOActions
{
	/// <summary>
	/// Interaction logic for GpIoActionView.xaml
	/// </summary>
	public partial class GpIoActionView : UserControl
	{
		public GpIoActionView()
		{
			InitializeComponent();
		}
	}
}
