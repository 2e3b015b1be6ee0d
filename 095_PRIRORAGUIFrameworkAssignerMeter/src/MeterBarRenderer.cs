/*
 * Draws a meter bar by hand in OnRender. It fills the control's stored size with the background
 * brush, then paints a mask rectangle over the part of the bar beyond the current level. Callers
 * on any thread push the level, size and brushes through the update methods. Most of these marshal
 * onto the control's dispatcher, store the value and invalidate, so the next render uses it.
 * Exceptions inside an update are traced rather than thrown. GetBarLevelRect shrinks the mask by
 * the level, in pixels, along the draw direction.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using JetBrains.Annotations;
using PRIRORA.Severity;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	public class MeterBarRenderer : Control, IHandlesMeterBarUpdates
	{
		private static readonly SeverityTraceSource trace = new SeverityTraceSource("MeterBarRenderer");
		private static readonly Brush defaultForeground = Brushes.Black;

		/// <summary>
		/// These four fields are read only by OnRender. They change only through the update
		/// methods, each of which ends with InvalidateVisual.
		/// </summary>
		private MaskDrawDirection orientation;
		private Brush barTopLevelBrush;
		private Size controlSize;
		/// <summary>
		/// The level is measured in pixels along the draw direction and is subtracted from the
		/// control's length to size the mask.
		/// </summary>
		private double barLevel;

		public MeterBarRenderer(MaskDrawDirection direction)
		{
			orientation = direction;

			barTopLevelBrush = defaultForeground;
			// Both brushes start as black, so the bar renders black until real brushes are
			// supplied.
			Background = defaultForeground;

			RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
		}


		//IHandlesMeterBarUpdates implementations

		[UsedImplicitly]
		public void UpdateMeterBarLevel(double newlevel)
		{
			// When called from another thread, the call is queued on the control's dispatcher and
			// returns at once. The value is applied later.
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.BeginInvoke(() => UpdateMeterBarLevel(newlevel));
				return;
			}

			try
			{
				barLevel = newlevel;
				InvalidateVisual();
			}
			catch (Exception exception)
			{
				trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(UpdateMeterBarLevel)}: threw {exception}");
			}
		}

		[UsedImplicitly]
		public void UpdateDrawDirection([NotNull] MaskDrawDirection direction)
		{
			// This method does not marshal to the dispatcher, unlike the others. InvalidateVisual
			// needs the control's thread, so callers must already be on it.
			orientation = direction;
			InvalidateVisual();
		}

		public void UpdateMeterBarDimensions(double width, double height)
		{
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.BeginInvoke(() => UpdateMeterBarDimensions(width, height));
				return;
			}

			try
			{
				// A negative width or height is ignored, and the previous size is kept.
				if (width >= 0 && height >= 0)
				{
					var newSize = new Size(width, height);
					controlSize = newSize;
					InvalidateVisual();
				}
			}
			catch (Exception exception)
			{
				trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(UpdateMeterBarDimensions)}: threw {exception}");
			}
		}

		public void UpdateBarMaskBrush(Brush maskBrush)
		{
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.BeginInvoke(() => UpdateBarMaskBrush(maskBrush));
				return;
			}

			try
			{
				// When the brush is not frozen, a frozen copy is stored instead, so later changes
				// to the caller's brush do not reach the drawn bar. A null brush throws here, and
				// the exception is traced.
				if (!maskBrush.IsFrozen)
				{
					maskBrush = (Brush)maskBrush.GetAsFrozen();
				}


				barTopLevelBrush = maskBrush;
				InvalidateVisual();
			}
			catch (Exception exception)
			{
				trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(UpdateBarMaskBrush)}: threw {exception}");
			}
		}

		public void UpdateBarBgndBrush(Brush newBrush)
		{
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.BeginInvoke(() => UpdateBarBgndBrush(newBrush));
				return;
			}

			try
			{
				if (!newBrush.IsFrozen)
				{
					newBrush = (Brush)newBrush.GetAsFrozen();
				}

				// The bar background uses the control's own Background property, so setting it
				// also replaces that inherited value.
				Background = newBrush;
				InvalidateVisual();
			}
			catch (Exception exception)
			{
				trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(UpdateBarMaskBrush)}: threw {exception}");
			}
		}


		protected override void OnRender(DrawingContext dc)
		{
			// This fills the stored controlSize, not the laid-out size. Until
			// UpdateMeterBarDimensions runs, the size is 0 by 0 and nothing visible is drawn.
			dc.DrawRectangle(Background, null, new Rect(controlSize));                      // Background the whole control
			dc.DrawRectangle(barTopLevelBrush, null, GetBarLevelRect());                // draw the bar patch
		}

		private Rect GetBarLevelRect()
		{
			var barSize = new Size(controlSize.Width, controlSize.Height);

			// Horizontal directions shorten the width and the others shorten the height. The
			// result is clamped at 0, so a level larger than the control hides the mask.
			if (orientation == MaskDrawDirection.LeftToRight || orientation == MaskDrawDirection.RightToLeft)
			{
				double barWidth = barSize.Width - barLevel;
				barSize.Width = barWidth >= 0 ? barWidth : 0.0;
			}
			else
			{
				double barHeight = barSize.Height - barLevel;
				barSize.Height = barHeight >= 0 ? barHeight : 0.0;
			}

			// The mask is anchored at the origin except for RightToLeft and BottomToTop, where it
			// ends at the far edge. For example, with width 100, level 30 and RightToLeft, the
			// mask is 70 wide starting at x=30.
			double barYPosition = (orientation == MaskDrawDirection.BottomToTop) ? controlSize.Height - barSize.Height : 0.0;
			double barXPosition = (orientation == MaskDrawDirection.RightToLeft) ? controlSize.Width - barSize.Width : 0.0;

			return new Rect(new Point(barXPosition, barYPosition), barSize);
		}
	}
}
