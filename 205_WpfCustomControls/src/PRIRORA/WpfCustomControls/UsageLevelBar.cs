using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// A bar showing a usage level or a progress (<see cref="ProgressBar.Value"/> between its minimum and maximum,
    /// or indeterminate); the menus' styles target it by type.
    /// </summary>
    public class UsageLevelBar : ProgressBar
    {
    }
}
