/*
 * Code-behind for a paging control that only loads its XAML layout and adds no behaviour of its
 * own.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.ConsoleConfiguration
{
    /// <summary>
    /// Interaction logic for FormatsPagingControl.xaml
    /// </summary>
    public partial class FormatsPagingControl : UserControl
    {
        public FormatsPagingControl()
        {
            InitializeComponent();
        }
    }
}
