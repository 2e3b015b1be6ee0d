/*
 * Code-behind for a WPF user control that adds no behavior beyond its XAML.
 */
namespace PRIRORA.SetupMenu.Controls.Broadcast.IOManagement
{
    using System.Windows.Controls;

    public partial class PhysicalComponentDomainView : UserControl
    {
        public PhysicalComponentDomainView()
        {
            // Builds the control's content from its XAML markup.
            this.InitializeComponent();
        }
    }
}
