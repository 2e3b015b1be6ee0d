/*
 * A WPF meter bar that passes its property changes, load/unload state, visibility and size to a
 * visual host interface, and colours each scale segment from the warning and caution break points.
 * Every change callback and lifecycle handler dereferences BarVisualHostInterface directly, so it
 * has to be assigned before any property changes, the control loads or it is sized. The segment
 * brushes are static and shared by all instances. They stay null until TryCreateStaticBrushes has
 * run, so it needs to run before UpdateSegmentBrushes for the segments to get real colours.
 */
using System;
using System.Windows;
using System.Windows.Media;
using PRIRORA.WpfCustomControls;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.RalneRen.Platform.SettingsViewer;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class DawControlSignalMeterBar : MeterBarControl
    {
        #region Dependency Properties..

        /// <summary>
        /// Changing the spacing pushes the new margin straight to the visual host.
        /// </summary>
        public static readonly DependencyProperty SegmentsSpacingProperty = DependencyProperty.Register("SegmentsSpacing", typeof(Thickness),
            typeof(DawControlSignalMeterBar),
            new UIPropertyMetadata(default(Thickness), (d, e) => ((DawControlSignalMeterBar)d).UpdateSegmentSpacing()));

        /// <summary>
        /// Stored only; no change callback reacts to it here.
        /// </summary>
        public static readonly DependencyProperty ShowLabelProperty = DependencyProperty.Register("ShowLabel", typeof(bool), typeof(DawControlSignalMeterBar),
            new PropertyMetadata(false));

        /// <summary>
        /// The host takes an array of bar infos, so the single value is wrapped in a one-element
        /// array on each change.
        /// </summary>
        public static readonly DependencyProperty SingleMeterBarProperty = DependencyProperty.Register("SingleMeterBar", typeof(SingleMeterBarInfo),
            typeof(DawControlSignalMeterBar), new PropertyMetadata((d, e) => ((DawControlSignalMeterBar)d).UpdateMeterBarInfo()));

        public static readonly DependencyProperty ShowOverloadProperty = DependencyProperty.Register("ShowOverload", typeof(bool), typeof(DawControlSignalMeterBar),
            new UIPropertyMetadata(false, (d, e) => ((DawControlSignalMeterBar)d).UpdateDisplayOverload()));

        /// <summary>
        /// Stored only, unlike ShowOverload, which is forwarded to the host.
        /// </summary>
        public static readonly DependencyProperty OverloadProperty = DependencyProperty.Register("Overload", typeof(bool), typeof(DawControlSignalMeterBar),
            new PropertyMetadata(false));
        #endregion

        /// <summary>
        /// Set before the lookups, so resources are fetched only once for all instances, even if
        /// some lookups fall back to the default brush.
        /// </summary>
        private static bool s_staticBrushesCreated;

        private static Brush s_overloadSegmentBrush;
        private static Brush s_warningSegmentBrush;
        private static Brush s_cautionSegmentBrush;
        private static Brush s_stableSegmentBrush;

        public DawControlSignalMeterBar()
        {
        }

        protected static void TryCreateStaticBrushes()
        {
            if (!s_staticBrushesCreated)
            {
                s_staticBrushesCreated = true;

                s_overloadSegmentBrush = GetFrozenBrush("DawMeterRedBrush");
                s_warningSegmentBrush = GetFrozenBrush("DawMeterOrangeBrush");
                s_cautionSegmentBrush = GetFrozenBrush("DawMeterYellowBrush");
                s_stableSegmentBrush = GetFrozenBrush("DawMeterGreenBrush");
            }
        }

        #region   DependencyProperties...

        public Thickness SegmentsSpacing
        {
            get => (Thickness)GetValue(SegmentsSpacingProperty);
            set { SetValue(SegmentsSpacingProperty, value); }
        }

        public bool ShowLabel
        {
            get => (bool)GetValue(ShowLabelProperty);
            set { SetValue(ShowLabelProperty, value); }
        }

        public SingleMeterBarInfo SingleMeterBar
        {
            get => (SingleMeterBarInfo)GetValue(SingleMeterBarProperty);
            set { SetValue(SingleMeterBarProperty, value); }
        }

        public bool ShowOverload
        {
            get => (bool)GetValue(ShowOverloadProperty);
            set { SetValue(ShowOverloadProperty, value); }
        }

        public bool Overload
        {
            get => (bool)GetValue(OverloadProperty);
            set { SetValue(OverloadProperty, value); }
        }
        #endregion

        /// <summary>
        /// One segment per scale label, so the brush array lines up index for index with
        /// MeterScale.DawScaleLabelValues.
        /// </summary>
        protected int NumMeterSegments => MeterScale.DawScaleLabelValues.Count;
        protected DawSignalMeterBarVisualHostInterface BarVisualHostInterface { get; set; }

        private void UpdateSegmentSpacing()
        {
            BarVisualHostInterface.UpdateSegmentMargin(SegmentsSpacing);
        }

        private void UpdateMeterBarInfo()
        {
            BarVisualHostInterface.SetMeterBarInfo(new[] { SingleMeterBar });
        }

        private void UpdateDisplayOverload()
        {
            BarVisualHostInterface.SetDisplayOverload(ShowOverload);
        }

        /// <summary>
        /// Subscribes only when a settings viewer exists and break points are enabled;
        /// OnControlUnloaded checks the same condition to unsubscribe, which keeps the viewer from
        /// holding a handler for an unloaded control.
        /// </summary>
        protected virtual void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            BarVisualHostInterface.SetIsLoaded(IsLoaded);

            if (SystemSettingsViewer.TheSettingsViewer != null && Options.Options.HasMeterColourBreakPoints)
            {
                SystemSettingsViewer.TheSettingsViewer.MeterBreakPointsChanged += OnColourChangePointChanged;
            }

            UpdateSegmentBrushes();
        }

        protected virtual void OnControlUnloaded(object sender, RoutedEventArgs e)
        {
            BarVisualHostInterface.SetIsLoaded(IsLoaded);

            if (SystemSettingsViewer.TheSettingsViewer != null && Options.Options.HasMeterColourBreakPoints)
            {
                SystemSettingsViewer.TheSettingsViewer.MeterBreakPointsChanged -= OnColourChangePointChanged;
            }
        }

        /// <summary>
        /// Queues the recalculation on the control's dispatcher instead of running it in the
        /// context that raised the event.
        /// </summary>
        private void OnColourChangePointChanged(object sender, EventArgs eventArgs)
        {
            Dispatcher.BeginInvoke(new Action(UpdateSegmentBrushes));
        }

        protected void OnControlVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            BarVisualHostInterface.SetIsVisible(IsVisible);
        }

        /// <summary>
        /// A resize resends the bar size, then reapplies spacing and brushes so the host redraws
        /// with the new dimensions.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            var barSize = GetBarRenderSize();
            BarVisualHostInterface.SetMeterDimensions(barSize.Width, barSize.Height);

            UpdateSegmentSpacing();
            UpdateSegmentBrushes();
        }

        /// <summary>
        /// Virtual so a derived control can report a bar area smaller than its full size.
        /// </summary>
        protected virtual Size GetBarRenderSize() => new Size(ActualWidth, ActualHeight);

        /// <summary>
        /// Segment 0 is always the overload colour. Every other segment takes the first matching
        /// rule, with warning checked before caution. For example, with warning at -6 dB and
        /// caution at -18 dB, a -3 label is warning, a -12 label is caution and a -30 label is
        /// stable. A disabled break point is skipped entirely.
        /// </summary>
        private void UpdateSegmentBrushes()
        {
            bool warningBreakPointEnabled = !MeterBreakPointDisplayValues.GetIsWarningBreakPointDisabled();
            bool cautionBreakPointEnabled = !MeterBreakPointDisplayValues.GetIsCautionBreakPointDisabled();
            double warningBreakPointValue = MeterBreakPointDisplayValues.GetWarningBreakPointDbValue();
            double cautionBreakPointValue = MeterBreakPointDisplayValues.GetCautionBreakPointDbValue();
            var labelValues = MeterScale.DawScaleLabelValues;

            var segmentBrushes = new Brush[NumMeterSegments];
            for (int i = 0; i < NumMeterSegments; i++)
            {
                Brush segmentBrush;

                var scaleValue = labelValues[i];
                if (i == 0)
                {
                    //First meter segment is the overload indicator
                    segmentBrush = s_overloadSegmentBrush;
                }
                else
                {
                    //Work out if we're over the break point values
                    if (warningBreakPointEnabled && scaleValue >= warningBreakPointValue)
                    {
                        // Also reached when the caution point is above the warning point, because
                        // warning is tested first.
                        segmentBrush = s_warningSegmentBrush;
                    }
                    else if (cautionBreakPointEnabled && scaleValue >= cautionBreakPointValue)
                    {
                        segmentBrush = s_cautionSegmentBrush;
                    }
                    else
                    {
                        segmentBrush = s_stableSegmentBrush;
                    }
                }

                segmentBrushes[i] = segmentBrush;
            }

            // The background is passed as a frozen copy, matching the frozen segment brushes.
            BarVisualHostInterface.UpdateSegmentBrushes(segmentBrushes, (Brush)BackgroundBrush.GetAsFrozen());
        }

        /// <summary>
        /// A missing resource falls back to Brushes.Aqua instead of null. Found brushes are frozen
        /// copies, so the shared statics cannot be modified and can be used from any thread.
        /// </summary>
        private static Brush GetFrozenBrush(string resourceKey)
        {
            Brush brush = (Brush)Application.Current.TryFindResource(resourceKey);
            if (brush == null)
            {
                return Brushes.Aqua; // Set a default if none found
            }

            return brush.GetAsFrozen() as Brush;
        }
    }
}
