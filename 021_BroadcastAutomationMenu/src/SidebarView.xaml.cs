using System.Windows.Controls;
namespace BroadcastAutomationMenu
{
    public partial class OutlineDesigner : UserControl
    {
        /// <summary>
        /// Layout comes entirely from the paired XAML markup; this class adds no behavior.
        /// </summary>
        public OutlineDesigner()
        {
            // Must run first, or the markup's content never loads.
            InitializeComponent();
        }
    }
}
