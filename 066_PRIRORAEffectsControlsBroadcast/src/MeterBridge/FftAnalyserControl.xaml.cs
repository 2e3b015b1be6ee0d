/*
 * Code-behind for a control defined in XAML that adds one dependency property, ControlSize, of
 * type FftAnalyserSize with a default of Standard. The constructor only loads the markup.
 */
using System.Windows;
using PRIRORA.FrontPanel.Shared.Controls;
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.Effects.Controls.Broadcast.MeterBridge
{
    public partial class FftAnalyserControl
	{
        /// <summary>
        /// There is no change callback, so a new ControlSize has effect only through bindings,
        /// styles or triggers that read it.
        /// </summary>
        public static readonly DependencyProperty ControlSizeProperty =
            DependencyProperty.Register("ControlSize", typeof(FftAnalyserSize), typeof(FftAnalyserControl),
            new PropertyMetadata(FftAnalyserSize.Standard, null));

        public FftAnalyserSize ControlSize
        {
            get { return (FftAnalyserSize)GetValue(ControlSizeProperty); }
            set { SetValue(ControlSizeProperty, value); }
        }

	    public FftAnalyserControl()
		{
			this.InitializeComponent();
		}
	}
}
