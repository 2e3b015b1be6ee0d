using System.Windows;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The base of the windows that an app menu shows (main windows, front panel windows, pop-up windows).
    /// </summary>
    public class AppMenuWindow : Window
    {
    }
}
