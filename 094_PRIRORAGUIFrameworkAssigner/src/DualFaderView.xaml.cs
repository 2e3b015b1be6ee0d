/*
 * Turns mouse drags, one-finger touch drags and two-finger pinches on a templated fader into new
 * control positions, and computes layout values from the inner Slider. The slider registers itself
 * on Loaded. From then on, CopyOptions recomputes RepeaterWidth and RightThumbMargin whenever the
 * slider's value or size changes, or IsCenteredFader changes. Each gesture records the slider
 * value and a starting X coordinate when it begins. Every later move turns the pixel distance from
 * that start into a value change in InvokeSliderAdjusted, which writes the result to the view
 * model in DataContext rather than to the slider.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
	public partial class DualFaderView : IComponentConnector, IStyleConnector
	{
		/// <summary>
		/// Null until the inner slider's Loaded event; handlers that read it do nothing while it is
		/// null.
		/// </summary>
		private Slider m_actualSlider;
		/// <summary>
		/// Looked up from the slider template by CopyOptions and cached once found; a failed lookup
		/// is retried on the next call.
		/// </summary>
		private Track m_track;
		/// <summary>
		/// Slider value when the current gesture began; every move adds its offset to this
		/// baseline, so each delta is measured from the gesture start, not from the previous move.
		/// </summary>
		private double _value;
		/// <summary>
		/// X of the left-thumb touch press, relative to the slider.
		/// </summary>
		private double _leftTouchPosition;
		/// <summary>
		/// X of the right-thumb press, relative to the slider; shared by the touch and mouse paths.
		/// </summary>
		private double _mousePosition;
		private bool _isMouseDown;
		/// <summary>
		/// Horizontal distance between the first two contacts when a manipulation started.
		/// </summary>
		private double _touchDelta;
		/// <summary>
		/// Set while a thumb has touch; the mouse handlers ignore input meanwhile, so a touch does
		/// not also drive the mouse path.
		/// </summary>
		private bool _isTouchDown;
		/// <summary>
		/// Id of the touch device that last pressed a thumb, -1 before any touch; move events from
		/// other fingers are ignored.
		/// </summary>
		private int m_touchId = -1;
		public DualFaderView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Switching mode recomputes the layout at once through CopyOptions.
		/// </summary>
		public static readonly DependencyProperty IsCenteredFaderProperty = DependencyProperty.Register("IsCenteredFader", typeof(Boolean),
				typeof(DualFaderView), new PropertyMetadata(false, (sender, args) => ((DualFaderView)sender).CopyOptions()));
		public Boolean IsCenteredFader
		{
			get { return (Boolean)GetValue(IsCenteredFaderProperty); }
			set { SetValue(IsCenteredFaderProperty, value); }
		}

		public static readonly DependencyProperty FaderEnclosingGridBrushProperty =
			DependencyProperty.Register("FaderEnclosingGridBrush", typeof(Brush), typeof(DualFaderView), new PropertyMetadata(default(Brush)));

		public Brush FaderEnclosingGridBrush
		{
			get { return (Brush)GetValue(FaderEnclosingGridBrushProperty); }
			set { SetValue(FaderEnclosingGridBrushProperty, value); }
		}

		public static readonly DependencyProperty DisplayAutoLabelProperty = DependencyProperty.Register(
				"DisplayAutoLabel", typeof(bool), typeof(DualFaderView), new PropertyMetadata(true));

		public bool DisplayAutoLabel
		{
			get { return (bool)GetValue(DisplayAutoLabelProperty); }
			set { SetValue(DisplayAutoLabelProperty, value); }
		}

		public static readonly DependencyProperty DisplayLAndROnSlidersProperty =
			DependencyProperty.Register("DisplayLAndROnSliders", typeof(Boolean), typeof(DualFaderView), new PropertyMetadata(true));

		public Boolean DisplayLAndROnSliders
		{
			get { return (Boolean)GetValue(DisplayLAndROnSlidersProperty); }
			set { SetValue(DisplayLAndROnSlidersProperty, value); }
		}

		public static readonly DependencyProperty LeftEndstopLabelProperty = DependencyProperty.Register("LeftEndstopLabel", typeof(string),
				typeof(DualFaderView), new PropertyMetadata(string.Empty));

		public string LeftEndstopLabel
		{
			get { return (string)GetValue(LeftEndstopLabelProperty); }
			set { SetValue(LeftEndstopLabelProperty, value); }
		}

		public static readonly DependencyProperty RightEndstopLabelProperty = DependencyProperty.Register("RightEndstopLabel", typeof(string),
				typeof(DualFaderView), new PropertyMetadata(string.Empty));

		public string RightEndstopLabel
		{
			get { return (string)GetValue(RightEndstopLabelProperty); }
			set { SetValue(RightEndstopLabelProperty, value); }
		}

		public static readonly DependencyProperty FaderBackgroundBrushProperty = DependencyProperty.Register("FaderBackgroundBrush",
				typeof(Brush), typeof(DualFaderView), new PropertyMetadata(default(Brush)));

		public Brush FaderBackgroundBrush
		{
			get { return (Brush)GetValue(FaderBackgroundBrushProperty); }
			set { SetValue(FaderBackgroundBrushProperty, value); }
		}

		public static readonly DependencyProperty FaderBorderBrushProperty = DependencyProperty.Register("FaderBorderBrush", typeof(Brush),
				typeof(DualFaderView), new PropertyMetadata(default(Brush)));

		public Brush FaderBorderBrush
		{
			get { return (Brush)GetValue(FaderBorderBrushProperty); }
			set { SetValue(FaderBorderBrushProperty, value); }
		}

		public static readonly DependencyProperty FaderThumbBrushProperty = DependencyProperty.Register("FaderThumbBrush", typeof(Brush),
				typeof(DualFaderView), new PropertyMetadata(default(Brush)));

		public Brush FaderThumbBrush
		{
			get { return (Brush)GetValue(FaderThumbBrushProperty); }
			set { SetValue(FaderThumbBrushProperty, value); }
		}

		public static readonly DependencyProperty LeftRepeaterOverlayBrushProperty =
			DependencyProperty.Register("LeftRepeaterOverlayBrush", typeof(Brush), typeof(DualFaderView), new PropertyMetadata(default(Brush)));

		public Brush LeftRepeaterOverlayBrush
		{
			get { return (Brush)GetValue(LeftRepeaterOverlayBrushProperty); }
			set { SetValue(LeftRepeaterOverlayBrushProperty, value); }
		}

		public static readonly DependencyProperty RightRepeaterOverlayBrushProperty =
			DependencyProperty.Register("RightRepeaterOverlayBrush", typeof(Brush), typeof(DualFaderView), new PropertyMetadata(default(Brush)));

		public Brush RightRepeaterOverlayBrush
		{
			get { return (Brush)GetValue(RightRepeaterOverlayBrushProperty); }
			set { SetValue(RightRepeaterOverlayBrushProperty, value); }
		}

		/// <summary>
		/// Internal layout outputs written by CopyOptions; neither has a CLR property wrapper.
		/// </summary>
		internal static readonly DependencyProperty RepeaterWidthProperty = DependencyProperty.Register("RepeaterWidth", typeof(Double),
		typeof(DualFaderView), new UIPropertyMetadata(0.0));

		internal static readonly DependencyProperty RightThumbMarginProperty = DependencyProperty.Register("RightThumbMargin", typeof(Thickness),
		typeof(DualFaderView));

		private void ActualSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			CopyOptions();
		}

		private void ActualSlider_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			CopyOptions();
		}

		private void ActualSlider_Loaded(object sender, RoutedEventArgs e)
		{
			// Storing the slider here is what enables CopyOptions and every gesture handler.
			m_actualSlider = sender as Slider;
			CopyOptions();
		}

		private void CopyOptions()
		{
			var slider = m_actualSlider;
			if (slider == null) { return; }

			if (m_track == null)
			{
				m_track = (Track)slider.Template.FindName("PART_Track", slider);
			}

			double repeaterWidth;
			double thumbMargin;

			if (IsCenteredFader)
			{
				// Only the magnitude of Value counts here. With ActualWidth 235, range -10..10 and
				// Value 5, the repeater width is 5 × 100 / 20 = 25 and the margin is 5 × 200 / 40
				// + 100 = 125; Value -5 gives the same layout.
				repeaterWidth = Math.Abs(slider.Value);
				repeaterWidth = repeaterWidth * (ActualWidth / 2 - 17.5) / (slider.Maximum - slider.Minimum);
				thumbMargin = Math.Abs(slider.Value) * (ActualWidth - 35) / (2 * (slider.Maximum - slider.Minimum)) + (ActualWidth - 35) / 2;
			}
			else
			{
				// Distance from the range midpoint, scaled so half the range spans half the width
				// less 17.5. With width 235, range 0..10 and Value 7.5: (7.5 − 5) × 100 / 5 = 50,
				// and the margin is 7.5 × 200 / 10 = 150.
				repeaterWidth = Math.Abs(slider.Value - (slider.Maximum + slider.Minimum) / 2);
				repeaterWidth = repeaterWidth * (ActualWidth / 2 - 17.5) / ((slider.Maximum - slider.Minimum) / 2);
				thumbMargin = Math.Abs(slider.Value) * (ActualWidth - 35) / (slider.Maximum - slider.Minimum);

			}

			// The absolute values are never negative, so this only applies when the scale factor
			// is negative, for example when ActualWidth is under 35.
			if (repeaterWidth < 0)
			{
				repeaterWidth = 0;
			}

			SetValue(RepeaterWidthProperty, repeaterWidth);
			// Only the right side of the Thickness is set, so this places the thumb relative to
			// the right edge.
			SetValue(RightThumbMarginProperty, new Thickness(0, 0, thumbMargin, 0));
		}

		private void m_leftThumb_TouchDown(object sender, TouchEventArgs e)
		{
			var slider = m_actualSlider;
			if (slider != null)
			{
				_isTouchDown = true;
				_leftTouchPosition = e.GetTouchPoint(slider).Position.X;
				m_touchId = e.TouchDevice.Id;
				_value = slider.Value;

				var thumb = (Thumb)sender;
				// Capture keeps move and up events coming to this thumb even after the finger
				// slides off it.
				thumb.CaptureTouch(e.TouchDevice);

				e.Handled = true;
			}
		}

		private void m_leftThumb_TouchMove(object sender, TouchEventArgs e)
		{
			if (e.TouchDevice.Id == m_touchId)
			{
				var slider = m_actualSlider;
				if (slider != null)
				{
					// On the left thumb, moving right gives a positive delta.
					var delta = e.GetTouchPoint(slider).Position.X - _leftTouchPosition;

					InvokeSliderAdjusted(delta);

					e.Handled = true;
				}
			}
		}

		private void m_leftThumb_TouchUp(object sender, TouchEventArgs e)
		{
			// Clearing the flag lets the mouse handlers accept input again.
			_isTouchDown = false;

			var thumb = (Thumb)sender;
			thumb.ReleaseAllTouchCaptures();
		}

		private void m_rightThumb_TouchDown(object sender, TouchEventArgs e)
		{
			var slider = m_actualSlider;
			if (slider != null)
			{
				_isTouchDown = true;
				_mousePosition = e.GetTouchPoint(slider).Position.X;
				m_touchId = e.TouchDevice.Id;
				_value = slider.Value;

				var thumb = (Thumb)sender;
				thumb.CaptureTouch(e.TouchDevice);

				e.Handled = true;
			}
		}

		private void m_rightThumb_TouchMove(object sender, TouchEventArgs e)
		{
			if (e.TouchDevice.Id == m_touchId)
			{
				var slider = m_actualSlider;
				if (slider != null)
				{
					// Reversed from the left thumb: moving left gives a positive delta, so a 30 px
					// move to the left here has the same effect as 30 px to the right on the left
					// thumb.
					var delta = _mousePosition - e.GetTouchPoint(slider).Position.X;

					InvokeSliderAdjusted(delta);

					e.Handled = true;
				}
			}

		}

		private void m_rightThumb_TouchUp(object sender, TouchEventArgs e)
		{
			_isTouchDown = false;
			var thumb = (Thumb)sender;
			thumb.ReleaseAllTouchCaptures();
		}

		/// <summary>
		/// Only the right thumb has a mouse path. It mirrors the right-thumb touch path and stores
		/// its start in the same field.
		/// </summary>
		private void m_rightThumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (_isTouchDown)
			{
				return;
			}

			var slider = m_actualSlider;
			if (slider != null)
			{
				_mousePosition = e.GetPosition(slider).X;
				_isMouseDown = true;
				_value = slider.Value;
				// Mouse capture keeps MouseMove arriving while the pointer is dragged off the
				// thumb.
				Mouse.Capture((Thumb)sender);
			}
		}

		private void m_rightThumb_MouseMove(object sender, MouseEventArgs e)
		{
			if (_isTouchDown)
			{
				return;
			}

			// Moves without a preceding press on the thumb are ignored.
			if (_isMouseDown)
			{
				var slider = m_actualSlider;
				if (slider != null)
				{
					var realativePositionDelta = (_mousePosition - e.GetPosition(slider).X);
					InvokeSliderAdjusted(realativePositionDelta);
				}
			}
		}

		private void m_rightThumb_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (_isTouchDown)
			{
				return;
			}

			_isMouseDown = false;
			Mouse.Capture(null);
		}

		private void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
		{
			// Turned off so one contact does not carry out a manipulation; one-finger drags stay
			// with the thumb touch handlers.
			e.IsSingleTouchEnabled = false;
		}

		private void OnManipulationStarted(object sender, ManipulationStartedEventArgs e)
		{
			var slider = m_actualSlider;
			if (slider != null)
			{
				_value = slider.Value;

				if (e.Manipulators.Count() >= 2)
				{
					slider.Focus();

					// The spread of the first two contacts becomes the baseline that
					// OnManipulationDelta subtracts.
					_touchDelta = Math.Abs(e.Manipulators.ElementAt(0).GetPosition(slider).X - e.Manipulators.ElementAt(1).GetPosition(slider).X);
				}
			}
		}

		private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
		{
			if (e.Manipulators.Count() >= 2)
			{
				var slider = m_actualSlider;
				if (slider != null)
				{
					var delta = Math.Abs(e.Manipulators.ElementAt(0).GetPosition(slider).X - e.Manipulators.ElementAt(1).GetPosition(slider).X);
					// Widening the fingers gives a positive delta and narrowing them a negative
					// one.
					delta -= _touchDelta;

					// In non-centred mode the direction depends on where the gesture started. With
					// range 0..10 and a start value of 7, 7 > 5, so widening the fingers by 20 px
					// becomes -20 and lowers the value.
					if (!IsCenteredFader)
					{
						if (_value > (slider.Maximum - slider.Minimum) / 2)
						{
							delta = -delta;
						}
					}

					InvokeSliderAdjusted(delta);
				}
			}
		}

		private void InvokeSliderAdjusted(double cursorDelta)
		{
			// Without a SelectableRealAssignerControlData context, gestures have no effect.
			var context = (DataContext as SelectableRealAssignerControlData);
			if (context == null) return;

			var slider = m_actualSlider;
			if (slider != null)
			{
				// translate delta from mouse space to slider value-range space
				var valueDelta = (slider.Maximum - slider.Minimum) * cursorDelta / (m_track.ActualWidth - 35);
				// With range 0..10, a track 235 wide and a 50 px delta, valueDelta is 10 × 50 /
				// 200 = 2.5, so a start value of 4 becomes 6.5. No range limit is applied here.
				var value = _value + valueDelta;

				// The slider's own Value is not set here; only the view model's ControlPosition is
				// written.
				context.RealValueViewModel.Value.ControlPosition = value;
			}
		}
	}
}
