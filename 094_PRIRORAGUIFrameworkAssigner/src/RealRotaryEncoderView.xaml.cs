/*
 * Hosts an encoder element declared in XAML and lets callers switch that encoder's touch glow on
 * or off.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class RealRotaryEncoderView : UserControl
    {
        public RealRotaryEncoderView()
        {
            InitializeComponent();
        }
        
        public void SetEncoderGlowDisabled(bool disabled)
        {
            encoder.TouchGlowDisabled = disabled;
        }
    }
}
