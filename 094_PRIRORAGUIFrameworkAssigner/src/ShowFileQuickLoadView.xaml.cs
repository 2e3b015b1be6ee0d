/*
 * Hosts the quick-load view, whose code-behind only loads its XAML component and adds no state or
 * behavior.
 */
namespace PRIRORA.GUIFramework.Assigner
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ShowFileQuickLoadView.xaml
    /// </summary>
    public partial class ShowFileQuickLoadView : UserControl
    {
        public ShowFileQuickLoadView()
        {
            this.InitializeComponent();
        }
    }
}
