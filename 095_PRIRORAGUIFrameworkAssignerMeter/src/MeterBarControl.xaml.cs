/*
 * Exposes six styling values for a meter bar as WPF dependency properties, so they can be set from
 * XAML, styles or bindings. Each CLR property is only a wrapper over GetValue and SetValue. The
 * effect and all brushes default to null, and the border thickness defaults to 0.0. The class has
 * no drawing or update logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using JetBrains.Annotations;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	[PublicAPI]
	public class MeterBarControl : UserControl
	{
		/// <summary>
		/// The default is null, so no overlay effect applies until one is assigned.
		/// </summary>
		public static readonly DependencyProperty OverlayEffectProperty = DependencyProperty.Register("OverlayEffect", typeof(Effect), typeof(MeterBarControl), new PropertyMetadata(null));
		public static readonly DependencyProperty BackgroundBrushProperty = DependencyProperty.Register("BackgroundBrush", typeof(Brush), typeof(MeterBarControl), new PropertyMetadata(null));
		/// <summary>
		/// The property is registered as double. SetValue throws if given a value of another type,
		/// so bindings must supply a double.
		/// </summary>
		public static readonly DependencyProperty BarBorderThicknessProperty = DependencyProperty.Register("BarBorderThickness", typeof(double), typeof(MeterBarControl), new PropertyMetadata(0.0));
		public static readonly DependencyProperty BarBorderBrushProperty = DependencyProperty.Register("BarBorderBrush", typeof(Brush), typeof(MeterBarControl), new PropertyMetadata(null));
		/// <summary>
		/// Like the other brush properties, this defaults to null, which paints nothing until a
		/// brush is set.
		/// </summary>
		public static readonly DependencyProperty OverloadBrushProperty = DependencyProperty.Register("OverloadBrush", typeof(Brush), typeof(MeterBarControl), new PropertyMetadata(null));
		public static readonly DependencyProperty OfflineBrushProperty = DependencyProperty.Register("OfflineBrush", typeof(Brush), typeof(MeterBarControl), new PropertyMetadata(null));

		/// <summary>
		/// The constructor does nothing, so the registered defaults hold until the properties are
		/// assigned.
		/// </summary>
		public MeterBarControl()
		{
		}

		//Properties
		public Effect OverlayEffect
		{
			get => (Effect)GetValue(OverlayEffectProperty);
			set => SetValue(OverlayEffectProperty, value);
		}

		public Brush BackgroundBrush
		{
			get => (Brush)GetValue(BackgroundBrushProperty);

			set => SetValue(BackgroundBrushProperty, value);
		}

		public double BarBorderThickness
		{
			get => (double)GetValue(BarBorderThicknessProperty);
			set => SetValue(BarBorderThicknessProperty, value);
		}

		public Brush BarBorderBrush
		{
			get => (Brush)GetValue(BarBorderBrushProperty);
			set => SetValue(BarBorderBrushProperty, value);
		}

		public Brush OverloadBrush
		{
			get => (Brush)GetValue(OverloadBrushProperty);
			set => SetValue(OverloadBrushProperty, value);
		}

		public Brush OfflineBrush
		{
			get => (Brush)GetValue(OfflineBrushProperty);
			set => SetValue(OfflineBrushProperty, value);
		}
	}
}
