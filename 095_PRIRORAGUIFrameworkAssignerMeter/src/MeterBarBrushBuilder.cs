/*
 * Base class for builders that turn three colours into a frozen linear gradient brush for meter
 * bars. A change to display type, orientation or colours calls the subclass UpdateBrush, and
 * GetBarBrush builds the brush lazily on first use. Subclasses work out breakpoints and call
 * CreateBrushFromBreakPoints, which stores the result in m_curBrush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using PRIRORA.MeterSlotsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	public abstract class MeterBarBrushBuilder
	{
		protected MeterDisplayType m_meterDisplayType;
		protected Orientation m_orientation;

		protected Brush m_curBrush;
		protected Color m_warningColor;
		protected Color m_cautionColor;
		protected Color m_stableColor;

		protected MeterBarBrushBuilder(MeterDisplayType type, Orientation orientation = Orientation.Vertical)
		{
			m_meterDisplayType = type;
			m_orientation = orientation;
		}

		public void SetDisplayType(MeterDisplayType type)
		{
			m_meterDisplayType = type;
			UpdateBrush();
		}

		public void SetOrientation(Orientation orientation)
		{
			m_orientation = orientation;
			UpdateBrush();
		}

		public void UpdateBrushColors(Color warningColor, Color cautionColor, Color stableColor)
		{
			m_warningColor = warningColor;
			m_cautionColor = cautionColor;
			m_stableColor = stableColor;

			UpdateBrush();
		}

		public Brush GetBarBrush()
		{
			// m_curBrush is null until some UpdateBrush call has run, so the first read builds the
			// brush.
			if (m_curBrush == null)
			{
				UpdateBrush();
			}

			return m_curBrush;
		}

		protected abstract void UpdateBrush();

		protected abstract void CallBrushChanged();

		/// <summary>
		/// Breakpoints are fractions of the bar length. With warningBp 0.9 and cautionBp 0.7,
		/// warningLen is 0.1, cautionLen is 1 − 0.1 − 0.7 = 0.2 and stableLen is 0.7. The warning
		/// colour then covers 0 to 0.1, caution 0.1 to 0.3 and stable 0.3 to 1.0. Disabling a band
		/// gives it zero length, and the stable band takes up the rest.
		/// </summary>
		protected void CreateBrushFromBreakPoints(double warningBp, double cautionBp, bool warningDisabled, bool cautionDisabled, bool reverse)
		{
			var warningLen = warningDisabled ? 0.0 : (1.0 - warningBp);
			var cautionLen = cautionDisabled ? 0.0 : (1.0 - warningLen - cautionBp);
			var stableLen = 1.0 - warningLen - cautionLen;

			var stops = new GradientStopCollection();
			var pos = 0.0;

			// Each band adds two stops of the same colour, at its start and its end, so colours
			// change with hard edges rather than blending.
			if (!warningDisabled)
			{
				stops.Add(new GradientStop(m_warningColor, pos));
				pos += warningLen;
				stops.Add(new GradientStop(m_warningColor, pos));
			}

			if (!cautionDisabled)
			{
				stops.Add(new GradientStop(m_cautionColor, pos));
				pos += cautionLen;
				stops.Add(new GradientStop(m_cautionColor, pos));
			}

			stops.Add(new GradientStop(m_stableColor, pos));
			pos += stableLen;
			stops.Add(new GradientStop(m_stableColor, pos));

			Point startPoint, endPoint;
			// Points are relative to the bounding box. A vertical bar starts at the top, so
			// warning sits at the top, and reverse puts it at the bottom; a horizontal bar starts
			// at the right, and reverse starts at the left.
			if (m_orientation == Orientation.Vertical)
			{
				if (reverse)
				{
					startPoint = new Point(0, 1);
					endPoint = new Point(0, 0);
				}
				else
				{
					startPoint = new Point(0, 0);
					endPoint = new Point(0, 1);
				}
			}
			else
			{
				if (reverse)
				{
					startPoint = new Point(0, 0);
					endPoint = new Point(1, 0);
				}
				else
				{
					startPoint = new Point(1, 0);
					endPoint = new Point(0, 0);
				}
			}

			var brush = new LinearGradientBrush(stops)
			{
				StartPoint = startPoint,
				EndPoint = endPoint,
			};

			// The frozen copy cannot be changed afterwards and can be used from threads other than
			// the one that built it.
			m_curBrush = brush.GetAsFrozen() as Brush;
		}
	}
}
