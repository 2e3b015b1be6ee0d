/*
 * Animates a vertical true-peak bar with a peak-hold line and a target line. Two
 * MeteredSignalLevel objects track the signal and the held peak, each taking the first entry of
 * its source list. One static DispatcherTimer is shared by all instances, and its ticks call
 * Refresh, which advances both levels and then resizes the fill, the hold line and the overload
 * flags. An instance is subscribed to the timer only while loaded and visible, and it always
 * unsubscribes before subscribing so it is never registered twice. AttackRate and ReleaseRate
 * become per-tick dB deltas on the signal meter only.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	///<summary>
	///TruePeakMeterBar.xaml 的交互逻辑
	///</summary>
	public partial class TruePeakMeterBar : MeterBarControl
	{
		private const MeterSlotsLib.MeterDisplayType _ScaleType = MeterSlotsLib.MeterDisplayType.TruePeak;
		/// <summary>
		/// Levels start 3 dB below the lowest scale value, so a bar reads below the scale until
		/// real data arrives.
		/// </summary>
		private static readonly double _s_initValueDb = MeterSlotsLib.MeterTableScale.MinScaleVal(_ScaleType) - 3.0;
		/// <summary>
		/// A held peak above the top of the true-peak scale sets IsOverloaded.
		/// </summary>
		private static readonly double _s_overloadLevelDb = MeterSlotsLib.MeterTableScale.MaxScaleVal(_ScaleType);
		/// <summary>
		/// The timer is shared by every instance and stays null in design mode, which is why each
		/// use checks it for null.
		/// </summary>
		private static readonly DispatcherTimer _s_refreshTimer;

		static TruePeakMeterBar()
		{
			if (!UtilsLib.Platform.ProcessUtil.IsInDesignMode)
			{
				// The timer runs at Send priority with the interval from MeterSettings. It is
				// enabled from creation, and instances only add or remove their Tick handlers.
				_s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
				{
					Interval = TimeSpan.FromMilliseconds(MeterSlotsLib.MeterSettings.MeterUpdateMs),
					IsEnabled = true
				};
			}
		}
		public static readonly DependencyProperty LabelTextStyleProperty =
			DependencyProperty.Register(nameof(LabelTextStyle), typeof(Style), typeof(TruePeakMeterBar),
				new PropertyMetadata(null));

		public static readonly DependencyProperty LabelTextProperty =
			DependencyProperty.Register(nameof(LabelText), typeof(string), typeof(TruePeakMeterBar),
				new PropertyMetadata(string.Empty));

		public static readonly DependencyProperty BrushOverTargetProperty =
			DependencyProperty.Register(nameof(BrushOverTarget), typeof(Brush), typeof(TruePeakMeterBar),
				new PropertyMetadata(Brushes.White));

		public static readonly DependencyProperty BrushUnderTargetProperty =
			DependencyProperty.Register(nameof(BrushUnderTarget), typeof(Brush), typeof(TruePeakMeterBar),
				new PropertyMetadata(Brushes.White));

		public static readonly DependencyProperty PeakHoldLineHeightProperty =
			DependencyProperty.Register(nameof(PeakHoldLineHeight), typeof(double),
				typeof(TruePeakMeterBar), new PropertyMetadata(1.0));

		public static readonly DependencyProperty PeakHoldIsOverTargetProperty =
			DependencyProperty.Register(nameof(PeakHoldIsOverTarget), typeof(bool),
				typeof(TruePeakMeterBar), new PropertyMetadata(false));

		public static readonly DependencyProperty IsOverloadedProperty =
			DependencyProperty.Register(nameof(IsOverloaded), typeof(bool), typeof(TruePeakMeterBar),
				new PropertyMetadata(false));

		public static readonly DependencyProperty SignalSourceInfoProperty =
			DependencyProperty.Register(nameof(SignalSourceInfo),
				typeof(List<DisplayUtils.MeterFormatConverter.SingleMeterBarInfo>), typeof(TruePeakMeterBar),
				new PropertyMetadata(null, static (sender, _) =>
				{
					((TruePeakMeterBar)sender).OnSignalSourcePropertyChanged();
				}));

		public static readonly DependencyProperty PeakHoldSourceInfoProperty =
			DependencyProperty.Register(nameof(PeakHoldSourceInfo),
				typeof(List<DisplayUtils.MeterFormatConverter.SingleMeterBarInfo>), typeof(TruePeakMeterBar),
				new PropertyMetadata(null, static (sender, _) =>
				{
					((TruePeakMeterBar)sender).OnPeakHoldSourcePropertyChanged();
				}));

		public static readonly DependencyProperty AttackRateProperty =
			DependencyProperty.Register(nameof(AttackRate), typeof(double), typeof(TruePeakMeterBar),
				new PropertyMetadata(0.0, static (sender, _) =>
				{
					((TruePeakMeterBar)sender).OnAttackRatePropertyChanged();
				}));

		public static readonly DependencyProperty ReleaseRateProperty =
			DependencyProperty.Register(nameof(ReleaseRate), typeof(double), typeof(TruePeakMeterBar),
				new PropertyMetadata(100.0, static (sender, _) =>
				{
					((TruePeakMeterBar)sender).OnReleaseRatePropertyChanged();
				}));

		public static readonly DependencyProperty TargetValueDbProperty =
			DependencyProperty.Register(nameof(TargetValueDb), typeof(double), typeof(TruePeakMeterBar),
				new PropertyMetadata(0.0, static (sender, _) =>
				{
					((TruePeakMeterBar)sender).OnTargetValueDbPropertyChanged();
				}));

		public static readonly DependencyProperty MeterBarWidthProperty =
			DependencyProperty.Register(nameof(MeterBarWidth), typeof(double), typeof(TruePeakMeterBar),
				new PropertyMetadata(0.0, static (sender, _) =>
				{
					((TruePeakMeterBar)sender).OnMeterBarWidthPropertyChanged();
				}));

		private readonly MeterSlotsLib.MeteredSignalLevel _signalMeter =
			new MeterSlotsLib.MeteredSignalLevel(_s_initValueDb);
		/// <summary>
		/// The hold meter's attack and release deltas are fixed from rates of zero and do not
		/// follow AttackRate or ReleaseRate.
		/// </summary>
		private readonly MeterSlotsLib.MeteredSignalLevel _peakHoldMeter =
			new MeterSlotsLib.MeteredSignalLevel(_s_initValueDb) {
				AttackDeltaDb = MeterSlotsLib.MeterSettings.RateToDelta(0.0, true),
				ReleaseDeltaDb = MeterSlotsLib.MeterSettings.RateToDelta(0.0, false)
			};
		private Thickness _peakHoldThickness = new Thickness(0.0);

		public TruePeakMeterBar()
		{
			this._signalMeter.SetMeterDisplayType(_ScaleType);
			this._peakHoldMeter.SetMeterDisplayType(_ScaleType);

			// WPF does not raise change callbacks for default values, so the rate handlers are
			// called here to apply the defaults of 0 and 100.
			this.OnAttackRatePropertyChanged();
			this.OnReleaseRatePropertyChanged();

			this.Loaded += this.OnLoaded;
			this.Unloaded += this.OnUnloaded;
			this.IsVisibleChanged += this.OnIsVisibleChanged;
			this.InitializeComponent();
			// UpdateTargetLine runs after InitializeComponent because it needs xTargetLine. The
			// row height is still 0 at this point, so OnRenderSizeChanged sets the real line
			// height later.
			this.UpdateTargetLine();
		}

		public Style LabelTextStyle
		{
			get => (Style)this.GetValue(LabelTextStyleProperty);
			set => this.SetValue(LabelTextStyleProperty, value);
		}

		public string LabelText
		{
			get => (string)this.GetValue(LabelTextProperty);
			set => this.SetValue(LabelTextProperty, value);
		}

		public Brush BrushOverTarget
		{
			get => (Brush)this.GetValue(BrushOverTargetProperty);
			set => this.SetValue(BrushOverTargetProperty, value);
		}

		public Brush BrushUnderTarget
		{
			get => (Brush)this.GetValue(BrushUnderTargetProperty);
			set => this.SetValue(BrushUnderTargetProperty, value);
		}

		public double PeakHoldLineHeight
		{
			get => (double)this.GetValue(PeakHoldLineHeightProperty);
			set => this.SetValue(PeakHoldLineHeightProperty, value);
		}

		public bool PeakHoldIsOverTarget
		{
			get => (bool)this.GetValue(PeakHoldIsOverTargetProperty);
			set => this.SetValue(PeakHoldIsOverTargetProperty, value);
		}

		public bool IsOverloaded
		{
			get => (bool)this.GetValue(IsOverloadedProperty);
			set => this.SetValue(IsOverloadedProperty, value);
		}

		public List<DisplayUtils.MeterFormatConverter.SingleMeterBarInfo> SignalSourceInfo
		{
			get => (List<DisplayUtils.MeterFormatConverter.SingleMeterBarInfo>)this.GetValue(SignalSourceInfoProperty);
			set => this.SetValue(SignalSourceInfoProperty, value);
		}

		public List<DisplayUtils.MeterFormatConverter.SingleMeterBarInfo> PeakHoldSourceInfo
		{
			get => (List<DisplayUtils.MeterFormatConverter.SingleMeterBarInfo>)this.GetValue(PeakHoldSourceInfoProperty);
			set => this.SetValue(PeakHoldSourceInfoProperty, value);
		}

		public double AttackRate
		{
			get => (double)this.GetValue(AttackRateProperty);
			set => this.SetValue(AttackRateProperty, value);
		}

		public double ReleaseRate
		{
			get => (double)this.GetValue(ReleaseRateProperty);
			set => this.SetValue(ReleaseRateProperty, value);
		}

		public double TargetValueDb
		{
			get => (double)this.GetValue(TargetValueDbProperty);
			set => this.SetValue(TargetValueDbProperty, value);
		}

		public double MeterBarWidth
		{
			get => (double)this.GetValue(MeterBarWidthProperty);
			set => this.SetValue(MeterBarWidthProperty, value);
		}

		private void OnSignalSourcePropertyChanged()
		{
			var info = this.SignalSourceInfo;
			// Only the first entry is used; a null or empty list gives null info and an empty
			// label.
			var meterInfo = info != null && info.Count > 0 ? info[0] : null;

			this.LabelText = meterInfo == null ? string.Empty : meterInfo.Label;
			this._signalMeter.MeterInfo = meterInfo;
			// Reset drops any level carried over from the previous source before the bar is
			// redrawn.
			this._signalMeter.Reset();
			this.ResizeMeterFills();
		}

		private void OnPeakHoldSourcePropertyChanged()
		{
			var info = this.PeakHoldSourceInfo;
			var meterInfo = info != null && info.Count > 0 ? info[0] : null;

			this._peakHoldMeter.MeterInfo = meterInfo;
			this._peakHoldMeter.Reset();
			this.ResizeMeterFills();
		}

		private void OnAttackRatePropertyChanged() =>
			this._signalMeter.AttackDeltaDb = MeterSlotsLib.MeterSettings.RateToDelta(this.AttackRate, true);

		private void OnReleaseRatePropertyChanged() =>
			this._signalMeter.ReleaseDeltaDb = MeterSlotsLib.MeterSettings.RateToDelta(this.ReleaseRate, false);

		private void OnTargetValueDbPropertyChanged()
		{
			this.UpdateTargetLine();
			this.ResizeMeterFills();
		}

		private void OnMeterBarWidthPropertyChanged() => this.ResizeMeterFills();

		/// <summary>
		/// The result is rounded down to whole pixels; a proportion of 0.5 on a row 201 high gives
		/// 100.
		/// </summary>
		private double MeterFillHeight(double fillProportion) =>
			Math.Floor(fillProportion * this.xMeterRowBase.ActualHeight);

		private void UpdateTargetLine()
		{
			this.xTargetLine.Height = new GridLength(
				this.MeterFillHeight(MeterSlotsLib.MeterTableScale.GetMeterFill(this.TargetValueDb,
					MeterSlotsLib.MeterDisplayType.TruePeak)));
		}

		private void ResizeMeterFills()
		{
			// A width of zero or less leaves the bar's current width unchanged.
			if (this.MeterBarWidth > 0.0)
			{
				this.MeterBarControl.Width = this.MeterBarWidth;
			}

			// The fill height is clamped to between 0 and the row height.
			this.xSignalMeterFill.Height = UtilsLib.Ranges.RangeLimitHelper.RangeLimit(
				this.MeterFillHeight(this._signalMeter.SignalMeterFillProportion), 0.0, this.xMeterRowBase.ActualHeight);

			// The bottom margin is the hold fill height minus the line height, so the top of the
			// line sits at the hold level. For a row of 200, a proportion of 0.5 and a line of 1,
			// this gives 100 - 1 = 99.
			this._peakHoldThickness.Bottom =
				this.MeterFillHeight(this._peakHoldMeter.SignalMeterFillProportion) - this.PeakHoldLineHeight;
			var activeMeterHeight = Math.Floor(this.xMeterRowBase.ActualHeight);
			if (this._peakHoldThickness.Bottom < 0.0)
			{
				this._peakHoldThickness.Bottom = 0.0;
			}
			// A margin at or past the top of the row hides the line and resets the margin to 0.
			if (this._peakHoldThickness.Bottom >= activeMeterHeight)
			{
				this.xPeakHold.Height = 0.0;
				this._peakHoldThickness.Bottom = 0.0;
			}
			else if (this._peakHoldThickness.Bottom >= activeMeterHeight - this.PeakHoldLineHeight)
			{
				this.xPeakHold.Height = this.PeakHoldLineHeight - (activeMeterHeight - this._peakHoldThickness.Bottom);
			}
			else if (!this.xPeakHold.Height.Equals(this.PeakHoldLineHeight))
			{
				this.xPeakHold.Height = this.PeakHoldLineHeight;
			}

			this.xPeakHold.Margin = this._peakHoldThickness;

			// Both flags compare the held peak's decibel level, not the live signal.
			this.PeakHoldIsOverTarget = this._peakHoldMeter.SignalLevelDecibels > this.TargetValueDb;
			this.IsOverloaded = this._peakHoldMeter.SignalLevelDecibels > _s_overloadLevelDb;
		}

		private void Refresh(object sender, EventArgs e)
		{
			// Invisible instances skip the work even though the timer keeps ticking.
			if (this.IsVisible)
			{
				this._signalMeter.Refresh();
				this._peakHoldMeter.Refresh();
				this.ResizeMeterFills();
			}
		}

		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			// The target line's height depends on the row height, so it is recomputed on every
			// size change.
			this.UpdateTargetLine();
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// The levels are refreshed once on load so the bar is correct before the first timer
			// tick.
			this._signalMeter.Refresh();
			this._peakHoldMeter.Refresh();
			this.ResizeMeterFills();

			if (_s_refreshTimer != null)
			{
				// The handler is removed before it is added, so repeated Loaded events leave a
				// single subscription.
				_s_refreshTimer.Tick -= this.Refresh;
				_s_refreshTimer.Tick += this.Refresh;
			}
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			if (_s_refreshTimer != null)
			{
				_s_refreshTimer.Tick -= this.Refresh;
			}
		}

		private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (_s_refreshTimer != null)
			{
				// The handler is always removed first and added back only if the control is
				// visible, so toggling visibility cannot stack handlers.
				_s_refreshTimer.Tick -= this.Refresh;
				if (this.IsVisible)
				{
					_s_refreshTimer.Tick += this.Refresh;
				}
			}
		}
	}
}
