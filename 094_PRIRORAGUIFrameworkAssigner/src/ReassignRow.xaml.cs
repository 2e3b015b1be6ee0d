using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for ReassignRow.xaml
    /// </summary>
    public partial class ReassignRow : UserControl
    {
        /// <summary>
        /// Settings row whose layout and bindings are defined entirely in markup.
        /// </summary>
        public ReassignRow()
        {
            InitializeComponent();
        }
    }
}
