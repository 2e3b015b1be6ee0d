/*
 * Builds centre-aligned, left-to-right FormattedText in normal Arial at the given size. It uses
 * the current culture and the DPI scale of the visual it will be drawn on, so the glyphs match
 * that visual's pixel density.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using FontStretches = System.Windows.FontStretches;
using TextAlignment = System.Windows.TextAlignment;

namespace PRIRORA.GUIUtils.Text
{
	public static class FormattedTextUtils
	{
		public static FormattedText MakeFormattedTextWithDefaults(Visual visual, string textStr, Brush foregroundBrush, double fontSize = 10)
		{
			var formattedText = new FormattedText(textStr, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(mFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), fontSize, foregroundBrush,
					VisualTreeHelper.GetDpi(visual).PixelsPerDip);
			formattedText.TextAlignment = TextAlignment.Center;
			return formattedText;
		}

		private static readonly FontFamily mFontFamily = new FontFamily( "Arial" );
	}
}
