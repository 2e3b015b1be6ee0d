/*
 * Code-behind for a help UserControl that only loads its XAML-defined content and adds no logic.
 */
using System.Windows.Controls;

namespace PRIRORA.AutomationMenu.Controls.Broadcast.Automation
{
    /// <summary>
    /// Interaction logic for FadeTimersHelp.xaml
    /// </summary>
    public partial class FadeTimersHelp : UserControl
    {
        public FadeTimersHelp()
        {
            InitializeComponent();
        }
    }
}
