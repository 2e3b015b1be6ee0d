/*
 * Drives a bitmap display split into quarter-height bands: an encoder label one quarter down, a
 * value halfway down, and a switch label three quarters down, each full width and in the same
 * font. The constructor creates two event controls named after the path with .EncoderLabel and
 * .SwitchLabel suffixes, hooks their prepare and display events, and adds them to the tile. For
 * each label, a prepare event records whether the output is DataUnavailable and, when it is not,
 * blanks the band; display events then draw text only while that flag is set. Every draw is
 * followed by BitmapDisplay.Send().
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.USBTiles;

namespace PRIRORA.USBTiles.Broadcast
{
#region Value Legend


	internal class FileStreamRegistryStream : TileBitmapDisplayControl, IDisplaysLegendOrValue
	{
		#region Constants


		protected readonly int valueX;
		protected readonly int valueY;
		protected readonly int valueWidth;
		protected readonly int valueHeight;
		protected readonly TileBitmapDisplayFonts.FontList valueFont;

		protected readonly int encoderLabelX;
		protected readonly int encoderLabelY;
		protected readonly int encoderLabelWidth;
		protected readonly int encoderLabelHeight;
		protected readonly TileBitmapDisplayFonts.FontList encoderLabelFont;

		protected readonly int switchLabelX;
		protected readonly int switchLabelY;
		protected readonly int switchLabelWidth;
		protected readonly int switchLabelHeight;
		protected readonly TileBitmapDisplayFonts.FontList switchLabelFont;

		#endregion

		#region For display

		private List<string> switchLabelStrings;
		private List<string> encoderLabelStrings;

		#endregion


		private readonly static SeverityTraceSource trace = new SeverityTraceSource("BroadcastSoftkeyOledBitmapDisplayControl");

		private bool encoderLabelDataUnavailable;
		private bool switchLabelDataUnavailable;


		public FileStreamRegistryStream(Tile tile, string path, AssignerRegularity regularity, int firstIndex, int secondIndex, TileBitmapDisplay bitmapDisplay)
			: base(path, regularity, firstIndex, secondIndex, bitmapDisplay)
		{
			// For a bitmap 64 pixels high whose quarter and half heights are 16 and 32, the
			// encoder label sits at y 16, the value at y 32 and the switch label at y 48, each 16
			// high. Nothing in this class draws the band above y 16.
			valueX = 0;
			valueY = bitmapDisplay.Bitmap.HalfHeight;
			valueWidth = bitmapDisplay.Bitmap.Width;
			valueHeight = bitmapDisplay.Bitmap.OneQuarterHeight;
			valueFont = TileBitmapDisplayFonts.FontList.Quadros16;
			encoderLabelX = 0;
			encoderLabelY = bitmapDisplay.Bitmap.OneQuarterHeight;
			encoderLabelWidth = bitmapDisplay.Bitmap.Width;
			encoderLabelHeight = bitmapDisplay.Bitmap.OneQuarterHeight;
			encoderLabelFont = TileBitmapDisplayFonts.FontList.Quadros16;
			switchLabelX = 0;
			switchLabelY = bitmapDisplay.Bitmap.ThreeQuarterHeight;
			switchLabelWidth = bitmapDisplay.Bitmap.Width;
			switchLabelHeight = bitmapDisplay.Bitmap.OneQuarterHeight;
			switchLabelFont = TileBitmapDisplayFonts.FontList.Quadros16;

			// Both controls are added to the tile passed in, and their handlers below keep
			// separate state for each label.
			var labelControl1 = new EventAssignerControl($"{path}.EncoderLabel", regularity, firstIndex, secondIndex);
			labelControl1.PrepareChanged += OnEncoderLabelPrepareChanged;
			labelControl1.DisplayChanged += OnEncoderLabelDisplayChanged;
			tile.AddControl(labelControl1);

			var labelControl2 = new EventAssignerControl($"{path}.SwitchLabel", regularity, firstIndex, secondIndex);
			labelControl2.PrepareChanged += OnSwitchLabelPrepareChanged;
			labelControl2.DisplayChanged += OnSwitchLabelDisplayChanged;
			tile.AddControl(labelControl2);
		}


		#region For display

		void IDisplaysLegendOrValue.DisplayPrepareData(PrepareEventArgs prepareArgs)
		{
			// Any validity other than DataUnavailable clears the value band by drawing an empty
			// string.
			if (prepareArgs.OutputValid != OutputValidity.DataUnavailable)
			{
				DrawValue(string.Empty);
			}
		}

		void IDisplaysLegendOrValue.DisplayValue(ValueDisplayStringGenerator generator, ValueEventArgs valueArgs, PrepareEventArgs prepareArgs, bool refresh)
		{
			// Value text is drawn only while the prepare args report DataUnavailable. In other
			// states this call draws nothing and leaves the band as it was last drawn.
			if (prepareArgs.OutputValid == OutputValidity.DataUnavailable)
			{
				DrawValue(generator.FullDisplayString(valueArgs, prepareArgs));
			}
		}

		private void DrawValue(string text)
		{
			// Value text is drawn non-inverted, unlike the two labels.
			BitmapDisplay.Bitmap.DrawString(text, valueX, valueY, valueWidth, valueHeight, valueFont, invertText:false, horizontalAlignment:StringAlignment.Center, verticalAlignment:StringAlignment.Center, displayDotsIfNeedEllipses:true, invertBottomLineOfDisplay:false, dotDotDot:false);
			BitmapDisplay.Send();
		}

		/// <summary>
		/// Called when the encoder label control's prepare data changes.
		/// </summary>
		/// <param name="sender">Ignored</param>
		/// <param name="args">Prepare event args for the encoder label</param>
		private void OnEncoderLabelPrepareChanged(object sender, PrepareEventArgs args)
		{
			// The flag gates OnEncoderLabelDisplayChanged. Any other validity also discards the
			// stored strings, so the band is redrawn blank.
			encoderLabelDataUnavailable = args.OutputValid == OutputValidity.DataUnavailable;
			if (!encoderLabelDataUnavailable)
			{
				encoderLabelStrings = null;
				DrawEncoderLabel();
			}
		}


		/// <summary>
		/// Called when the encoder label control has a new value to display.
		/// </summary>
		/// <param name="sender">Ignored</param>
		/// <param name="args">Value event args with the label text</param>
		private void OnEncoderLabelDisplayChanged(object sender, ValueEventArgs args)
		{
			if (encoderLabelDataUnavailable)
			{
				// Plain text becomes a one-item list and a string list is used as given. Any other
				// type clears the label and logs an error, so the band is still redrawn, blank.
				var textControlArgs = args as TextValueEventArgs;
				var stringListArgs = args as StringListValueEventArgs;
				if (textControlArgs != null)
				{
					encoderLabelStrings = new List<string> { textControlArgs.TxtValue };
				}
				else if (stringListArgs != null)
				{
					encoderLabelStrings = stringListArgs.StringListValue;
				}
				else
				{
					encoderLabelStrings = null;
					trace.TraceEvent(TraceEventType.Error, 0, "DisplayEncoderLabel can't display value of type {0}.", args.GetType());
				}
				DrawEncoderLabel();
			}
		}


		private void DrawEncoderLabel()
		{
			// With no strings the band is cleared; otherwise FindStringToFit picks from the
			// candidate list, given this band's position, size and font.
			var displayString = encoderLabelStrings != null ? FindStringToFit(encoderLabelStrings, encoderLabelX, encoderLabelY, encoderLabelWidth, encoderLabelHeight, encoderLabelFont) : string.Empty;

			// Labels are drawn inverted and centred both ways.
			BitmapDisplay.Bitmap.DrawString(displayString, encoderLabelX, encoderLabelY, encoderLabelWidth, encoderLabelHeight, encoderLabelFont, invertText:true, horizontalAlignment:StringAlignment.Center, verticalAlignment:StringAlignment.Center, displayDotsIfNeedEllipses:true, invertBottomLineOfDisplay:false, dotDotDot:false);
			BitmapDisplay.Send();
		}

		/// <summary>
		/// Called when the switch label control's prepare data changes.
		/// </summary>
		/// <param name="sender">Ignored</param>
		/// <param name="args">Prepare event args for the switch label</param>
		private void OnSwitchLabelPrepareChanged(object sender, PrepareEventArgs args)
		{
			// Follows the same pattern as the encoder label: this flag gates
			// OnSwitchLabelDisplayChanged, and any other validity discards the strings and blanks
			// the band.
			switchLabelDataUnavailable = args.OutputValid == OutputValidity.DataUnavailable;
			if (!switchLabelDataUnavailable)
			{
				switchLabelStrings = null;
				DrawSwitchLabel();
			}
		}


		/// <summary>
		/// Called when the switch label control has a new value to display.
		/// </summary>
		/// <param name="sender">Ignored</param>
		/// <param name="args">Value event args with the label text</param>
		private void OnSwitchLabelDisplayChanged(object sender, ValueEventArgs args)
		{
			if (switchLabelDataUnavailable)
			{
				// The conversion rules match the encoder label handler.
				var textControlArgs = args as TextValueEventArgs;
				var stringListArgs = args as StringListValueEventArgs;
				if (textControlArgs != null)
				{
					switchLabelStrings = new List<string> { textControlArgs.TxtValue };
				}
				else if (stringListArgs != null)
				{
					switchLabelStrings = stringListArgs.StringListValue;
				}
				else
				{
					switchLabelStrings = null;
					trace.TraceEvent(TraceEventType.Error, 0, "DisplaySwitchLabel can't display value of type {0}.", args.GetType());
				}
				DrawSwitchLabel();
			}
		}


		private void DrawSwitchLabel()
		{
			// Empty when no strings are held; otherwise the entry chosen by FindStringToFit for
			// the switch band.
			var displayString = switchLabelStrings != null ? FindStringToFit(switchLabelStrings, switchLabelX, switchLabelY, switchLabelWidth, switchLabelHeight, switchLabelFont) : string.Empty;

			BitmapDisplay.Bitmap.DrawString(displayString, switchLabelX, switchLabelY, switchLabelWidth, switchLabelHeight, switchLabelFont, invertText:true, horizontalAlignment:StringAlignment.Center, verticalAlignment:StringAlignment.Center, displayDotsIfNeedEllipses:true, invertBottomLineOfDisplay:false, dotDotDot:false);
			BitmapDisplay.Send();
		}
		#endregion
	}

#endregion
}
