using System.Windows.Controls;

namespace PRIRORA.StatusStrip.Controls
{
	/// <summary>
	/// Interaction logic for RedundancyIconsView.xaml
	/// </summary>
	public partial class RedundancyIconsView : UserControl
	{
		/// <summary>
		/// No logic here; the view is defined entirely by its XAML.
		/// </summary>
		public RedundancyIconsView()
		{
			InitializeComponent();
		}
	}
}
