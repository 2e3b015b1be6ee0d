using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// A <see cref="Slider"/> whose template holds <see cref="SelectableThumb"/>s (the dual fader's); templates target
    /// it by type.
    /// </summary>
    public class SelectableSlider : Slider
    {
    }
}
