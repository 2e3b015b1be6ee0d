using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
	/// <summary>
	/// Interaction logic for MonitorOutputLegSettingsView.xaml
	/// </summary>
	public partial class MonitorOutputLegSettingsView
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MonitorOutputLegSettingsView"/> class.
		/// </summary>
		public MonitorOutputLegSettingsView()
		{
			// The view defines no content of its own in markup; the cell background is exposed for
			// callers to bind.
			InitializeComponent();
		}

		/// <summary>
		/// The cell background property
		/// </summary>
		public static readonly DependencyProperty CellBackgroundProperty = DependencyProperty.Register("CellBackground", typeof(Brush), typeof(MonitorOutputLegSettingsView), new PropertyMetadata(null));

		/// <summary>
		/// Gets or sets the cell background.
		/// </summary>
		/// <value>The cell background.</value>
		public System.Windows.Media.Brush CellBackground
		{
			get
			{
				// Defaults to null, meaning no background brush unless one is set.
				return (Brush)GetValue(CellBackgroundProperty);
			}
			set
			{
				SetValue(CellBackgroundProperty, value);
			}
		}
	}
}
