/*
 * Turns a compressor level into a mask length for a bar renderer. A static DispatcherTimer shared
 * by all instances drives UpdateMeter, which refreshes the level and recomputes the mask. The mask
 * handler is either the renderer created through MetersVisualCreator or a handler supplied by the
 * caller, and it must exist before any orientation, size or level change arrives, because those
 * changes call it directly. Brush changes are wrapped in small objects and queued through
 * InvokeOnLocalDispatcher before they reach the handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class CompressorMeterBarVisualHostInterface : MeterVisualHostInterface
    {
        #region constructor

        static CompressorMeterBarVisualHostInterface()
        {
            // In design mode the timer stays null, so no meter updates are scheduled.
            if ( !UtilsLib.Platform.ProcessUtil.IsInDesignMode )
            {
                // One timer serves every instance of this class. Its interval is
                // MeterSettings.MeterUpdateMs.
                m_Timer = Singleton<MetersVisualCreator>.Instance.CreateDispatcherTimer(MeterSettings.MeterUpdateMs);
            }
        }

        public CompressorMeterBarVisualHostInterface(MeterDisplayType displayType)
        {
            MeterOrientation = Orientation.Vertical;
            // The level starts at 0, using the display type given by the owning control.
            m_meteredCompressorLevel = new MeteredCompressorLevel(0, displayType);
        }
        #endregion

        #region member functions

        public void SetBarMaskBrush(Brush barBrush)
        {
            // The brush is captured now and applied later, when the queued Apply runs.
            InvokeOnLocalDispatcher(new BarMaskBrushUpdate
            {
                host = this,
                brush = barBrush
            }.Apply);
        }

        public void SetBarBgndBrush(Brush barBrush)
        {
            InvokeOnLocalDispatcher(new BarBgndBrushUpdate
            {
                host = this,
                brush = barBrush
            }.Apply);
        }

        public void InitialiseHostedVisuals(VisualWrapper barMaskWrapper)
        {
            // CreateMeterBarRenderer is passed as a factory, so the renderer is built by
            // MetersVisualCreator inside the wrapper rather than here.
            Singleton<MetersVisualCreator>.Instance.CreateHostedFrameworkElement(CreateMeterBarRenderer, barMaskWrapper);
        }

        public void SetMaskUpdateHandler(IHandlesMeterBarUpdates maskHandler)
        {
            // Both this method and CreateMeterBarRenderer assert that no handler exists yet. Only
            // one of the two set-up paths may run for each host.
            PriroraAssert.Assert(m_maskHandler == null);
            m_maskHandler = maskHandler;
        }

        #endregion

        protected override DispatcherTimer Timer
        {
            get { return m_Timer; }
        }

        private MeteredCompressorLevel MeteredLevel
        {
            get { return m_meteredCompressorLevel; }
        }

        protected override void InternalSetMeterDisplayType(MeterDisplayType meterDisplayType)
        {
            MeteredLevel.DisplayType = meterDisplayType;
        }

        protected override void InternalSetOrientation(Orientation orientation)
        {
            base.InternalSetOrientation(orientation);
            // Example: vertical maps to BottomToTop, and horizontal maps to RightToLeft.
            m_maskHandler.UpdateDrawDirection(orientation == Orientation.Vertical
                                                  ? MaskDrawDirection.BottomToTop
                                                  : MaskDrawDirection.RightToLeft);
        }

        protected override void UpdateMeter()
        {
            // The refresh must come first, or AdjustMeterBar would redraw the previous reading.
            MeteredLevel.Refresh();
            AdjustMeterBar();
        }

        protected override void InitialiseMeterValue()
        {
            // Redraws from the current level without refreshing it. This is used after the bar
            // info or the size changes.
            AdjustMeterBar();
        }

        protected override void InternalSetMeterDimensions(double width, double height)
        {
            // The width and height are kept because AdjustMeterBar chooses one of them, depending
            // on orientation.
            m_meterWidth = width;
            m_meterHeight = height;
            m_maskHandler.UpdateMeterBarDimensions(width, height);
        }

        protected override void InternalSetMeterBarInfo(SingleMeterBarInfo[] barInfo)
        {
            // Only the first element is used, so barInfo must hold at least one.
            // CompressorMeterBar collapses itself instead of passing an empty list.
            MeteredLevel.MeterInfo = barInfo[0];
            InitialiseMeterValue();
        }

        private FrameworkElement CreateMeterBarRenderer()
        {
            PriroraAssert.Assert(m_maskHandler == null);
            // The renderer starts drawing BottomToTop, which matches the default vertical
            // orientation.
            var renderer = new MeterBarRenderer(MaskDrawDirection.BottomToTop);
            m_maskHandler = renderer;
            return renderer;
        }

        private void AdjustMeterBar()
        {
            var renderMeterFillProportion = MeteredLevel.MeterFillProportion;
            var renderMeterLength = (MeterOrientation == Orientation.Horizontal) ? m_meterWidth : m_meterHeight;
            // The mask length is clamped to the range 0 to length-1 and rounded up. Example with a
            // length of 100: a fill of 0.5 gives 50, 1.0 gives 99, -0.2 gives 0, and 0.333 gives
            // 33.3, which rounds up to 34.
            var newMaskLength = System.Math.Ceiling(System.Math.Max(System.Math.Min(renderMeterFillProportion * renderMeterLength, renderMeterLength - 1), 0));
            // Both values are whole numbers after Ceiling, so any real change passes the 0.1
            // tolerance and an equal value is skipped. Because the stored value starts at 0, a
            // first result of 0 sends nothing.
            if ( System.Math.Abs(newMaskLength - m_currentMaskLength) > ChangeTolerance )
            {
                m_currentMaskLength = newMaskLength;
                m_maskHandler.UpdateMeterBarLevel(m_currentMaskLength);
            }
        }

        #region Nested type: BarMaskBrushUpdate
        /// <summary>
        /// Captures the host and the brush so that Apply can be queued as a parameterless delegate.
        /// </summary>
        private sealed class BarMaskBrushUpdate
        {
            public CompressorMeterBarVisualHostInterface host;
            public Brush brush;

            internal void Apply()
            {
                host.m_maskHandler.UpdateBarMaskBrush(brush);
            }
        }

        #endregion

        #region Nested type: BarBgndBrushUpdate
        private sealed class BarBgndBrushUpdate
        {
            public CompressorMeterBarVisualHostInterface host;
            public Brush brush;

            internal void Apply()
            {
                host.m_maskHandler.UpdateBarBgndBrush(brush);
            }
        }

        #endregion

        #region member variables

        private const double ChangeTolerance = 0.1;
        private const double DefaultMaskLength = 0.0;

        /// <summary>
        /// A static field, so it is shared by all hosts of this class and is separate from the DAW
        /// meter's timer.
        /// </summary>
        private static readonly DispatcherTimer m_Timer;

        private readonly MeteredCompressorLevel m_meteredCompressorLevel;

        private double m_currentMaskLength = DefaultMaskLength;
        private double m_meterHeight;
        private double m_meterWidth;
        /// <summary>
        /// Set exactly once, either by SetMaskUpdateHandler or by CreateMeterBarRenderer.
        /// </summary>
        private IHandlesMeterBarUpdates m_maskHandler;
        #endregion
    }
}
