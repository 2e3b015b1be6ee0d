/*
 * User control whose only addition to its XAML content is a bindable NumSteps property of type
 * NumStepsOnScale.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls.ScaledRotaryEncoder;
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for RealScaledRotaryEncoderView.xaml.
    /// </summary>
    public partial class RealScaledRotaryEncoderView : UserControl
    {
        /// <summary>
        /// NumSteps defaults to NumStepsOnScale.Two until it is set or bound; no change callback is
        /// registered, so setting it runs no code in this class.
        /// </summary>
        public static readonly DependencyProperty NumStepsProperty = DependencyProperty.Register("NumSteps", typeof(NumStepsOnScale), typeof(RealScaledRotaryEncoderView), new PropertyMetadata(NumStepsOnScale.Two));

        public NumStepsOnScale NumSteps
        {
            get { return (NumStepsOnScale)GetValue(NumStepsProperty); }
            set { SetValue(NumStepsProperty, value); }
        }

        public RealScaledRotaryEncoderView()
        {
            InitializeComponent();
        }
    }
}
