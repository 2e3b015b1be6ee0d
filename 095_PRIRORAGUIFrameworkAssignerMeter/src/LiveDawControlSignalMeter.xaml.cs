/*
 * Exposes a scale margin as a dependency property so XAML can bind to it, switching between two
 * fixed thicknesses as the control's rendered height changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	public partial class LiveDawControlSignalMeter : UserControl
	{
		private const double ExpandedHeightThreshold = 400.0;

		private static readonly Thickness s_normalScaleMargin = new Thickness(0.0, 16.0, 0.0, 6.0);
		private static readonly Thickness s_expandedScaleMargin = new Thickness(0.0, 28.0, 0.0, 18.0);

		public static readonly DependencyProperty MeterScaleMarginProperty = DependencyProperty.Register(
			nameof(MeterScaleMargin),
			typeof(Thickness),
			typeof(LiveDawControlSignalMeter),
			new PropertyMetadata(s_normalScaleMargin));

		public LiveDawControlSignalMeter()
		{
			InitializeComponent();
			SizeChanged += OnSizeChanged;
		}

		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			// The comparison is strict: at a height of 400 the normal margin (16 top, 6 bottom)
			// stays, and at 401 the expanded one (28 top, 18 bottom) is used.
			MeterScaleMargin = e.NewSize.Height > ExpandedHeightThreshold
				? s_expandedScaleMargin
				: s_normalScaleMargin;
		}

		public Thickness MeterScaleMargin
		{
			get { return (Thickness)GetValue(MeterScaleMarginProperty); }
			set { SetValue(MeterScaleMarginProperty, value); }
		}
	}
}
