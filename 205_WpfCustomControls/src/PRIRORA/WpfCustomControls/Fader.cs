using System;
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The touch menus' fader: a <see cref="Slider"/> with a null mark (where its value is at its zero point), whose
    /// position along the fader its style sets in <see cref="NullMarkPosition"/>; owners follow it through
    /// <see cref="NullMarkPositionChanged"/>.
    /// </summary>
    public class Fader : Slider
    {
        public static readonly DependencyProperty NullMarkPositionProperty =
            DependencyProperty.Register(nameof(NullMarkPosition), typeof(double), typeof(Fader),
                new PropertyMetadata(0.0, (d, e) => ((Fader)d).NullMarkPositionChanged?.Invoke(d, EventArgs.Empty)));

        public event EventHandler NullMarkPositionChanged;

        public double NullMarkPosition
        {
            get { return (double)GetValue(NullMarkPositionProperty); }
            set { SetValue(NullMarkPositionProperty, value); }
        }
    }
}
