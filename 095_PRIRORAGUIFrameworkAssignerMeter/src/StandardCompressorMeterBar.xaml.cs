/*
 * Compressor meter bar that hands itself to AddBarMaskHandler when constructed and acts only on
 * level callbacks; the dimension, draw-direction and brush callbacks have empty bodies.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for StandardCompressorMeterBar.xaml
    /// </summary>
    public partial class StandardCompressorMeterBar : CompressorMeterBar, IHandlesMeterBarUpdates
    {
        public StandardCompressorMeterBar()
        {
            InitializeComponent();
            AddBarMaskHandler(this);
        }

        #region IHandlesMeterBarUpdates Members

        /// <summary>
        /// BeginInvoke queues the assignment on the control's own dispatcher, so newlevel reaches
        /// PlotMaskLength asynchronously, after this call returns.
        /// </summary>
        public void UpdateMeterBarLevel(double newlevel)
        {
            // Watch for cross-thread access...
            Dispatcher.BeginInvoke(new Action(() => PlotMaskLength = newlevel));
        }

        public void UpdateMeterBarDimensions(double width, double height) { }
        public void UpdateDrawDirection(MaskDrawDirection direction) { }
        public void UpdateBarMaskBrush(Brush newBrush) { }
        public void UpdateBarBgndBrush(Brush newBrush) { }
        #endregion
    }
}
