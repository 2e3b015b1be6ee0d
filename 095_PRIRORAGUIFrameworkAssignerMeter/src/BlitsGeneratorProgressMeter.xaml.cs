using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	/// <summary>
	/// Interaction logic for BlitsGeneratorProgressMeter.xaml
	/// </summary>
	public partial class BlitsGeneratorProgressMeter : Control
	{
		/// <summary>
		/// Dependency property for the meter bar style information
		/// </summary>
		public static readonly DependencyProperty MeterBarStyleProperty =
			DependencyProperty.Register("MeterBarStyle", typeof (Style), typeof (BlitsGeneratorProgressMeter),
				new PropertyMetadata(Application.Current.TryFindResource(typeof (BlitsGeneratorProgressMeterBar))));

		/// <summary>
		/// Controlling Constructor
		/// </summary>
		public BlitsGeneratorProgressMeter()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Meter bar style information
		/// </summary>
		public Style MeterBarStyle
		{
			get { return (Style) GetValue(MeterBarStyleProperty); }
			set { SetValue(MeterBarStyleProperty, value); }
		}
	}
}
