/*
 * Code-behind for a control defined in XAML; its constructor only loads the markup.
 */
using System.Windows;
using PRIRORA.FrontPanel.Shared.Controls;
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.Effects.Controls.Broadcast.MeterBridge
{
	public partial class BbcPpmControl
	{
	    public BbcPpmControl()
		{
			this.InitializeComponent();
		}
	}
}
