/*
 * The constructor only loads the XAML content; this colour picker adds no code-behind logic.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{

    /// <summary>
    /// Interaction logic for ColourPickerView.xaml
    /// </summary>
    public partial class ColourPickerView : UserControl
    {
        public ColourPickerView()
        {
            InitializeComponent();
        }
    }
}
