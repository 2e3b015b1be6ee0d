using System.Windows.Media;
using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class SignalMeterBarVisualHostInterface : MeterVisualHostInterface
    {
        /// <summary>
        /// The peak and overload targets are optional; signal is required and asserted.
        /// </summary>
        public SignalMeterBarVisualHostInterface(VisualWrapper signal, VisualWrapper peak, IHandlesMeterOverloadUpdates overload) : base()
        {
            PriroraAssert.Assert(signal != null);

            // Starts in SignalSmall display type until a display type is set.
            signalMeterBarRenderUpdater = new SignalMeterBarUpdater(MeterDisplayType.SignalSmall);
            rendererSupplier = new SignalMeterRenderObjectSupplier();

            // Create signal meter bar and peak hold renderers
            initialiseMeterRenderers(signal, peak, overload);
        }

        // Expose timer shared by all signal meter bars
        protected override System.Windows.Threading.DispatcherTimer Timer
        {
            // Static so every signal meter bar polls on the same tick rather than each owning its
            // own timer.
            get { return sharedMeterTimer; }
        }


        #region Public Methods

        public void SetDisplayPeak(bool peaksOn)
        {
            signalMeterBarRenderUpdater.SetDisplayPeak(peaksOn);
        }

        #endregion Public Methods

        #region Events

        protected override void UpdateMeter()
        {
            signalMeterBarRenderUpdater.RefreshAndUpdate();
        }

        protected override void InitialiseMeterValue()
        {
            signalMeterBarRenderUpdater.ReinitialiseMeter();
        }

        /// <summary>
        /// Height also scales level fill, so the updater is told first and its fill heights use the
        /// new size.
        /// </summary>
        protected override void InternalSetMeterDimensions(double width, double height)
        {
            // Tell renderers about dimensions
            // Note: Peak hold rendering is smeared across whole meter width - not just bar width
            signalMeterBarRenderUpdater.SetMaxSignalDisplayHeight(height);
            // Peak hold uses the full meter width, not only the bar width.
            rendererSupplier.BarRenderer.UpdateMeterBarDimensions(width, height);
            rendererSupplier.PeakHoldRenderer?.UpdatePeakHoldDimensions(width, height);
        }

        protected override void InternalSetMeterBarInfo(MeterFormatConverter.SingleMeterBarInfo[] barInfo)
        {
            // Tell updater about bar info
            signalMeterBarRenderUpdater.SetMeterBarInfo(System.Linq.Enumerable.FirstOrDefault(barInfo));
        }

        protected override void InternalSetMeterDisplayType(MeterDisplayType meterDisplayType)
        {
            signalMeterBarRenderUpdater.SetMeterDisplayType(meterDisplayType);
        }

        #endregion

        #region Private methods

        private void initialiseMeterRenderers(
            VisualWrapper signal, VisualWrapper peak, IHandlesMeterOverloadUpdates overload)
        {
            // Create signal meter bar renderer on GUI thread then pass it to updater
            Singleton<MetersVisualCreator>.Instance.CreateHostedFrameworkElement(rendererSupplier.CreateSignalMeterBarRenderer, signal);
            InvokeOnLocalDispatcher(() =>
            {
                signalMeterBarRenderUpdater.SetMeterBarUpdateHandler(rendererSupplier.BarRenderer);
                // Overload handler is optional; without it overload changes are computed but not
                // shown.
                if (overload != null)
                {
                    signalMeterBarRenderUpdater.SetOverloadUpdateHandler(overload);
                }
            });

            // If peak hold renderer not specified then don't tell updater about it
            if (peak != null)
            {
                Singleton<MetersVisualCreator>.Instance.CreateHostedFrameworkElement(rendererSupplier.CreateSignalPeakHoldRenderer, peak);
                InvokeOnLocalDispatcher(() =>
                {
                    signalMeterBarRenderUpdater.SetPeakHoldUpdateHandler(rendererSupplier.PeakHoldRenderer);

                    // Set Peak Hold Line Colour
                    rendererSupplier.PeakHoldRenderer.UpdatePeakHoldLineBrush(peakHoldLineBrush);
                });
            }
        }

        private static readonly System.Windows.Threading.DispatcherTimer sharedMeterTimer;

        #endregion Private methods

        #region Public Data

        // Colour of peak hold line
        public static Color SignalPeakHoldLineColor = Color.FromRgb(0xd3, 0xff, 0xff);

        #endregion Public Data

        #region Private data

        /// <summary>
        /// In design mode no timer is created, so Timer returns null there.
        /// </summary>
        static SignalMeterBarVisualHostInterface()
        {
            // Create shared timer unless in design mode
            if (!PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode)
            {
                sharedMeterTimer = Singleton<MetersVisualCreator>.Instance.CreateDispatcherTimer(MeterSettings.MeterUpdateMs);
            }
            // Frozen so the brush can be shared across threads and meters without change
            // notification.
            peakHoldLineBrush = (Brush)new SolidColorBrush(SignalPeakHoldLineColor).GetAsFrozen();
        }

        private readonly SignalMeterBarUpdater signalMeterBarRenderUpdater;
        private readonly SignalMeterRenderObjectSupplier rendererSupplier;
        private static readonly Brush peakHoldLineBrush;

        #endregion Private data

        #region IHandlesMeterBarUpdates implementation

        public void SetDisplayOverload(bool showOverload)
        {
            signalMeterBarRenderUpdater.SetDisplayOverload(showOverload);
        }

        public void SetLazyUpdate(bool lazyUpdate)
        {
            signalMeterBarRenderUpdater.SetLazyUpdate(lazyUpdate);
        }

        // Allows change of meter bar appearance
        public void SetMeterBarMaskBrush(Brush barBrush)
        {
            InvokeOnLocalDispatcher(() => rendererSupplier.BarRenderer.UpdateBarMaskBrush(barBrush)); // Invoke this method on GUI thread
        }

        public void SetMeterBarBackgroundBrush(Brush bgndBrush)
        {
            InvokeOnLocalDispatcher(() => rendererSupplier.BarRenderer.UpdateBarBgndBrush(bgndBrush)); // Invoke this method on GUI thread
        }
        #endregion IHandlesMeterBarUpdates implementation
    }
}
