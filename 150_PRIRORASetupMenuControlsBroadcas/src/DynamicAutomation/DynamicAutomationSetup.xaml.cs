/*
 * Code-behind for a user control whose only work is building its XAML-defined content.
 */
namespace PRIRORA.SetupMenu.Controls.Broadcast.DynamicAutomation
{
    using System.Windows.Controls;

    public partial class DynamicAutomationSetup : UserControl
    {
        public DynamicAutomationSetup()
        {
            this.InitializeComponent();
        }
    }
}
