using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The touch menus' button. <see cref="Checked"/> is a state the button's owner sets and clears (the surface
    /// lock's keys start checked and each press clears one); styles can show it through a trigger.
    /// </summary>
    public class PriroraButton : Button
    {
        public static readonly DependencyProperty CheckedProperty =
            DependencyProperty.Register(nameof(Checked), typeof(bool), typeof(PriroraButton), new FrameworkPropertyMetadata(false));

        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            set { SetValue(CheckedProperty, value); }
        }
    }
}
