/*
 * A segmented DAW signal meter bar. It reports the size of its border element as the bar render
 * size and receives overload notifications, which it applies on its own dispatcher. The
 * constructor hooks the lifecycle events and builds the visual host interface, passing itself as
 * the overload handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public partial class BroadcastDawControlSignalMeterBar : DawControlSignalMeterBar, IHandlesMeterOverloadUpdates
    {
        #region Constructor
        public BroadcastDawControlSignalMeterBar()
        {
            TryCreateStaticBrushes();

            InitializeComponent();
            Loaded += OnControlLoaded;
            Unloaded += OnControlUnloaded;
            IsVisibleChanged += OnControlVisibleChanged;
            // NumMeterSegments is read once here, so the segment count given to the host is the
            // value at construction time.
            BarVisualHostInterface = new DawSignalMeterBarVisualHostInterface(NumMeterSegments, meterBarVisual, this);
        }
        #endregion

        protected override Size GetBarRenderSize()
        {
            return new Size(meterBarBorder.ActualWidth, meterBarBorder.ActualHeight);
        }

        void IHandlesMeterOverloadUpdates.UpdateOverloadState(bool state)
        {
            // The update is queued with BeginInvoke rather than applied directly, so a caller on
            // another thread never sets the Overload property itself; the value is applied later
            // on this control's dispatcher.
            Dispatcher.BeginInvoke(new OverloadStateUpdate
            {
                meterBar = this,
                state = state
            }.Apply);
        }

        #region Nested type: OverloadStateUpdate
        /// <summary>
        /// Holds the target bar and the state so that Apply can be handed to the dispatcher as a
        /// parameterless delegate.
        /// </summary>
        private sealed class OverloadStateUpdate
        {
            public BroadcastDawControlSignalMeterBar meterBar;
            public bool state;

            internal void Apply()
            {
                meterBar.Overload = state;
            }
        }

        #endregion
    }
}
