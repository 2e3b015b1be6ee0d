using System.Windows.Controls.Primitives;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The <see cref="Thumb"/> of a <see cref="SelectableSlider"/>; its owner handles its presses and drags.
    /// </summary>
    public class SelectableThumb : Thumb
    {
    }
}
