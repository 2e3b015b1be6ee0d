/*
 * Code-behind for a control defined in XAML; its constructor only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.GUIFramework.Assigner;

namespace PRIRORA.Effects.Controls.Broadcast.MeterBridge
{
	public partial class LoudnessMeterControl
	{
		public LoudnessMeterControl()
		{
			this.InitializeComponent();
		}
	}
}
