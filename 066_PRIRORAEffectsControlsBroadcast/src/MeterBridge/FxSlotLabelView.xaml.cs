/*
 * Code-behind for a view defined in XAML; its constructor only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.GUIFramework.Assigner;

namespace PRIRORA.Effects.Controls.Broadcast.MeterBridge
{
	public partial class FxSlotLabelView
	{
		public FxSlotLabelView()
		{
			this.InitializeComponent();
		}
	}
}
