/*
 * Defines a CommonButton subclass whose static constructor makes WPF look up a default style keyed
 * to FigureButton.
 */
using System.Windows;

namespace PRIRORA.VirtualKeyboard
{
    public class FigureButton : CommonButton
    {
        static FigureButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FigureButton), new FrameworkPropertyMetadata(typeof(FigureButton)));
        }

        public FigureButton()
        {
            
        }
    }
}
