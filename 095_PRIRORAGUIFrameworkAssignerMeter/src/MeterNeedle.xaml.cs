/*
 * Needle-style meter that rotates two needle transforms between a minimum and a maximum angle
 * according to a metered signal level. Setting SignalSourceInfo hands the first bar info to the
 * MeteredValue, resets it and redraws. One static 8 ms timer at Send priority calls Refresh for
 * every subscribed instance, which pulls a new value and recomputes the angle. Load, unload and
 * visibility handlers attach or detach Refresh, and container resizes move the needle pivot.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using PRIRORA.DisplayUtils;
using PRIRORA.DisplayUtils.Meters;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	/// <summary>
	/// Interaction logic for MeterNeedle.xaml
	/// </summary>
	public partial class MeterNeedle : MeterBarControl
	{
		/// <summary>
		/// Converted with ConvertDb10, set in the constructor.
		/// </summary>
		protected readonly MeteredValue m_signalLevel;

		/// <summary>
		/// The defaults of +45 and −45 give a 90 degree sweep.
		/// </summary>
		public static readonly DependencyProperty MeterTableMaxAngleProperty = DependencyProperty.Register(
			nameof(MeterTableMaxAngle),
			typeof(double),
			typeof(MeterNeedle),
			new PropertyMetadata(45.0)
		);

		public static readonly DependencyProperty MeterTableMinAngleProperty = DependencyProperty.Register(
			nameof(MeterTableMinAngle),
			typeof(double),
			typeof(MeterNeedle),
			new PropertyMetadata(-45.0)
		);

		/// <summary>
		/// The callback runs SplitAssembly on every new list, null included.
		/// </summary>
		public static readonly DependencyProperty SignalSourceInfoProperty = DependencyProperty.Register(
			nameof(SignalSourceInfo),
			typeof(List<MeterFormatConverter.SingleMeterBarInfo>),
			typeof(MeterNeedle),
			new PropertyMetadata(null, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				((MeterNeedle)d).SplitAssembly();
			})
		);

		public static readonly DependencyProperty NeedleBrushProperty = DependencyProperty.Register(
			nameof(NeedleBrush),
			typeof(Brush),
			typeof(MeterNeedle),
			new PropertyMetadata(Brushes.White)
		);

		/// <summary>
		/// Registered without metadata, so the default is the enum's default value.
		/// </summary>
		public static readonly DependencyProperty ScaleTypeProperty = DependencyProperty.Register(
			nameof(ScaleType),
			typeof(MeterDisplayType),
			typeof(MeterNeedle)
		);

		/// <summary>
		/// Shared by all instances; it stays null in design mode, which is why each handler checks
		/// for null.
		/// </summary>
		private static readonly DispatcherTimer s_refreshTimer;

		static MeterNeedle()
		{
			if (!ProcessUtil.IsInDesignMode)
			{
				// IsEnabled starts the timer at once, so it ticks even before any instance
				// subscribes.
				s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
				{
					Interval = TimeSpan.FromMilliseconds(8),
					IsEnabled = true,
				};
			}
		}

		public MeterNeedle()
		{
			InitializeComponent();

			m_signalLevel = new MeteredValue
			{
				ConversionMethod = MeteredValue.SlotValueConversionMethod.ConvertDb10,
			};

			Loaded += OnLoaded;
			Unloaded += OnUnloaded;
			IsVisibleChanged += OnIsVisibleChanged;
			NeedleContainer.SizeChanged += NeedleSizeChanged;

			// This reads MeterTableMinAngle at construction. A value set later only moves the
			// needles once UpdateAngle runs with a non-null MeterInfo.
			NeedleRotation.Angle = MeterTableMinAngle;
			TopNeedleRotation.Angle = MeterTableMinAngle;
		}

		public double MeterTableMaxAngle
		{
			get { return (double)GetValue(MeterTableMaxAngleProperty); }
			set { SetValue(MeterTableMaxAngleProperty, value); }
		}

		public double MeterTableMinAngle
		{
			get { return (double)GetValue(MeterTableMinAngleProperty); }
			set { SetValue(MeterTableMinAngleProperty, value); }
		}

		public List<MeterFormatConverter.SingleMeterBarInfo> SignalSourceInfo
		{
			get { return (List<MeterFormatConverter.SingleMeterBarInfo>)GetValue(SignalSourceInfoProperty); }
			set { SetValue(SignalSourceInfoProperty, value); }
		}

		public Brush NeedleBrush
		{
			get { return (Brush)GetValue(NeedleBrushProperty); }
			set { SetValue(NeedleBrushProperty, value); }
		}

		public MeterDisplayType ScaleType
		{
			get { return (MeterDisplayType)GetValue(ScaleTypeProperty); }
			set { SetValue(ScaleTypeProperty, value); }
		}

		private void NeedleSizeChanged(object sender, EventArgs e)
		{
			var containerHeight = NeedleContainer.ActualHeight;
			var containerWidth = NeedleContainer.ActualWidth;
			AdjustNeedleSize(containerHeight, containerWidth);
		}

		/// <summary>
		/// Puts both needles at the container centre, half the container tall, pivoting about their
		/// own base. For a 200×100 container the needles sit at (100, 50), are 50 tall and rotate
		/// about the point (0, 50).
		/// </summary>
		protected virtual void AdjustNeedleSize(double containerHeight, double containerWidth)
		{
			NeedleShadow.SetValue(Canvas.LeftProperty, containerWidth / 2);
			NeedleShadow.SetValue(Canvas.TopProperty, containerHeight / 2);
			SmoothedNeedleShadow.SetValue(Canvas.LeftProperty, containerWidth / 2);
			SmoothedNeedleShadow.SetValue(Canvas.TopProperty, containerHeight / 2);

			SmoothedNeedleShadow.Height = NeedleShadow.Height = containerHeight / 2;
			TopNeedleRotation.CenterY = NeedleRotation.CenterY = containerHeight / 2;
			TopNeedleRotation.CenterX = NeedleRotation.CenterX = 0;
		}

		protected virtual void UpdateAngle()
		{
			// With no MeterInfo the needles keep whatever angle they last had.
			if (m_signalLevel.MeterInfo != null)
			{
				// Maps the meter fill onto the sweep. With a fill of 0.5 and the default angles,
				// −45 + 0.5 × 90 gives 0 degrees, which is upright.
				NeedleRotation.Angle = MeterTableMinAngle + MeterTableScale.GetMeterFill(m_signalLevel.Value, ScaleType) * (MeterTableMaxAngle - MeterTableMinAngle);
				TopNeedleRotation.Angle = MeterTableMinAngle + MeterTableScale.GetMeterFill(m_signalLevel.Value, ScaleType) * (MeterTableMaxAngle - MeterTableMinAngle);
			}
		}

		private void Refresh(object sender, EventArgs e)
		{
			// An instance that is subscribed but not visible skips the refresh work.
			if (IsVisible)
			{
				m_signalLevel.Refresh();
				UpdateAngle();
			}
		}

		private void SplitAssembly()
		{
			var barInfoList = SignalSourceInfo;
			// A null or empty list gives a null MeterInfo, so after the reset UpdateAngle leaves
			// the needles where they are.
			var barInfo = barInfoList != null && barInfoList.Count > 0 ? barInfoList[0] : null;

			m_signalLevel.MeterInfo = barInfo;
			m_signalLevel.Reset();
			UpdateAngle();
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			m_signalLevel.Refresh();
			UpdateAngle();

			if (s_refreshTimer != null)
			{
				// Removing before adding keeps at most one subscription when Loaded fires more
				// than once.
				s_refreshTimer.Tick -= Refresh;
				s_refreshTimer.Tick += Refresh;
			}
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			if (s_refreshTimer != null)
			{
				s_refreshTimer.Tick -= Refresh;
			}
		}

		private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (s_refreshTimer != null)
			{
				// Every visibility change detaches first and re-attaches only while visible, so
				// hidden needles stop receiving ticks.
				s_refreshTimer.Tick -= Refresh;
				if (IsVisible)
				{
					s_refreshTimer.Tick += Refresh;
				}
			}
		}
	}
}
