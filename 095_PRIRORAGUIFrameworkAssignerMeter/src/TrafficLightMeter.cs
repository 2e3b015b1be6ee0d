/*
 * Shows a gate meter as a traffic light by passing its settings to one
 * TrafficLightMeterVisualHostInterface, which owns the drawn bar visuals. The style picks the
 * level object the controller uses, and the first entry of SingleMeterBars supplies the bar.
 * Orientation, meter-in, brushes and size are forwarded as they change. The control collapses
 * itself when it has no style or no bar, and the controller refreshes only while the control is
 * both loaded and visible.
 */
using System.Windows;
using System.Windows.Media;
using PRIRORA.GUIFramework.Assigner.Meters.MeterVisuals;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	/// <summary>
	/// TrafficLightMeter.xaml 的交互逻辑
	/// </summary>
	public partial class TrafficLightMeter : MeterView
	{
		MeterSlotsLib.GateTrafficLightMeterStyle? _type = null;
		public MeterSlotsLib.GateTrafficLightMeterStyle? TrafficLightStyle
		{
			get
			{
				return this._type;
			}
			set
			{
				if (this._type != value)
				{
					this._type = value;

					// A null style, or one that matches neither case below, leaves level null, and
					// that null is still passed to the controller.
					MeterSlotsLib.IMeteredGateTrafficLightLevel level = null;
					if (this._type is not null)
					{
						if (this._type.Equals(MeterSlotsLib.GateTrafficLightMeterStyle.Drawmer))
						{
							level = new MeterSlotsLib.MeteredDrawmerGateTrafficLightLevel();
						}
						else if (this._type.Equals(MeterSlotsLib.GateTrafficLightMeterStyle.CSeries))
						{
							level = new MeterSlotsLib.MeteredCSeriesGateTrafficLightLevel();
						}
					}

					this._MeterController.SetMeteredTrafficLightLevel(level);
					// Runs again so that visibility follows the new style, and a cleared style
					// collapses the control.
					this.OnSingleMeterBarsPropertyChanged();
				}
			}
		}

		/// <summary>
		/// None of the three brushes registers a change callback, and in this class they reach the
		/// controller only in OnRenderSizeChanged, so a brush set after layout appears on the next
		/// resize.
		/// </summary>
		public static readonly DependencyProperty OpenBrushProperty =
			DependencyProperty.Register("OpenBrush", typeof(Brush), typeof(TrafficLightMeter),
				new PropertyMetadata(null));

		public static readonly DependencyProperty TransitionBrushProperty =
			DependencyProperty.Register("TransitionBrush", typeof(Brush), typeof(TrafficLightMeter),
				new PropertyMetadata(null));

		public static readonly DependencyProperty ClosedBrushProperty =
			DependencyProperty.Register("ClosedBrush", typeof(Brush), typeof(TrafficLightMeter),
				new PropertyMetadata(null));

		private readonly TrafficLightMeterVisualHostInterface _MeterController
			= new TrafficLightMeterVisualHostInterface();

		public Brush OpenBrush
		{
			get => (Brush)this.GetValue(OpenBrushProperty);
			set => this.SetValue(OpenBrushProperty, value);
		}

		public Brush TransitionBrush
		{
			get => (Brush)this.GetValue(TransitionBrushProperty);
			set => this.SetValue(TransitionBrushProperty, value);
		}

		public Brush ClosedBrush
		{
			get => (Brush)this.GetValue(ClosedBrushProperty);
			set => this.SetValue(ClosedBrushProperty, value);
		}

		public TrafficLightMeter()
		{
			InitializeComponent();
			// Must come after InitializeComponent, which creates xBarNode from the XAML.
			this._MeterController.InitialiseHostedVisuals(this.xBarNode);
			this.Loaded += this.OnLoadorUnload;
			this.Unloaded += this.OnLoadorUnload;
			this.IsVisibleChanged += this.OnIsVisibleChanged;
		}

		protected override void OnSingleMeterBarsPropertyChanged()
		{
			// Collapses the control when no style is chosen or no bar is given, and any bars after
			// the first are not used.
			if (!this.TrafficLightStyle.HasValue || this.SingleMeterBars == null || this.SingleMeterBars.Count < 1)
			{
				this.Visibility = Visibility.Collapsed;
				return;
			}

			this._MeterController.SetMeterBarInfo(this.SingleMeterBars[0]);
			this.Visibility = Visibility.Visible;
		}

		protected override void OnMeterOrientationPropertyChanged()
		{
			this._MeterController.SetOrientation(this.MeterOrientation);
		}

		protected override void OnMeterInPropertyChanged()
		{
			this._MeterController.SetMeterIn(this.MeterIn);
		}

		/// <summary>
		/// Brushes, size and orientation are pushed on every resize. A brush left unset (null, the
		/// default of all three) is passed on as null, and its lamp is painted transparent.
		/// </summary>
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);

			// Frozen brushes are passed, so they cannot be modified once handed over, and they go
			// in the order closed, transition, open.
			this._MeterController.SetTrafficLightBrushes((Brush)this.ClosedBrush?.GetAsFrozen(),
				(Brush)this.TransitionBrush?.GetAsFrozen(), (Brush)this.OpenBrush?.GetAsFrozen());
			this._MeterController.SetRenderDimensions(this.ActualWidth, this.ActualHeight);
			this._MeterController.SetOrientation(this.MeterOrientation);
		}

		/// <summary>
		/// Loaded, Unloaded and IsVisibleChanged all recompute the same flag, so refresh runs only
		/// while both conditions hold.
		/// </summary>
		private void OnLoadorUnload(object sender, RoutedEventArgs e) =>
			this._MeterController.SetRefreshEnabled(this.IsVisible && this.IsLoaded);

		private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) =>
			this._MeterController.SetRefreshEnabled(this.IsVisible && this.IsLoaded);
	}
}
