using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The frame a pop-out's content is shown in (the channel view's bank selector, monitor and DAW pop-outs): views
    /// inside it find it as their parent to place their own pop-ups against it (031's main monitor view).
    /// </summary>
    public class PopoutWindow : ContentControl
    {
    }
}
