/*
 * A user control with no logic of its own: its constructor only loads the content defined in its
 * XAML markup.
 */
using System.Windows.Controls;

namespace PRIRORA.AutomationMenu.Controls.Broadcast.Automation
{
    /// <summary>
    /// Interaction logic for StoreRecallFilterHelp.xaml
    /// </summary>
    public partial class StoreRecallFilterHelp : UserControl
    {
        public StoreRecallFilterHelp()
        {
            InitializeComponent();
        }
    }
}
