/*
 * Code-behind for a MIDI I/O action UserControl whose only work is loading its XAML-defined
 * content in the constructor.
 */
using System.Windows.Controls;
using PRIRORA.AutomationMenu.ViewModels;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AutomationMenu.Controls.Broadcast.CueDetails.IOActions
{
	/// <summary>
	/// Interaction logic for MidiIoActionView.xaml
	/// </summary>
	public partial class MidiIoActionView : UserControl
	{
		public MidiIoActionView()
		{
			InitializeComponent();
		}
	}
}
