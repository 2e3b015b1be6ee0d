/*
 * Draws a fader scale from the comma-separated ScaleLabels list, with a dot beside or below each
 * label. Without a SelectableRealAssignerControlData DataContext the labels are spaced evenly.
 * With one, each numeric label is placed where the context's law maps its value onto a 0–10
 * control range, and the scale redraws when that law changes. The LawChanged subscription is taken
 * on load or after a data-context change, and dropped on unload or before switching context, so at
 * most one context is listened to at a time.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Globalization;
using System.Windows.Markup;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner
{
	[SuppressMessage("StyleCop.CSharp.NamingRules", "SA1313:ParameterNamesMustBeginWithLowerCaseLetter", Justification = "Reviewed. Suppression is OK here.")]
	public partial class FaderScale : IComponentConnector
	{
		private const double GapBetweenDigitAndEllipse = 3;
		/// <summary>
		/// Context whose LawChanged event is currently subscribed; null when there is none.
		/// </summary>
		private SelectableRealAssignerControlData m_context;

		public FaderScale()
		{
			InitializeComponent();
			DataContextChanged += OnDataContextChanged;
			Loaded += OnLoaded;
			Unloaded += OnUnloaded;
		}

		[SuppressMessage("ReSharper", "UnusedParameter.Local", Justification = "Compliant with interface.")]
		private void OnLawChanged(object sender, EventArgs eventArgs)
		{
			InvalidateVisual();
		}

		private void PublishQueue()
		{
			var context = DataContext as SelectableRealAssignerControlData;
			// The m_context check prevents a second subscription when Loaded and
			// DataContextChanged both arrive.
			if (context != null && m_context == null)
			{
				context.RealValueViewModel.Value.LawChanged += OnLawChanged;
				m_context = context;
				InvalidateVisual();
			}
		}

		private void FormatPciture()
		{
			if (m_context != null)
			{
				m_context.RealValueViewModel.Value.LawChanged -= OnLawChanged;
				m_context = null;
			}
		}

		[SuppressMessage("ReSharper", "UnusedParameter.Local", Justification = "Compliant with interface.")]
		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Detaching first is required; otherwise PublishQueue would see m_context still set
			// and skip the new context.
			FormatPciture();
			PublishQueue();
		}

		[SuppressMessage("ReSharper", "UnusedParameter.Local", Justification = "Compliant with interface.")]
		private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			PublishQueue();
		}

		[SuppressMessage("ReSharper", "UnusedParameter.Local", Justification = "Compliant with interface.")]
		private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
		{
			// Paired with OnLoaded, which re-attaches if the control is loaded again.
			FormatPciture();
		}

		public static readonly DependencyProperty ScaleLabelsProperty = DependencyProperty.Register(
			"ScaleLabels", typeof(string), typeof(FaderScale), new PropertyMetadata(string.Empty, OnScaleLabelsPropertyChanged));

		private static void OnScaleLabelsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			((FaderScale)source).InvalidateVisual();
		}

		public string ScaleLabels
		{
			get
			{
				return (string) GetValue(ScaleLabelsProperty);
			}
			set
			{
				SetValue(ScaleLabelsProperty, value);
			}
		}

		public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
			"Orientation", typeof(Orientation), typeof(FaderScale), new PropertyMetadata(Orientation.Vertical, OnOrientationPropertyChanged));

		private static void OnOrientationPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			((FaderScale)source).InvalidateVisual();
		}

		public Orientation Orientation
		{
			get { return (Orientation) GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			var context = m_context;
			base.OnRender(drawingContext);

			// An empty ScaleLabels splits into one element, so the check below draws nothing.
			var labels = ScaleLabels.Split(',');

			var numCaptions = labels.Length;

			// Hidden scales draw nothing; UserControl_IsVisibleChanged forces a redraw when they
			// become visible.
			if (numCaptions < 2 || !IsVisible)
			{
				return;
			}

			// With a context but no law, positions cannot be computed, so nothing is drawn.
			if (context != null && context.RealValueViewModel.Value.Law == null)
			{
				return;
			}

			// For a vertical scale, text is anchored at the horizontal centre and labels are
			// ActualHeight / (n − 1) apart; 4 labels on a 200-high scale land 66.7 apart.
			// Horizontal swaps the two axes.
			var width = ActualWidth / 2;
			var incrementX = ActualHeight / (numCaptions - 1);
			var captionHeight = FontSize / 2;
			var offset = 2;
			if (Orientation == Orientation.Horizontal)
			{
				width = ActualHeight / 2;
				incrementX = ActualWidth / (numCaptions - 1);
			}

			var pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;

			for (var captionIndex = 0; captionIndex < numCaptions; captionIndex++)
			{
				string captionValue = labels[captionIndex];
				FormattedText captionText;

				// special case for the minus inifity value:
				// in order to positon it we need a number, but we don't want to display any number, so we use the trick to flip the caption value to a placeholder value of -10000
				if (labels[captionIndex].Contains("-∞"))
				{
					captionText = new FormattedText(labels[captionIndex].Trim('-'), CultureInfo.InvariantCulture, FlowDirection.LeftToRight, 
						new Typeface(FontFamily, FontStyles.Normal, FontWeights.Bold, FontStretch), FontSize + 4, Foreground, pixelsPerDip);
					captionValue = (-10000).ToString();
				}
				else if (labels[captionIndex] == "0")
				{
					captionText = new FormattedText(labels[captionIndex], CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
						new Typeface(FontFamily, FontStyles.Normal, FontWeights.Bold, FontStretch), FontSize + 2, Foreground, pixelsPerDip);
				}
				else 
				{
					// Trim removes minus signs at both ends, so "-10" is shown as 10 but still
					// parsed as −10 for placement.
					captionText = new FormattedText(labels[captionIndex].Trim('-'), CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
						new Typeface(FontFamily, FontStyles.Normal, FontWeights.Normal, FontStretch), FontSize, Foreground, pixelsPerDip);
				}

				// Half the text height, used to centre each label on its dot.
				captionHeight = captionText.Height/2;
				if (Orientation == Orientation.Vertical)
				{
					captionText.TextAlignment = TextAlignment.Right;

					if (context == null)
					{
						drawingContext.DrawText(captionText, new Point(width, captionIndex*incrementX - captionHeight));

						// The dot's centre is 5.5 right of the text anchor, with radius 2.5.
						drawingContext.DrawEllipse(Foreground, null, new Point(width + 2.5 + 3, captionIndex*incrementX), 2.5, 2.5);
					}
					else
					{
						// The loop variable incrementX is reused here as the pixel position.
						// Labels that do not parse as numbers, under the invariant culture, are
						// skipped. A control position of 10 maps to the top of the scale and 0 to
						// the bottom.
						if (Double.TryParse(captionValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out incrementX))
						{
							// With ActualHeight 200 and a control position of 7.5, y = 200 − 7.5 ×
							// 200 / 10 = 50.
							incrementX = ActualHeight - context.RealValueViewModel.Value.ValueToControlPosition(incrementX)*ActualHeight/10.0;
							drawingContext.DrawText(captionText, new Point(width, incrementX - captionHeight));
							drawingContext.DrawEllipse(Foreground, null, new Point(width + 2.5 + 3, incrementX), 2.5, 2.5);
						}
					}

				}
				else
				{
					captionText.TextAlignment = TextAlignment.Center;
					if (context == null)
					{
						// A "0" label sits at the top edge and the others sit 2 lower; the dots
						// form a row at offset + FontSize + 5.5 beneath the text.
						if (labels[captionIndex] == "0")
						{
							drawingContext.DrawText(captionText, new Point(captionIndex * incrementX, 0));
						}
						else
						{
							drawingContext.DrawText(captionText, new Point(captionIndex * incrementX, offset));
						}
						drawingContext.DrawEllipse(Foreground, null, new Point(captionIndex * incrementX, offset + FontSize + 2.5 + 3), 2.5, 2.5);
					}
					else
					{
						double x;
						if (Double.TryParse(captionValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out x))
						{
							// Horizontal placement is not flipped: position 0 is the left edge and
							// 10 the right, so with ActualWidth 300 a position of 4 gives x = 120.
							x = context.RealValueViewModel.Value.ValueToControlPosition(x) * ActualWidth/10.0;
							if (labels[captionIndex] == "0")
							{
								drawingContext.DrawText(captionText, new Point(x, 0));
							}
							else
							{
								drawingContext.DrawText(captionText, new Point(x, offset));
							}

							drawingContext.DrawEllipse(Foreground, null, new Point(x, offset + FontSize + 2.5 + 3), 2.5, 2.5);
						}
					}
				}
			}
		}

		/// <summary>
		/// Needed because OnRender draws nothing while hidden.
		/// </summary>
		private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (IsVisible)
			{
				InvalidateVisual();
			}
		}
	}
}
