/*
 * Hosts a segmented DAW signal meter. A DawMeterUpdater works out the LED states, and a
 * DawSignalMeterRenderObjectSupplier creates the renderer that displays them. The constructor has
 * MetersVisualCreator create the renderer inside the given wrapper. It then queues work on the
 * meters dispatcher that registers the renderer and the overload handler with the updater; until
 * that work runs, the updater has no handlers and computed states are not shown. A static shared
 * timer drives UpdateMeter. Margin and brush changes are wrapped in small objects and queued
 * through InvokeOnLocalDispatcher before they reach the renderer.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class DawSignalMeterBarVisualHostInterface : MeterVisualHostInterface
    {
        #region constructor

        static DawSignalMeterBarVisualHostInterface()
        {
            if ( !UtilsLib.Platform.ProcessUtil.IsInDesignMode )
            {
                // One timer serves every instance of this class. It is separate from the
                // compressor host's timer because each class has its own static field.
                m_Timer = Singleton<MetersVisualCreator>.Instance.CreateDispatcherTimer(MeterSettings.MeterUpdateMs);
            }
        }

        public DawSignalMeterBarVisualHostInterface(int numSegments, VisualWrapper barVisualWrapper, IHandlesMeterOverloadUpdates overload)
        {
            // The updater and the supplier are created before InitialiseRenderer, which uses both
            // of them.
            m_meterUpdater = new DawMeterUpdater(numSegments);
            m_SegmentedDawMeterRenderObjectSupplier = new DawSignalMeterRenderObjectSupplier(numSegments);
            InitialiseRenderer(barVisualWrapper, overload);
        }
        #endregion

        protected override DispatcherTimer Timer
        {
            get { return m_Timer; }
        }

        public void UpdateSegmentMargin(Thickness segmentsSpacing)
        {
            InvokeOnLocalDispatcher(new SegmentMarginUpdate
            {
                host = this,
                margin = segmentsSpacing
            }.Apply);
        }

        public void SetDisplayOverload(bool showOverload)
        {
            // Applied directly on the calling thread, not through a dispatcher.
            m_meterUpdater.SetDisplayOverload(showOverload);
        }

        public void UpdateSegmentBrushes(Brush[] segmentBrushes, Brush bgndBrush)
        {
            InvokeOnLocalDispatcher(new SegmentBrushesUpdate
            {
                host = this,
                segmentBrushes = segmentBrushes,
                bgndBrush = bgndBrush
            }.Apply);
        }

        private void InitialiseRenderer(VisualWrapper barVisualWrapper, IHandlesMeterOverloadUpdates overload)
        {
            // The supplier's factory method is passed in, so the renderer is created by
            // MetersVisualCreator and stored in the supplier as DawMeterRenderer.
            Singleton<MetersVisualCreator>.Instance.CreateHostedFrameworkElement(m_SegmentedDawMeterRenderObjectSupplier.CreateSegmentedDawMeterRenderer, barVisualWrapper);
            // The handler set-up reads DawMeterRenderer only when it runs on the meters
            // dispatcher, not at this point.
            Singleton<MetersVisualCreator>.Instance.MetersDispatcher.BeginInvoke(new UpdateHandlersSetup
            {
                host = this,
                overloadHandler = overload
            }.Apply);
        }

        protected override void UpdateMeter()
        {
            m_meterUpdater.RefreshAndUpdate();
        }

        protected override void InitialiseMeterValue()
        {
            // The first value is shown through a full refresh.
            UpdateMeter();
        }

        protected override void InternalSetMeterDimensions(double width, double height)
        {
            // This calls the renderer directly, so it needs DawMeterRenderer to have been created.
            m_SegmentedDawMeterRenderObjectSupplier.DawMeterRenderer.UpdateMeterDimensions(width, height);
        }

        protected override void InternalSetMeterBarInfo(SingleMeterBarInfo[] barInfo)
        {
            // FirstOrDefault turns an empty array into null. The updater then stores the null and
            // skips the refresh.
            m_meterUpdater.SetMeterBarInfo(barInfo.FirstOrDefault());
        }

        /// <summary>
        /// The display type has no effect on this meter.
        /// </summary>
        protected override void InternalSetMeterDisplayType(MeterDisplayType meterDisplayType)
        {
        }

        #region Nested type: SegmentMarginUpdate
        private sealed class SegmentMarginUpdate
        {
            public DawSignalMeterBarVisualHostInterface host;
            public Thickness margin;

            /// <summary>
            /// Runs later through InvokeOnLocalDispatcher with the margin captured when the update
            /// was queued.
            /// </summary>
            internal void Apply()
            {
                host.m_SegmentedDawMeterRenderObjectSupplier.DawMeterRenderer.UpdateSegmentMargin(margin);
            }
        }

        #endregion

        #region Nested type: SegmentBrushesUpdate
        private sealed class SegmentBrushesUpdate
        {
            public DawSignalMeterBarVisualHostInterface host;
            public Brush bgndBrush;
            public Brush[] segmentBrushes;

            internal void Apply()
            {
                host.m_SegmentedDawMeterRenderObjectSupplier.DawMeterRenderer.UpdateSegmentBrushes(segmentBrushes, bgndBrush);
            }
        }

        #endregion

        #region Nested type: UpdateHandlersSetup
        private sealed class UpdateHandlersSetup
        {
            public DawSignalMeterBarVisualHostInterface host;
            public IHandlesMeterOverloadUpdates overloadHandler;

            internal void Apply()
            {
                // The renderer receives the LED state arrays, and the control passed to the
                // constructor receives the overload flag.
                host.m_meterUpdater.SetDawMeterUpdateHandler(host.m_SegmentedDawMeterRenderObjectSupplier.DawMeterRenderer);
                host.m_meterUpdater.SetOverloadHandler(overloadHandler);
            }
        }

        #endregion

        #region member variables

        private static readonly DispatcherTimer m_Timer;

        private readonly DawMeterUpdater m_meterUpdater;

        private readonly DawSignalMeterRenderObjectSupplier
            m_SegmentedDawMeterRenderObjectSupplier;

        #endregion
    }
}
