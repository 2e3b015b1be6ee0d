/*
 * Draws a compressor meter bar whose background brush comes from a CompressorMeterBarBrushBuilder
 * that is given three section colours and two break points. Update pushes the colours and break
 * points into the builder on load and whenever a break point changes. Invalidate hands the
 * builder's current brush to the base class's bar visual host after each resize and whenever the
 * builder raises BarBrushChanged. The control listens for that event only between load and unload.
 * Orientation changes reach the builder before the base handler runs.
 */
using PRIRORA.MeterSlotsLib;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public partial class BroadcastCompressorMeterBar : CompressorMeterBar
    {
        /// <summary>
        /// Created once in the constructor with the base class's DisplayType and kept for the
        /// control's whole lifetime; only the event subscription to it follows load and unload.
        /// </summary>
        private readonly CompressorMeterBarBrushBuilder r_barBrushBuilder;

        public BroadcastCompressorMeterBar() : base()
        {
            InitializeComponent();

            // Must come after InitializeComponent, which creates the VisualWarpper element from
            // the XAML; Invalidate later sets the brush through the base class's
            // m_barVisualHostInterface.
            InitialiseHostedVisuals(VisualWarpper);

            r_barBrushBuilder = new CompressorMeterBarBrushBuilder(DisplayType);
        }

        /// <summary>
        /// Level, default -12, at which the bar changes to the warning colour; Update passes it to
        /// the builder together with CautionColourChangePoint, warning first and then caution.
        /// </summary>
        public static readonly DependencyProperty WarningColourChangePointProperty = DependencyProperty.Register("WarningColourChangePoint",
            typeof(double), typeof(BroadcastCompressorMeterBar), new PropertyMetadata(-12.0, OnBarColoursChanged));

        public double WarningColourChangePoint
        {
            get { return (double)GetValue(WarningColourChangePointProperty); }
            set { SetValue(WarningColourChangePointProperty, value); }
        }

        public static readonly DependencyProperty CautionColourChangePointProperty = DependencyProperty.Register("CautionColourChangePoint",
            typeof(double), typeof(BroadcastCompressorMeterBar), new PropertyMetadata(-6.0, OnBarColoursChanged));

        public double CautionColourChangePoint
        {
            get { return (double)GetValue(CautionColourChangePointProperty); }
            set { SetValue(CautionColourChangePointProperty, value); }
        }

        /// <summary>
        /// Shared by both break-point properties; it resends all five current values to the
        /// builder, not just the one that changed.
        /// </summary>
        private static void OnBarColoursChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BroadcastCompressorMeterBar)d).Update();
        }

        /// <summary>
        /// The three section colours have no change callback, so a new colour reaches the builder
        /// only on the next Update, which runs on load or when a break point changes.
        /// </summary>
        public static readonly DependencyProperty StableSectionColorProperty = DependencyProperty.Register("StableSectionColor",
            typeof(Color), typeof(BroadcastCompressorMeterBar), new PropertyMetadata(new Color()));

        public Color StableSectionColor
        {
            get { return (Color)GetValue(StableSectionColorProperty); }
            set { SetValue(StableSectionColorProperty, value); }
        }

        public static readonly DependencyProperty CautionSectionColorProperty = DependencyProperty.Register("CautionSectionColor",
            typeof(Color), typeof(BroadcastCompressorMeterBar), new PropertyMetadata(new Color()));

        public Color CautionSectionColor
        {
            get { return (Color)GetValue(CautionSectionColorProperty); }
            set { SetValue(CautionSectionColorProperty, value); }
        }

        public static readonly DependencyProperty WarningSectionColorProperty = DependencyProperty.Register("WarningSectionColor",
            typeof(Color), typeof(BroadcastCompressorMeterBar), new PropertyMetadata(new Color()));

        public Color WarningSectionColor
        {
            get { return (Color)GetValue(WarningSectionColorProperty); }
            set { SetValue(WarningSectionColorProperty, value); }
        }

        /// <summary>
        /// Subscribes before calling Update, so any BarBrushChanged the builder raises while taking
        /// the new values already reaches Invalidate.
        /// </summary>
        protected override void OnLoad(object sender, RoutedEventArgs e)
        {
            base.OnLoad(sender, e);

            r_barBrushBuilder.BarBrushChanged += OnBarBrushChanged;

            Update();
        }

        /// <summary>
        /// Unsubscribing keeps the long-lived builder from calling into an unloaded control; OnLoad
        /// subscribes again, so a control that is loaded again still has exactly one handler.
        /// </summary>
        protected override void OnUnload(object sender, RoutedEventArgs e)
        {
            base.OnUnload(sender, e);

            r_barBrushBuilder.BarBrushChanged -= OnBarBrushChanged;
        }

        private void OnBarBrushChanged(object sender, EventArgs eventArgs)
        {
            Invalidate();
        }

        /// <summary>
        /// Reapplies the builder's current brush at the new size without resending colours or break
        /// points.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            Invalidate();
        }

        protected override void OnMeterOrientationPropertyChanged()
        {
            // The builder gets the new orientation before the base handler runs, so anything the
            // base does in response sees the updated builder.
            r_barBrushBuilder.SetOrientation(MeterOrientation);

            base.OnMeterOrientationPropertyChanged();
        }

        private void Update()
        {
            r_barBrushBuilder.UpdateBrushColors(WarningSectionColor, CautionSectionColor, StableSectionColor);
            r_barBrushBuilder.SetBreakPoints(WarningColourChangePoint, CautionColourChangePoint);
        }

        private void Invalidate()
        {
            // Fetches the brush from the builder on every call rather than caching it.
            m_barVisualHostInterface.SetBarBgndBrush(r_barBrushBuilder.GetBarBrush());
        }
    }
}
