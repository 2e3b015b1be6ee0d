/*
 * Draws a strip tile's bitmap display: the path name, and a legend that is either two label
 * strings or the last legend value, with a padlock drawn when the path is locked.
 * InvertBottomLineOfDisplay decides which legend form is drawn, and every drawing path ends by
 * calling BitmapDisplay.Send() once its drawing on the bitmap is done.
 */
using System.Drawing;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.USBTiles;

namespace PRIRORA.USBTiles.Broadcast
{
	internal class ActivityTableRegistryStream : StripTileBitmapDisplayControl
	{
		public ActivityTableRegistryStream(VectorScopeRegistryStream tile, string path, AssignerRegularity regularity, int firstIndex, int secondIndex, TileBitmapDisplay bitmapDisplay)
			: base(tile, path, regularity, firstIndex, secondIndex, bitmapDisplay) { }

		protected override void DisplayPathName()
		{
			// While m_dspDeallocated is set, the hatching image is drawn under the name first, and
			// the same flag is passed as the last DrawString argument.
			if (m_dspDeallocated)
			{
				BitmapDisplay.Bitmap.DrawImage(TileBitmap.HatchingBitmap, PathNameX, PathNameY);
			}
			BitmapDisplay.Bitmap.DrawString(m_pathName, PathNameX, PathNameY, PathNameWidth, PathNameHeight, TileBitmapDisplayFonts.FontList.Quadros18, true, StringAlignment.Center, StringAlignment.Center, true, false, m_dspDeallocated);
			BitmapDisplay.Send();
		}

		protected void DrawLabelLegend()
		{
			// Default top and bottom text.
			var topString = $"{m_pathType}{m_pathNumber}";
			var bottomString = m_pathFormat;

			// Move top text across for padlock indicator.
			var topStringX = 0;
			// A locked path draws the padlock and shifts the top text right by the padlock's
			// width, shrinking the text width by the same amount; e.g. a 10-pixel padlock gives x
			// = LabelLegendX1 + 10 and width LabelLegendWidth - 2.
			if (m_isPathLocked)
			{
				BitmapDisplay.Bitmap.DrawImage(TileBitmap.PadlockBitmap, PadLockX, PadlockY);
				topStringX += TileBitmap.PadlockBitmap.Width;
			}
			BitmapDisplay.Bitmap.DrawString(topString, LabelLegendX1 + topStringX, LabelLegendY, LabelLegendWidth + 8 - topStringX, LabelLegendHeight, TileBitmapDisplayFonts.FontList.Quadros15, false, StringAlignment.Near, StringAlignment.Center, true, InvertBottomLineOfDisplay, false);
			// The bottom string is right-aligned, starts 8 pixels past LabelLegendX2, and is 8
			// pixels narrower than LabelLegendWidth.
			BitmapDisplay.Bitmap.DrawString(bottomString, LabelLegendX2 + 8, LabelLegendY, LabelLegendWidth - 8,  LabelLegendHeight, TileBitmapDisplayFonts.FontList.Quadros15, false, StringAlignment.Far, StringAlignment.Center, true, InvertBottomLineOfDisplay, false);
			BitmapDisplay.Send();
		}

		protected override void DoDrawLegend()
		{
			if (!InvertBottomLineOfDisplay)
			{
				DrawLabelLegend();
			}
			else
			{
				// Move value text across for padlock indicator.
				var valueStringX = 0;
				if (m_isPathLocked)
				{
					// The value area is filled with the off brush before the padlock is drawn on
					// it.
					BitmapDisplay.Bitmap.FillRectangle(TileBitmap.OffBrush, ValueLegendX, ValueLegendY, ValueLegendWidth, ValueLegendHeight);
					BitmapDisplay.Bitmap.DrawImage(TileBitmap.PadlockBitmap, PadLockX, PadlockY);
					valueStringX += TileBitmap.PadlockBitmap.Width;
				}

				// In this branch InvertBottomLineOfDisplay is already true, so inversion depends
				// only on there being a non-empty last legend; an empty legend is drawn without
				// inversion.
				bool invertBottomLine = InvertBottomLineOfDisplay && m_lastLegend.Length > 0;
				string lastLegend = m_lastLegend;

				BitmapDisplay.Bitmap.DrawString(lastLegend, ValueLegendX + valueStringX, ValueLegendY, ValueLegendWidth - valueStringX, ValueLegendHeight, TileBitmapDisplayFonts.FontList.Quadros16, true, StringAlignment.Center, StringAlignment.Center, true, invertBottomLine, false);
				BitmapDisplay.Send();
			}
		}
	}

}
