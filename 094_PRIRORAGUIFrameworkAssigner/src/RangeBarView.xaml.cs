using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for RangeBarView.xaml
    /// </summary>
    public partial class RangeBarView : UserControl
    {
        /// <summary>
        /// Range bar whose layout and bindings are defined entirely in markup.
        /// </summary>
        public RangeBarView()
        {
            InitializeComponent();
        }
    }
}
