/*
 * Draws an on/off indicator as a filled rectangle with centred text, and the current on/off state
 * picks both. Each Update method stores its input and ends in InvalidateVisual, so OnRender
 * repaints from the stored fields. The state update skips the repaint when the state is unchanged.
 * Text, brush and font updates go through FormatStrings, which rebuilds both FormattedText objects
 * because each one holds the brush, typeface and size it was created with. The calls may come in
 * any order: no text is drawn until text is set, and the rectangle has zero size until dimensions
 * are set.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters.MeterVisuals
{
	public class OnOffIndicatorRenderer : Control, IHandlesOnOffIndicatorUpdates
	{
		/// <summary>
		/// Any brush that was never set or was passed as null paints nothing (transparent).
		/// </summary>
		private static readonly Brush s_transparentBrush = Brushes.Transparent;
		private Brush _onBgndBrush = s_transparentBrush;
		private Brush _offBgndBrush = s_transparentBrush;
		private Brush _onTextBrush = s_transparentBrush;
		private Brush _offTextBrush = s_transparentBrush;
		private bool _isOn = false;
		/// <summary>
		/// Kept apart from RenderSize and used by OnRender for both the rectangle and the text
		/// position.
		/// </summary>
		private Size _renderSize = new Size(0.0, 0.0);
		private string _onText;
		private string _offText;
		private FormattedText _onFormattedText;
		private FormattedText _offFormattedText;
		private double _fontSize = 6.0;
		private const double _c_defaultFontSize = 6;
		private Typeface _typeface = new Typeface("Arial");

		public void UpdateIndicatorState(bool on)
		{
			if (this._isOn != on)
			{
				this._isOn = on;
				this.InvalidateVisual();
			}
		}

		public void UpdateBrushes(Brush onBgndBrush, Brush offBgndBrush, Brush onTextBrush, Brush offTextBrush)
		{
			this._onBgndBrush = onBgndBrush ?? s_transparentBrush;
			this._offBgndBrush = offBgndBrush ?? s_transparentBrush;
			this._onTextBrush = onTextBrush ?? s_transparentBrush;
			this._offTextBrush = offTextBrush ?? s_transparentBrush;
			// Both formatted texts are rebuilt because each was created with the text brush of its
			// state.
			this.FormatStrings();
		}

		public void UpdateFontParameters(FontFamily family, FontWeight weight, FontStyle fontStyle, double fontSize)
		{
			// A null family or a size of zero or less leaves the previous font untouched, so the
			// whole call is ignored.
			if (family != null && fontSize > 0.0)
			{
				this._fontSize = fontSize;
				this._typeface = new Typeface(family, fontStyle, weight, FontStretches.Normal);
				this.FormatStrings();
			}
		}

		public void UpdateRenderDimensions(double width, double height)
		{
			// Negative sizes are ignored, while zero is accepted and gives an empty rectangle.
			if (width >= 0.0 && height >= 0.0)
			{
				this._renderSize = new Size(width, height);
				this.RenderSize = this._renderSize;
				this.InvalidateVisual();
			}
		}

		public void UpdateIndicatorText(string onText, string offText)
		{
			this._onText = onText;
			this._offText = offText;
			this.FormatStrings();
		}

		private void FormatStrings()
		{
			this._onFormattedText = this.FormatString(this._onText, this._onTextBrush);
			this._offFormattedText = this.FormatString(this._offText, this._offTextBrush);
			this.InvalidateVisual();
		}

		private FormattedText FormatString(string value, Brush brush)
		{
			// Null, empty or whitespace-only text gives null, which OnRender treats as "draw no
			// text".
			if (!string.IsNullOrWhiteSpace(value))
			{
				var dpi = VisualTreeHelper.GetDpi(this).PixelsPerDip;

				return new FormattedText(value, CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight,
					this._typeface, this._fontSize, brush, dpi)
				{
					TextAlignment = TextAlignment.Center,
				};
			}

			return null;
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			var textBrush = this._isOn ? this._onTextBrush : this._offTextBrush;
			var bgndBrush = this._isOn ? this._onBgndBrush : this._offBgndBrush;

			drawingContext.DrawRectangle(bgndBrush, null, new Rect(new Point(0.0, 0.0), this._renderSize));
			var formattedText = this._isOn ? this._onFormattedText : this._offFormattedText;
			if (formattedText != null)
			{
				// The foreground is set again on each paint to the brush of the current state.
				formattedText.SetForegroundBrush(textBrush);
				// With centred alignment, x is the line the text is centred on rather than its
				// left edge.
				var x = this._renderSize.Width / 2.0;
				// Centres the text vertically: for a height of 20 and a text height of 8, y is 6.
				var y = (this._renderSize.Height - formattedText.Height) / 2.0;
				drawingContext.DrawText(formattedText, new Point(x, y));
			}
		}
	}
}
