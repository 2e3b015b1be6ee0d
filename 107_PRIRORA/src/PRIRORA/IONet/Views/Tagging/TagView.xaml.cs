/*
 * WPF user control code-behind that only loads its XAML-declared layout.
 */
namespace PRIRORA.IONet.Views.Tagging {
    using System.Windows.Controls;


    public partial class TagView : UserControl {
        public TagView() {
            InitializeComponent();
        }
    }

}
