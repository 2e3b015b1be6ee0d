using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for InputReassignMatrix.xaml.
    /// </summary>
    public partial class InputReassignMatrix : UserControl
    {
        /// <summary>
        /// Matrix layout and bindings live entirely in the XAML.
        /// </summary>
        public InputReassignMatrix()
        {
            InitializeComponent();
        }
    }
}
