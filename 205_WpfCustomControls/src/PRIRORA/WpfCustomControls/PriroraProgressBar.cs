using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The touch menus' progress bar (a value shown as a bar): a <see cref="ProgressBar"/> that styles target by type.
    /// </summary>
    public class PriroraProgressBar : ProgressBar
    {
    }
}
