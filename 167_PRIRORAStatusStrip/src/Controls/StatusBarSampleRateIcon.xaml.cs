using System.Windows.Controls;

namespace PRIRORA.StatusStrip.Controls
{
	/// <summary>
	/// Interaction logic for StatusBarSampleRateIcon.xaml
	/// </summary>
	public partial class StatusBarSampleRateIcon : UserControl
	{
		/// <summary>
		/// Only loads the XAML; everything shown comes from markup and bindings.
		/// </summary>
		public StatusBarSampleRateIcon()
		{
			InitializeComponent();
		}
	}
}
