using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using PRIRORA.MeterSlotsLib;
using PRIRORA.GUIFramework.Assigner.Meters;
namespace GUIFramework.Assigner.Meters
{
    /// <summary>
    /// A meter bar control to be used interchangably with the custom built
    /// circular bar control.
    /// </summary>
    internal partial class OverviewCompressorMeterBar : PRIRORA.GUIFramework.Assigner.Meters.CompressorMeterBar, IHandlesMeterBarUpdates
    {
        #region Dependency Properties
        /// <summary>
        /// Stored flag; nothing in this class reads it.
        /// </summary>
        public static readonly DependencyProperty ZoomModeProperty =
            DependencyProperty.Register("ZoomMode", typeof(bool), typeof(OverviewCompressorMeterBar),
            new PropertyMetadata(false));
        public bool ZoomMode
        {
            get { return (bool)GetValue(ZoomModeProperty); }
            set { SetValue(ZoomModeProperty, value); }
        }
        #endregion // Dependency Properties

        #region Constructor
        public OverviewCompressorMeterBar()
        {
            InitializeComponent();
            // Registers this control as its own handler, so the base class sends level updates to
            // the members below.
            this.AddBarMaskHandler(this);
        }
        #endregion // Constructor

        #region IHandlesMeterBarUpdates Implementation
        /// <summary>
        /// Updates the level of the meter bar.
        /// 
        /// The UpdateMeterBarLevel must occur on th UI thread.
        /// </summary>
        /// <param name="newlevel">The new level in the range 0.0-1.0 where
        /// their total amplitude is reflected.</param>
        public void UpdateMeterBarLevel(double newlevel)
        {
            // Queues the change to the UI thread, so this can be called from any thread. Updates
            // run in order but asynchronously, so PlotMaskLength lags the call.
            this.Dispatcher.BeginInvoke(
                new Action(() => { this.PlotMaskLength = newlevel; }));
        }
        /// <summary>
        /// Updates the dimensions of the meter bar.
        /// </summary>
        /// <param name="width">the new width in pixels.</param>
        /// <param name="height">the new height in pixels.</param>
        public void UpdateMeterBarDimensions(double width, double height)
        {
            // Size, direction and brush updates are ignored; only the level is used by this bar.
            return;
        }
        /// <summary>
        /// Updates the draw direction of the meter bar.
        /// </summary>
        public void UpdateDrawDirection(MaskDrawDirection direction)
        {
            return;
        }
        /// <summary>
        /// Updates the mask rendering brush of the meter bar.
        /// This is optional, and the implementer of the interface
        /// is free to to ignore this if desired.
        /// </summary>
        /// <param name="newBrush">The new brush to have the the part of the
        /// meter bar, delimited by the mask as defined by drawing direction
        /// and level, be rendered with.</param>
        public void UpdateBarMaskBrush(Brush newBrush)
        {
            return;
        }
        /// <summary>
        /// Updates the background rendering brush of the meter bar.
        /// This is optional, and the implementer of the interface
        /// is free to to ignore this if desired.
        /// </summary>
        /// <param name="newBrush">The new brush to have the the part of the
        /// meter bar, NOT delimited by the mask as defined by drawing direction
        /// and level, be rendered with.</param>
        public void UpdateBarBgndBrush(Brush newBrush)
        {
            return;
        }
        #endregion // IHandlesMeterBarUpdates Implementation
    }
}
