/*
 * Drives one meter bar renderer from the lowest reading among the meter entries of the first bar
 * info it is given. A static dispatcher timer, shared by every instance and exposed through the
 * Timer property, is supplied to the base class, and UpdateMeter turns the entries' readings into
 * dB, then a fill fraction, then a whole-pixel level on the last rendered height.
 * InitialiseHostedVisuals must run first, because CreateMeterBarRenderer sets the renderer that
 * the brush, dimension and level methods call into. Setting new bar info resets the stored reading
 * to the off level.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib;
using PRIRORA.WpfCustomControls;
using PRIRORA.UtilsLib.Platform;
using SingleMeterBarInfo = PRIRORA.DisplayUtils.MeterFormatConverter.SingleMeterBarInfo;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Meter visual host interface for meter bars only.
    /// Drives a single meter bar renderer from the lowest value of its meter entries.
    /// </summary>
    public class AutoMixMeterBarVisualHostInterface : MeterVisualHostInterface
    {
        /// <summary>
        /// Level stored when no entry gives a valid reading, and again whenever the bar info is
        /// replaced.
        /// </summary>
        private const double METER_OFF_DB = -43.0;

        /// <summary>
        /// Shared by every instance; left null in design mode, so Timer returns null there.
        /// </summary>
        private static readonly DispatcherTimer updateMeterTimer;

        private double m_rawMeterValueDb = METER_OFF_DB;
        private double m_proportionComputed = 0.0;
        private double m_proportionOnBars = 0.0;
        /// <summary>
        /// Last whole-pixel level sent to the renderer; it starts at 0, so a first computed level
        /// of 0 is not pushed.
        /// </summary>
        private double m_lastProportion;
        private MeterDisplayType m_meterDisplayType = MeterDisplayType.PathAutoMix;
        private IHandlesMeterBarUpdates m_meterBarVisual = null;
        private double m_lastWidthRendered;
        private double m_lastHeightRendered;

        private readonly System.Collections.Generic.List<SingleMeterBarInfo> m_meterRenderingMeterBarInfo = new System.Collections.Generic.List<SingleMeterBarInfo>();

        static AutoMixMeterBarVisualHostInterface()
        {
            if (!UtilsLib.Platform.ProcessUtil.IsInDesignMode)
            {
                updateMeterTimer = Singleton<MetersVisualCreator>.Instance.CreateDispatcherTimer(MeterSettings.MeterUpdateMs);
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public AutoMixMeterBarVisualHostInterface()
        {
            // AutoMix doesn't restore it's display from the layout, because I don't know what channel it is supposed
            // to be displaying. Just go for the most common use case: track count shows crest factor.
            m_meterDisplayType = MeterDisplayType.PathAutoMix;
        }

        private SingleMeterBarInfo MeterBarInfo
        {
            get
            {
                // Only the first bar info is used; null when none has been set.
                return (m_meterRenderingMeterBarInfo.Count > 0) ? m_meterRenderingMeterBarInfo[0] : null;
            }
        }


        public void InitialiseHostedVisuals(VisualWrapper barMaskWrapper)
        {
            Singleton<MetersVisualCreator>.Instance.CreateHostedFrameworkElement(CreateMeterBarRenderer, barMaskWrapper);
        }

        private FrameworkElement CreateMeterBarRenderer()
        {
            // The renderer is created once per instance, and the brush, dimension and level
            // methods all call the one stored here.
            PriroraAssert.Assert(m_meterBarVisual == null);
            var meterBarRenderer = new MeterBarRenderer(MaskDrawDirection.TopToBottom);
            m_meterBarVisual = meterBarRenderer;

            return meterBarRenderer;
        }

        public void SetBarMaskBrush(Brush barBrush)
        {
            // Runs on the local dispatcher and needs m_meterBarVisual to have been set by
            // CreateMeterBarRenderer.
            InvokeOnLocalDispatcher(delegate { m_meterBarVisual.UpdateBarMaskBrush(barBrush); });
        }

        public void SetMeterBarBackgroundBrush(Brush bgndBrush)
        {
            InvokeOnLocalDispatcher(delegate { m_meterBarVisual.UpdateBarBgndBrush(bgndBrush); });
        }

        protected override DispatcherTimer Timer
        {
            get { return updateMeterTimer; }
        }

        protected override void InitialiseMeterValue()
        {
            m_rawMeterValueDb = METER_OFF_DB;
        }

        protected override void InternalSetMeterDimensions(
            double width,
            double height)
        {
            // The height is kept because UpdateMeter scales the fill fraction by it.
            m_lastWidthRendered = width;
            m_lastHeightRendered = height;
            m_meterBarVisual.UpdateMeterBarDimensions(width, height);
        }

        protected override void InternalSetMeterBarInfo(SingleMeterBarInfo[] barInfo)
        {
            m_meterRenderingMeterBarInfo.Clear();
            m_meterRenderingMeterBarInfo.AddRange(barInfo);

            // New entries start from the off level until the next update reads them.
            InitialiseMeterValue();
        }

        protected override void InternalSetMeterDisplayType(MeterDisplayType meterDisplayType)
        {
            m_meterDisplayType = meterDisplayType;
        }

        protected override void UpdateMeter()
        {
            ReadLowestMeterValue();
            m_proportionComputed = MeterTableScale.GetMeterFill(m_rawMeterValueDb, m_meterDisplayType);
            // Example: a fill of 0.333 on a height of 100 gives 33.3, which Ceiling turns into 34;
            // a fill of 1.0 gives 100, clamped to 99 so the level stays one pixel below the full
            // height.
            m_proportionOnBars = m_proportionComputed * m_lastHeightRendered;
            if (m_proportionOnBars > m_lastHeightRendered - 1.0)
            {
                m_proportionOnBars = m_lastHeightRendered - 1.0;
            }
            if (m_proportionOnBars < 0.0)
            {
                m_proportionOnBars = 0.0;
            }

            double meterLevel = System.Math.Ceiling(m_proportionOnBars);

            // The renderer is updated only when the rounded level changes, so a steady reading
            // causes no redraw.
            if (!meterLevel.Equals(m_lastProportion))
            {
                m_lastProportion = meterLevel;
                m_meterBarVisual.UpdateMeterBarLevel(m_lastProportion);
            }
        }

        /// <summary>
        /// Stores the lowest meter reading from all the meter entries of the bar.
        /// </summary>
        /// <remarks>
        /// If none of the meter entries has a valid reading the 'off value' is stored.
        /// </remarks>
        private void ReadLowestMeterValue()
        {
            double? lowest = null;

            if (MeterBarInfo != null)
            {
                foreach (var meterEntry in MeterBarInfo.MeterEntries)
                {
                    double raw = MeterSlotsLib.MeterSlots.GetRawMeterValue(meterEntry);

                    // Zero, negative and NaN readings are skipped, since Log10 gives no finite dB
                    // for them.
                    if (!double.IsNaN(raw) && raw > 0.0)
                    {
                        // Get minvalue for the gain range in dB
                        double db = 20.0 * System.Math.Log10(raw);

                        // The smallest dB wins: raw readings of 0.5 and 0.1 give about -6.02 and
                        // -20 dB, so -20 is stored.
                        lowest = lowest.HasValue ? System.Math.Min(lowest.Value, db) : db;
                    }
                }
            }

            m_rawMeterValueDb = lowest.HasValue ? lowest.Value : METER_OFF_DB;
        }
    }
}
