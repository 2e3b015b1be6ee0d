/*
 * Connects a metered gate level source to a TrafficLightMeterRenderer and drives it from one
 * static DispatcherTimer shared by every instance. InitialiseHostedVisuals hands
 * CreateFrameworkElement to the visual creator. That callback is the only place the renderer is
 * assigned, so the setters that reach the renderer need it to have run first. A setter called off
 * the timer's dispatcher thread re-posts itself there with BeginInvoke and returns at once, so its
 * effect arrives later. While refresh is enabled, each tick reads three LED intensities and pushes
 * them as rectangle opacities when any of them has moved enough.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner.Meters.MeterVisuals
{
    public class TrafficLightMeterVisualHostInterface
    {
        /// <summary>
        /// Created once in the static constructor and left null in design mode. Its Dispatcher is
        /// the thread that every marshalled setter runs on.
        /// </summary>
        private static readonly DispatcherTimer TrafficLightMeterRefreshTimer;

        private IHandlesTrafficLightMeterUpdates trafficLightMeterRenderer;
        private bool refreshIsEnabled;
        /// <summary>
        /// These hold the last intensities pushed to the renderer. They start at 0 and change only
        /// when a tick actually sends an update.
        /// </summary>
        private double previousClosedLedIntensity;
        private double previousTransitionLedIntensity;
        private double previousOpenLedIntensity;
        private IMeteredGateTrafficLightLevel meteredTrafficLightLevel;
        private bool meterIn;

        #region Construction & destruction

        static TrafficLightMeterVisualHostInterface()
        {
            if (!UtilsLib.Platform.ProcessUtil.IsInDesignMode)
            {
                TrafficLightMeterRefreshTimer = Singleton<MetersVisualCreator>.Instance.CreateDispatcherTimer(40.0);
            }
        }

        public TrafficLightMeterVisualHostInterface()
        {
        }

        #endregion

        private Dispatcher DispatcherAccess => TrafficLightMeterRefreshTimer.Dispatcher;

        private IMeteredGateTrafficLightLevel MeteredTrafficLightLevel
        {
            get => meteredTrafficLightLevel;
            set => meteredTrafficLightLevel = value;
        }

        public bool HasMeteredLevel => MeteredTrafficLightLevel != null;

        private bool MeterIn { get => meterIn; set => meterIn = value; }

        public void InitialiseHostedVisuals(VisualWrapper barMaskWrapper)
        {
            Singleton<MetersVisualCreator>.Instance.CreateHostedFrameworkElement(CreateFrameworkElement, barMaskWrapper);
        }

        /// <summary>
        /// Not marshalled to the dispatcher; the value is only read by the refresh tick.
        /// </summary>
        public void SetMeterIn(bool meterIn)
        {
            MeterIn = meterIn;
        }

        public void SetRenderDimensions(double width, double height)
        {
            if (!DispatcherAccess.CheckAccess())
            {
                DispatcherAccess.BeginInvoke((Action)(() => SetRenderDimensions(width, height)));
                return;
            }

            trafficLightMeterRenderer.UpdateMeterDimensions(width, height);
        }

        public void SetTrafficLightBrushes(Brush closedBrush, Brush transitionBrush, Brush openBrush)
        {
            if (!DispatcherAccess.CheckAccess())
            {
                DispatcherAccess.BeginInvoke((Action)(() => SetTrafficLightBrushes(closedBrush, transitionBrush, openBrush)));
                return;
            }

            trafficLightMeterRenderer.UpdateRectangleBrushes(closedBrush, transitionBrush, openBrush);
        }

        public void SetOrientation(Orientation orientation)
        {
            if (!DispatcherAccess.CheckAccess())
            {
                DispatcherAccess.BeginInvoke((Action)(() => SetOrientation(orientation)));
                return;
            }

            trafficLightMeterRenderer.UpdateOrientation(orientation);
        }

        public void SetMeterBarInfo(SingleMeterBarInfo barInfo)
        {
            if (!DispatcherAccess.CheckAccess())
            {
                DispatcherAccess.BeginInvoke((Action)(() => SetMeterBarInfo(barInfo)));
                return;
            }

            // This needs a level to have been set through SetMeteredTrafficLightLevel, since the
            // bar info is written into that level.
            MeteredTrafficLightLevel.MeterInfo = barInfo;
        }

        public void SetMeteredTrafficLightLevel(IMeteredGateTrafficLightLevel level)
        {
            if (!DispatcherAccess.CheckAccess())
            {
                DispatcherAccess.BeginInvoke((Action)(() => SetMeteredTrafficLightLevel(level)));
                return;
            }

            MeteredTrafficLightLevel = level;
        }

        public void SetRefreshEnabled(bool enabled)
        {
            if (!DispatcherAccess.CheckAccess())
            {
                DispatcherAccess.BeginInvoke((Action)(() => SetRefreshEnabled(enabled)));
                return;
            }

            // Skipping a repeated value keeps the handler from being added twice to the shared
            // timer, which would run it twice per tick.
            if (enabled == refreshIsEnabled)
            {
                return;
            }

            if (enabled)
            {
                TrafficLightMeterRefreshTimer.Tick += OnTrafficLightMeterRefreshTimer;
            }
            else
            {
                TrafficLightMeterRefreshTimer.Tick -= OnTrafficLightMeterRefreshTimer;
            }

            refreshIsEnabled = enabled;
        }

        private void OnTrafficLightMeterRefreshTimer(object sender, EventArgs e)
        {
            double closedLedIntensity = 0.0;
            double transitionLedIntensity = 0.0;
            double openLedIntensity = 0.0;

            // Refresh runs before the HasMeteredLevel check and is skipped when no level is set.
            MeteredTrafficLightLevel?.Refresh();

            // If the meter is not in, no level is set, or the meter is switched off via DSP, all
            // three intensities stay 0 and every light is set to opacity 0.
            if (MeterIn && HasMeteredLevel && !MeteredTrafficLightLevel.MeterOffViaDsp)
            {
                closedLedIntensity = MeteredTrafficLightLevel.ClosedLedIntensity;
                transitionLedIntensity = MeteredTrafficLightLevel.TransitionLedIntensity;
                openLedIntensity = MeteredTrafficLightLevel.OpenLedIntensity;
            }

            // All three opacities are sent together when any one has changed, and the stored
            // previous values update only here.
            if (HasChanged(closedLedIntensity, previousClosedLedIntensity) ||
                HasChanged(transitionLedIntensity, previousTransitionLedIntensity) ||
                HasChanged(openLedIntensity, previousOpenLedIntensity))
            {
                trafficLightMeterRenderer.UpdateRectangleOpacities(closedLedIntensity, transitionLedIntensity, openLedIntensity);

                previousClosedLedIntensity = closedLedIntensity;
                previousTransitionLedIntensity = transitionLedIntensity;
                previousOpenLedIntensity = openLedIntensity;
            }
        }

        private static bool HasChanged(double value, double previousValue)
        {
            // A difference of 0.002 or less counts as no change. Because the baseline moves only
            // on a push, a drift of 0.500, 0.501, 0.5015, 0.503 is sent only at 0.503, a
            // difference of 0.003.
            return Math.Abs(value - previousValue) > 0.002;
        }

        private FrameworkElement CreateFrameworkElement()
        {
            // Asserts that no renderer exists yet, so each host creates its renderer once. The
            // same object is stored as the update interface and returned as the element to host.
            PriroraAssert.Assert(trafficLightMeterRenderer == null);

            var barMask = new TrafficLightMeterRenderer();

            trafficLightMeterRenderer = barMask;

            return barMask;
        }
    }
}
