/*
 * Code-behind for a control defined in XAML; its constructor does nothing beyond loading the
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.Effects.Controls.Broadcast.MeterBridge
{
	public partial class LoudnessMeterHistoryDisplayControl
	{
	    public LoudnessMeterHistoryDisplayControl()
		{
			this.InitializeComponent();
		}
	}
}
